// Zastępstwo (stand-in) serwisu Fileserve (www.fileserve.com, także po https, serwer upload.fileserve.com).
using System;
using System.Collections.Generic;

namespace stubs
{
    public partial class Serwer
    {
        readonly HashSet<string> odblokowaneFileserve = new HashSet<string>();
        readonly Dictionary<string, Plik> wysylkiFileserve = new Dictionary<string, Plik>();
        /// <summary>Bez konta następne pobieranie dopiero po tej chwili.</summary>
        DateTime nastepneFileserve;

        Odpowiedz Fileserve(Zapytanie z)
        {
            Plik p = PlikZ(z.Sciezka);
            if (z.Sciezka == "/login.php")
                return Zaloguj(z.Pola["loginUserName"], z.Pola["loginUserPassword"]) ? Zalogowany(z.Pola["loginUserName"], "<script>location.href='/dashboard.php';</script>")
                    : Html("Login failed: wrong username or password.");
            if (z.Sciezka == "/")
                return Html("<form><input type=\"hidden\" name=\"uploadHostURL\" value=\"upload.fileserve.com\" /><input type=\"hidden\" name=\"serverId\" value=\"1\" />"
                    + "<input type=\"hidden\" name=\"userId\" value=\"" + z.Uzytkownik + "\" /></form>");
            if (z.Sciezka == "/upload-track.php")
            {
                string sesja = Losowy(16);
                wysylkiFileserve[sesja] = null;
                return Html("{\"sessionId\":\"" + sesja + "\"}");
            }
            if (z.Sciezka == "/upload/upload.php" && z.DanePliku != null && wysylkiFileserve.ContainsKey(z.Pola["X-Progress-ID"] ?? ""))
            {
                wysylkiFileserve[z.Pola["X-Progress-ID"]] = Dodaj(z.NazwaPliku, z.DanePliku);
                return Html("{\"result\":\"ok\"}");
            }
            if (z.Sciezka == "/upload-result.php" && wysylkiFileserve.TryGetValue(z.Pola["uploadSessionId[]"] ?? "", out p) && p != null)
                return Html("<p>Download Link: <textarea id=\"textarea1\">" + Linki(p)["Fileserve"] + "</textarea></p><p>Delete Link: <textarea id=\"textarea2\">"
                    + Linki(p)["Fileserve"] + "/delete/" + Losowy(8) + "</textarea></p>");
            if (z.Sciezka == "/checkReCaptcha.php")
            {
                if (!SprawdzReCaptcha(z))
                    return Html("{\"error\":\"incorrect-captcha-sol\"}");
                odblokowaneFileserve.Add(z.Pola["recaptcha_shortencode_field"]);
                return Html("{\"success\":1}");
            }
            if (z.Sciezka.StartsWith("/dl/"))
                return DaneZBiletu(z);
            if (!z.Sciezka.StartsWith("/file/"))
                return null;
            if (p == null)
                return Html("<h1>File not found</h1>The file could not be found. Please check the download link.");
            bool odblokowany = odblokowaneFileserve.Contains(p.Id);
            if (z.Pola["downloadLink"] == "wait")
                return Html(odblokowany ? "1" : "fail");
            if (z.Pola["download"] == "normal" && z.Uzytkownik == null && DateTime.Now < nastepneFileserve)
                return Html("You need to wait " + (int)Math.Ceiling((nastepneFileserve - DateTime.Now).TotalSeconds) + " seconds to start another download.");
            if (z.Pola["download"] == "normal" && odblokowaneFileserve.Remove(p.Id))
            {
                if (z.Uzytkownik == null)
                    nastepneFileserve = DateTime.Now.AddSeconds(5);
                return Przekierowanie("http://www.fileserve.com/dl/" + Bilet(p));
            }
            if (z.Metoda == "POST")
                return Html("{\"success\":\"showCaptcha\"}");
            return Html("<h1>File name: " + p.Nazwa + " File size: " + Rozmiar(p.Dane.Length, " MB", " KB") + " [<a href=\"#\">report</a>]</h1>"
                + "<script>var reCAPTCHA_publickey='6LdSvrkSAAAAAOIwNj-IY-Q-p90hQrLinRIpZBPi';</script><input type=\"hidden\" name=\"recaptcha_shortencode_field\" value=\"" + p.Id + "\" />");
        }
    }
}
