// Zastępstwo (stand-in) serwisu NetLoad (netload.in, www.netload.in, api.netload.in, upload.netload.in).
using System.Collections.Generic;

namespace stubs
{
    public partial class Serwer
    {
        readonly HashSet<string> haszeNetLoad = new HashSet<string>();

        Odpowiedz NetLoad(Zapytanie z)
        {
            Plik p = PlikZ(z.Sciezka + "?" + z.Pola["file_id"]);
            if (z.Host == "api.netload.in" && z.Sciezka == "/info.php")
                return Html((p == null ? z.Pola["file_id"] + ";;0;offline" : p.Id + ";" + p.Nazwa + ";" + p.Dane.Length + ";online"));
            if (z.Sciezka.StartsWith("/datei"))
                return p == null ? Html("This file is not available.")
                    : z.Uzytkownik != null ? Html("<div><a class=\"whitelink\" href=\"http://netload.in/dl/" + Bilet(p) + "\">&raquo; continue with a free download</a></div></div>")
                    : Html("<div class=\"Free_dl\"><a href=\"index.php?id=10&amp;file_id=" + p.Id + "\"><img src=\"free.png\" /></a></div>");
            if (z.Sciezka == "/share/includes/captcha.php" && p != null)
                return Obrazek("netload" + p.Id);
            if (z.Sciezka.StartsWith("/dl/"))
                return DaneZBiletu(z);
            if (z.Host == "upload.netload.in" && z.DanePliku != null && haszeNetLoad.Remove(z.Pola["upload_hash"] ?? ""))
            {
                p = Dodaj(z.NazwaPliku, z.DanePliku);
                return Html("The file was successfully uploaded.<br/>Your download-link is: <br/>\n<a class=\"Upload_Options_Link\" href=\"" + Linki(p)["NetLoad"]
                    + "\" target=\"_blank\">link</a><br/>Your delete-link is: <br/>\n<a class=\"Upload_Options_Link\" href=\"http://netload.in/index.php?id=3&amp;del=" + p.Id
                    + "&amp;key=" + Losowy(8) + "\" target=\"_blank\">link</a>");
            }
            if (z.Sciezka != "/index.php")
                return null;
            if (z.Pola["txtcheck"] == "login")
                return Zaloguj(z.Pola["txtuser"], z.Pola["txtpass"]) ? Zalogowany(z.Pola["txtuser"], "Welcome " + z.Pola["txtuser"]) : Html("<h3>forgot the password?</h3>");
            if (z.Pola["logout"] == "1")
                return Html("Logged out");
            if (z.Pola["id"] == "1")
            {
                string hasz = Losowy(16);
                haszeNetLoad.Add(hasz);
                return Html("<form method=\"post\" action=\"http://upload.netload.in/upload.php\" name=\"simple_upload\" enctype=\"multipart/form-data\">"
                    + "<input type=\"hidden\" name=\"upload_hash\" value=\"" + hasz + "\" /><input type=\"file\" name=\"file\" /></form>");
            }
            if (z.Pola["id"] == "10" && p != null && z.Metoda == "GET")
                return Html("<img src=\"share/includes/captcha.php?file_id=" + p.Id + "\" /><form method=\"post\" action=\"index.php?id=10\"><input name=\"file_id\" type=\"hidden\" value=\""
                    + p.Id + "\" /><input name=\"captcha_check\" /></form>");
            if (z.Pola["id"] == "10" && p != null)
                return Sprawdz("netload" + p.Id, z.Pola["captcha_check"])
                    ? Html("<script type=\"text/javascript\">countdown(100,'change()');</script><b><a class=\"Orange_Link\" href=\"http://netload.in/dl/" + Bilet(p) + "\" >Click here for the download</a></b>")
                    : Html("You may forgot the security code or it might be wrong.");
            return null;
        }
    }
}
