// Zastępstwo (stand-in) serwisu Hostuje.net (hostuje.net).
using System.Collections.Generic;

namespace stubs
{
    public partial class Serwer
    {
        readonly HashSet<string> wysylkiHostuje = new HashSet<string>();

        Odpowiedz Hostuje(Zapytanie z)
        {
            Plik p = PlikZ(z.Pola["id"]);
            if (z.Sciezka == "/")
                return Html("<script>var path_to_link_script = \"http://hostuje.net/link.php\";\nvar path_to_upload_script = \"http://hostuje.net/upload.php\";</script>");
            if (z.Sciezka == "/link.php")
            {
                string id = Losowy(12);
                wysylkiHostuje.Add(id);
                return Html("startUpload(\"" + id + "\", 1);");
            }
            if (z.Sciezka == "/upload.php" && z.DanePliku != null && wysylkiHostuje.Remove(z.Pola["upload_id"] ?? ""))
                return Html("Adres do pliku: <a href=\"" + Linki(Dodaj(z.NazwaPliku, z.DanePliku))["Hostuje"] + "\">link</a>");
            if (z.Sciezka == "/obraz.php")
                return Obrazek("hostuje" + z.Sesja);
            if (z.Sciezka == "/file.php" && p == null)
                return Html("Podany plik nie został odnaleziony.");
            if (z.Sciezka == "/file.php" && z.Metoda == "GET")
                return Html("<table><tr><td><b>Plik:</b>" + p.Nazwa + "</td></tr><tr><td><b>Rozmiar kontrolny w bajtach:</b>" + p.Dane.Length
                        + "</td></tr></table><form method=\"post\" action=\"file.php\"><img src=\"obraz.php\" /><input type=\"hidden\" name=\"hasz\" value=\"" + Losowy(16)
                        + "\" /><input type=\"hidden\" name=\"id\" value=\"" + p.Id + "\" /><input type=\"hidden\" name=\"name\" value=\"" + p.Nazwa
                        + "\" /><input type=\"hidden\" name=\"mime\" value=\"application/octet-stream\" /><input type=\"hidden\" name=\"k\" value=\"1\" /><input type=\"text\" name=\"kod\" /></form>");
            if (z.Sciezka == "/file.php")
                return Sprawdz("hostuje" + z.Sesja, z.Pola["kod"]) ? Dane(z, p) : Html("Błędny kod z obrazka.");
            return null;
        }
    }
}
