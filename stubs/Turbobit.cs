// Zastępstwo (stand-in) serwisu Turbobit (turbobit.net, także po https, serwer s1.turbobit.net).
using System.Collections.Generic;

namespace stubs
{
    public partial class Serwer
    {
        readonly HashSet<string> odblokowaneTurbobit = new HashSet<string>();

        Odpowiedz Turbobit(Zapytanie z)
        {
            Plik p = PlikZ(z.Sciezka);
            if (z.Sciezka == "/user/login")
                return Zaloguj(z.Pola["user[login]"], z.Pola["user[pass]"]) ? Zalogowany(z.Pola["user[login]"], "Witaj " + z.Pola["user[login]"]) : Html("Błędny login lub hasło");
            if (z.Sciezka == "/pl")
                return Html("Turbobit.net");
            if (z.Sciezka == "/")
                return Html("<script>var flashvars = \"lang=pl&urlSite=http://s1.turbobit.net/uploadfile&apptype=fd1\";\nvar user = 'user_id=" + (z.Uzytkownik != null ? "uid-" + z.Uzytkownik : "") + "';</script>");
            if (z.Sciezka == "/uploadfile" && z.DanePliku != null)
                return Html("{\"result\":true,\"id\":\"" + Dodaj(z.NazwaPliku, z.DanePliku).Id + "\",\"message\":\"Everything is ok\"}");
            if (z.Sciezka.EndsWith(".html"))
                return p == null ? Html("<title>Turbobit.net</title>Plik nie został znaleziony.")
                    : Html("<meta name=\"keywords\" content=\"" + p.Nazwa + ", download, turbobit\" /><div class=\"download-file download-file-free\"><b>Rozmiar:</b> "
                        + Rozmiar(p.Dane.Length, " Mb", " Kb") + "</div><a class=\"free wide\" href=\"/download/free/" + p.Id + "\">Pobierz za darmo</a>");
            if (z.Sciezka.StartsWith("/download/free/") && p != null && z.Metoda == "GET")
                return Html("<div id='recaptcha'><script src=\"http://www.google.com/recaptcha/api/challenge?k=6LcTGLoSAAAAAHCWY9TTIrQfjUlxu6kZlTYP50_c\"></script></div>"
                    + "<form method=\"post\"><input type=\"hidden\" name=\"fileId\" value=\"" + p.Id + "\" /></form>");
            if (z.Sciezka.StartsWith("/download/free/") && p != null)
            {
                if (!SprawdzReCaptcha(z))
                    return Html("Błędny kod z obrazka");
                odblokowaneTurbobit.Add(p.Id);
                return Html("ok");
            }
            if (z.Sciezka.StartsWith("/download/timeout/") && p != null)
                return Html(odblokowaneTurbobit.Remove(p.Id) ? "<a href='/download/redirect/" + Bilet(p) + "'>Pobierz plik</a>" : "Najpierw przepisz kod z obrazka");
            if (z.Sciezka.StartsWith("/download/redirect/"))
                return DaneZBiletu(z);
            return null;
        }
    }
}
