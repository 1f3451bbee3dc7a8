using System.Collections.Generic;

namespace ralrovan
{
    /// <summary>
    /// Teksty programu według sekcji i klucza.
    /// </summary>
    public static class Lang
    {
        static readonly Dictionary<string, string> teksty = new Dictionary<string, string>
        {
            { "MailClients/LoggingInError", "Błąd logowania: niepoprawny login lub hasło" },
            { "MailClients/SendingError", "Błąd wysyłania pliku" }
        };

        public static string GetValue(string section, string key)
        {
            string tekst;
            return teksty.TryGetValue(section + "/" + key, out tekst) ? tekst : key;
        }
    }
}
