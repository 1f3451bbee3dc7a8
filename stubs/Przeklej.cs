// Zastępstwo (stand-in) serwisu Przeklej.pl (www.przeklej.pl).
using System.Collections.Generic;

namespace stubs
{
    public partial class Serwer
    {
        readonly HashSet<string> tokenyPrzeklej = new HashSet<string>();

        Odpowiedz Przeklej(Zapytanie z)
        {
            Plik p = PlikZ(z.Sciezka);
            if (z.Sciezka == "/loguj")
            {
                if (!Zaloguj(z.Pola["login[login]"], z.Pola["login[pass]"]))
                    return Html("Wystąpiły błędy: zły login lub hasło");
                return Zalogowany(z.Pola["login[login]"], "Zalogowano");
            }
            if (z.Sciezka == "/simple_upload")
            {
                string token = Losowy(16);
                tokenyPrzeklej.Add(token);
                return Html("<form><input type=\"hidden\" name=\"token\" value=\"" + token + "\" /></form>");
            }
            if (z.Sciezka == "/dodaj_plik_form" && z.DanePliku != null && tokenyPrzeklej.Remove(z.Pola["token"] ?? ""))
            {
                p = Dodaj(z.NazwaPliku, z.DanePliku);
                tokenyPrzeklej.Add(p.Id + p.Nazwa);
                return Html("Aby zakończyć proces, kliknij Zapisz.<form><input type=\"hidden\" name=\"filetokens\" value=\"" + p.Id + p.Nazwa
                    + "\" /><input type=\"hidden\" name=\"file[fileids]\" value=\"" + p.Id + "\" /></form>");
            }
            if (z.Sciezka == "/dodaj_pliki" && tokenyPrzeklej.Remove(z.Pola["filetokens"] ?? "") && Pliki.ContainsKey(z.Pola["file[fileids]"]))
                return Html("<meta http-equiv=\"refresh\" content=\"0;url=/gotowe/" + z.Pola["file[fileids]"] + "\"/>");
            if (z.Sciezka.StartsWith("/gotowe/") && p != null)
                return Html("<input type=\"text\" value=\"" + Linki(p)["prmPrzeklej"] + "\" size=\"60\" readonly=\"readonly\" />");
            if (z.Sciezka.StartsWith("/plik/"))
                return p == null ? Html("Plik został usunięty.")
                    : Html("<h1><a href=\"/pobierz/" + p.Id + "\" title=\"Pobierz plik\">" + p.Nazwa + "</a></h1><span class=\"size\">" + Rozmiar(p.Dane.Length, " MB", " KB") + "</span>");
            if (z.Sciezka.StartsWith("/pobierz/") && p != null)
                return Dane(z, p);
            return null;
        }
    }
}
