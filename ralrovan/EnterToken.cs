using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace ralrovan
{
    /// <summary>
    /// Prośba o przepisanie kodu z obrazka: zapisuje obrazek jako PNG i czyta kod ze standardowego wejścia.
    /// </summary>
    public class EnterToken
    {
        string kod;

        public EnterToken(Bitmap obraz, string text, string caption)
        {
            string plik = Path.Combine(Path.GetTempPath(), "kod_" + Guid.NewGuid().ToString("N") + ".png");
            obraz.Save(plik, ImageFormat.Png);
            Console.WriteLine((text + " Przepisz kod z obrazka " + plik + ":").Trim());
            kod = Console.ReadLine() ?? "";
        }

        public string[] Ret()
        {
            return new string[] { kod };
        }
    }
}
