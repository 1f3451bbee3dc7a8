// Zastępstwo (stand-in) serwisu 2shared (www.2shared.com, serwer dc1.2shared.com).
using System.Collections.Generic;

namespace stubs
{
    public partial class Serwer
    {
        readonly Dictionary<string, Plik> wysylki2shared = new Dictionary<string, Plik>();

        Odpowiedz TwoShared(Zapytanie z)
        {
            Plik p = PlikZ(z.Sciezka);
            if (z.Sciezka == "/")
            {
                string sid = Losowy(12);
                wysylki2shared[sid] = null;
                return Html("<form name=\"uploadForm\" method=\"post\" enctype=\"multipart/form-data\" action=\"http://dc1.2shared.com/main/upload2.jsp?sId=" + sid
                    + "\"><input type=\"file\" name=\"fff\" /></form>");
            }
            if (z.Sciezka == "/main/upload2.jsp" && z.DanePliku != null && wysylki2shared.ContainsKey(z.Pola["sId"] ?? ""))
            {
                wysylki2shared[z.Pola["sId"]] = Dodaj(z.NazwaPliku, z.DanePliku);
                return Html("Your upload has successfully completed!");
            }
            if (z.Sciezka == "/uploadComplete.jsp" && wysylki2shared.TryGetValue(z.Pola["sId"] ?? "", out p) && p != null)
                return Html("<form action=\"" + Linki(p)["2shared"] + "\" method=\"get\"></form>");
            if (z.Sciezka.StartsWith("/file/"))
                return p == null ? Html("<title>2shared - file not found</title>The file link that you requested is not valid.")
                    : Html("<title>2shared - download " + p.Nazwa + "</title>File size: <b>" + p.Dane.Length
                        + "</b><script>window.location ='http://dc1.2shared.com/download/" + p.Id + "'</script>");
            if (z.Sciezka.StartsWith("/download/") && p != null)
                return Dane(z, p);
            return null;
        }
    }
}
