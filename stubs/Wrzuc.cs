// Zastępstwo (stand-in) serwisu Wrzuc.to (www.wrzuc.to, serwery N.wrzuc.to).
using System.Collections.Generic;

namespace stubs
{
    public partial class Serwer
    {
        readonly HashSet<string> przygotowaneWrzuc = new HashSet<string>();

        Odpowiedz Wrzuc(Zapytanie z)
        {
            Plik p = PlikZ(z.Sciezka);
            if (z.Host == "www.wrzuc.to" && z.Sciezka.EndsWith(".wt"))
                return p == null ? Html("<title>Wrzuc.to</title>Nie znaleziono pliku.")
                    : Html("<head><title>" + p.Nazwa + "</title><link rel=\"canonical\" href=\"" + Linki(p)["Wrzuc.to"] + "\" /></head>"
                        + "<table class=\"info\"><tr><td>" + (p.Dane.Length / 1048576.0).ToString("0.00", new System.Globalization.CultureInfo("pl-PL"))
                        + " MiB</td></tr></table><script>$.post(\"/ajax/server/prepair\", { md5: \"" + p.Id + "\" }, function(d) {});</script>");
            if (z.Sciezka == "/ajax/server/prepair" && (p = PlikZ(z.Pola["md5"])) != null)
            {
                przygotowaneWrzuc.Add(p.Id);
                return Html("{\"status\":\"ok\"}");
            }
            if (z.Sciezka == "/ajax/server/download_link")
                return Html(przygotowaneWrzuc.Contains(z.Pola["file"] ?? "") ? "{\"server_id\":\"1\",\"download_link\":\"" + z.Pola["file"] + "\"}" : "{\"error\":\"prepair\"}");
            if (z.Sciezka.StartsWith("/pobierz/") && p != null)
                return Dane(z, p);
            return null;
        }
    }
}
