// Zastępstwo (stand-in) serwisu Sendspace (www.sendspace.com, serwer fs01.sendspace.com).
namespace stubs
{
    public partial class Serwer
    {
        Odpowiedz Sendspace(Zapytanie z)
        {
            Plik p = PlikZ(z.Sciezka);
            if (z.Sciezka == "/")
                return Html("<form method=\"post\" action=\"http://fs01.sendspace.com/upload\" enctype=\"multipart/form-data\">"
                    + "<input type=\"hidden\" name=\"UPLOAD_IDENTIFIER\" value=\"" + Losowy(12) + "\" /><input type=\"hidden\" name=\"DESTINATION_DIR\" value=\"1\" />"
                    + "<input type=\"hidden\" name=\"signature\" value=\"" + Losowy(20) + "\" /><input type=\"file\" name=\"file_0\" /></form>");
            if (z.Sciezka == "/upload" && z.DanePliku != null)
                return Html("Download Link: <input type=\"text\" value=\"" + Linki(Dodaj(z.NazwaPliku, z.DanePliku))["Sendspace"] + "\" />");
            if (z.Sciezka.StartsWith("/file/"))
                return p == null ? Html("Sorry, the file you requested is not available.")
                    : Html("<b>Name:</b>" + p.Nazwa + "<br><b>Size:</b>" + Rozmiar(p.Dane.Length, "MB", "KB")
                        + "<br>Download Link: <a href=\"http://fs01.sendspace.com/dl/" + p.Id + "\">pobierz</a>");
            if (z.Sciezka.StartsWith("/dl/") && p != null)
                return Dane(z, p);
            return null;
        }
    }
}
