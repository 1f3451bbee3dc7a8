using System.Text.RegularExpressions;

namespace ralrovan
{
    public static class Tools
    {
        /// <summary>
        /// Tekst po a do najbliższego b; "" gdy go nie ma.
        /// </summary>
        public static string FindBetween(string text, string a, string b)
        {
            int i = text.IndexOf(a);
            if (i < 0)
                return "";
            i += a.Length;
            int j = text.IndexOf(b, i);
            return j < 0 ? "" : text.Substring(i, j - i);
        }

        /// <summary>
        /// Tekst po b, które następuje po a, do najbliższego c; "" gdy go nie ma.
        /// </summary>
        public static string FindBetween(string text, string a, string b, string c)
        {
            int i = text.IndexOf(a);
            return i < 0 ? "" : FindBetween(text.Substring(i + a.Length), b, c);
        }

        /// <summary>
        /// Wartość pola formularza o nazwie name; "" gdy go nie ma.
        /// </summary>
        public static string GetValueAfter(string html, string name)
        {
            foreach (Match m in Regex.Matches(html, "<input[^>]*>", RegexOptions.IgnoreCase))
                if (m.Value.Contains(" name=\"" + name + "\""))
                    return Regex.Match(m.Value, "value=\"([^\"]*)\"").Groups[1].Value;
            return "";
        }
    }
}
