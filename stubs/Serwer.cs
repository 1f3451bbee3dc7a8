// Zastępstwo (stand-in) serwisów z plikami: proxy HTTP na 127.0.0.1, które gra strony serwisów
// według nazwy hosta. Pliki trzyma w pamięci; nie jest to żaden z prawdziwych serwisów.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace stubs
{
    public class Plik
    {
        public string Id, Nazwa;
        public byte[] Dane;
    }

    public class Zapytanie
    {
        public string Metoda, Host, Sciezka, Sesja, Uzytkownik, NazwaPliku;
        public Dictionary<string, string> Naglowki = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public NameValueCollection Pola = new NameValueCollection();
        public byte[] DanePliku;
    }

    public class Odpowiedz
    {
        public int Kod = 200;
        public string Typ = "text/html; charset=utf-8", Naglowki = "";
        public byte[] Cialo = new byte[0];
    }

    public partial class Serwer
    {
        public int Port;
        public string OstatniKod = "";
        public Dictionary<string, Plik> Pliki = new Dictionary<string, Plik>();
        public Dictionary<string, string> Konta = new Dictionary<string, string>();
        readonly Dictionary<string, string> kody = new Dictionary<string, string>();
        readonly Dictionary<string, Plik> bilety = new Dictionary<string, Plik>();
        readonly TcpListener sluchacz;
        readonly Random los = new Random();
        static readonly Encoding latin1 = Encoding.GetEncoding("ISO-8859-1");

        public static int Main(string[] args)
        {
            Serwer s = Start(args);
            Console.WriteLine("Proxy serwisów na http://127.0.0.1:" + s.Port);
            foreach (Plik p in s.Pliki.Values)
            {
                Console.WriteLine(p.Nazwa + ":");
                foreach (KeyValuePair<string, string> l in s.Linki(p))
                    Console.WriteLine("  " + l.Key + " " + l.Value);
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>
        /// PORT [--file PATH]... [--account LOGIN:PASSWORD]...; port 0 to wolny port.
        /// </summary>
        public static Serwer Start(string[] args)
        {
            Serwer s = new Serwer(int.Parse(args[0]));
            for (int i = 1; i + 1 < args.Length; i += 2)
                if (args[i] == "--file")
                    s.Dodaj(Path.GetFileName(args[i + 1]), File.ReadAllBytes(args[i + 1]));
                else if (args[i] == "--account")
                    s.Konta[args[i + 1].Split(':')[0]] = args[i + 1].Substring(args[i + 1].IndexOf(':') + 1);
            return s;
        }

        Serwer(int port)
        {
            sluchacz = new TcpListener(IPAddress.Loopback, port);
            sluchacz.Start();
            Port = ((IPEndPoint)sluchacz.LocalEndpoint).Port;
            new Thread(() => { while (true) { TcpClient k = sluchacz.AcceptTcpClient(); new Thread(() => Obsluz(k)) { IsBackground = true }.Start(); } }) { IsBackground = true }.Start();
        }

        public Plik Dodaj(string nazwa, byte[] dane)
        {
            lock (this)
            {
                Plik p = new Plik { Id = Losowy(10), Nazwa = nazwa, Dane = dane };
                Pliki[p.Id] = p;
                return p;
            }
        }

        /// <summary>
        /// Linki pliku w każdym granym serwisie, według nazwy klienta.
        /// </summary>
        public Dictionary<string, string> Linki(Plik p)
        {
            return new Dictionary<string, string> {
                { "2shared", "http://www.2shared.com/file/" + p.Id + ".html" },
                { "Sendspace", "http://www.sendspace.com/file/" + p.Id },
                { "prmPrzeklej", "http://www.przeklej.pl/plik/" + p.Id },
                { "Wrzuc.to", "http://www.wrzuc.to/" + p.Id + ".wt" },
                { "Hostuje", "http://hostuje.net/file.php?id=" + p.Id },
                { "NetLoad", "http://netload.in/datei" + p.Id + "/" + Uri.EscapeDataString(p.Nazwa) + ".htm" },
                { "Fileserve", "http://www.fileserve.com/file/" + p.Id },
                { "Turbobit", "http://turbobit.net/" + p.Id + ".html" }
            };
        }

        string Losowy(int n)
        {
            return new string(Enumerable.Range(0, n).Select(i => "abcdefghijkmnpqrstuvwxyz23456789"[los.Next(32)]).ToArray());
        }

        /// <summary>
        /// Plik, którego identyfikator stoi w tekście (adresie, polu); null gdy go nie ma.
        /// </summary>
        Plik PlikZ(string tekst)
        {
            return Pliki.Values.FirstOrDefault(p => (tekst ?? "").Contains(p.Id));
        }

        /// <summary>
        /// Nowy bilet do pobrania pliku (po kodzie z obrazka albo zalogowaniu).
        /// </summary>
        string Bilet(Plik p)
        {
            string b = Losowy(12);
            bilety[b] = p;
            return b;
        }

        /// <summary>
        /// Treść pliku biletu, który stoi w ścieżce; null gdy go nie ma.
        /// </summary>
        Odpowiedz DaneZBiletu(Zapytanie z)
        {
            Plik p = bilety.Where(b => z.Sciezka.Contains(b.Key)).Select(b => b.Value).FirstOrDefault();
            return p == null ? null : Dane(z, p);
        }

        /// <summary>
        /// Odpowiedź na udane logowanie: ciasteczko user.
        /// </summary>
        static Odpowiedz Zalogowany(string login, string tresc)
        {
            Odpowiedz o = Html(tresc);
            o.Naglowki = "Set-Cookie: user=" + login + "; path=/\r\n";
            return o;
        }

        void Obsluz(TcpClient klient)
        {
            using (klient)
            try
            {
                Stream s = klient.GetStream();
                Zapytanie z = Czytaj(s, null);
                if (z.Metoda == "CONNECT")
                {
                    byte[] ok = latin1.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
                    s.Write(ok, 0, ok.Length);
                    SslStream ssl = new SslStream(s);
                    ssl.AuthenticateAsServer(new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stub.p12"), "stub"));
                    s = ssl;
                    z = Czytaj(s, z.Host);
                }
                Odpowiedz o;
                lock (this)
                    o = Przekaz(z);
                string[] opisy = { "200 OK", "206 Partial Content", "302 Found", "404 Not Found" };
                byte[] naglowki = Encoding.UTF8.GetBytes("HTTP/1.1 " + opisy.First(d => d.StartsWith(o.Kod.ToString())) + "\r\nContent-Type: " + o.Typ
                    + "\r\nContent-Length: " + o.Cialo.Length + "\r\nConnection: close\r\n" + o.Naglowki + "\r\n");
                s.Write(naglowki, 0, naglowki.Length);
                s.Write(o.Cialo, 0, o.Cialo.Length);
                s.Flush();
            }
            catch (Exception)
            {
            }
        }

        static string Linia(Stream s)
        {
            List<byte> b = new List<byte>();
            for (int c = s.ReadByte(); c >= 0 && c != '\n'; c = s.ReadByte())
                b.Add((byte)c);
            return latin1.GetString(b.ToArray()).TrimEnd('\r');
        }

        /// <summary>
        /// Czyta zapytanie HTTP/1.1: linia, nagłówki, ciało (Content-Length), pola formularza i przesłany plik.
        /// </summary>
        static Zapytanie Czytaj(Stream s, string hostTunelu)
        {
            Zapytanie z = new Zapytanie();
            string[] pierwsza = Linia(s).Split(' ');
            z.Metoda = pierwsza[0];
            for (string l = Linia(s); l != ""; l = Linia(s))
                z.Naglowki[l.Substring(0, l.IndexOf(':'))] = l.Substring(l.IndexOf(':') + 1).Trim();
            if (z.Metoda == "CONNECT")
            {
                z.Host = pierwsza[1].Split(':')[0];
                return z;
            }
            Uri adres = new Uri(hostTunelu == null ? pierwsza[1] : "https://" + hostTunelu + pierwsza[1]);
            z.Host = adres.Host;
            z.Sciezka = adres.AbsolutePath;
            z.Pola.Add(HttpUtility.ParseQueryString(adres.Query));
            string c;
            if (z.Naglowki.TryGetValue("Cookie", out c))
                foreach (string para in c.Split(';'))
                {
                    string[] nv = para.Trim().Split('=');
                    if (nv[0] == "sid") z.Sesja = nv[1];
                    if (nv[0] == "user") z.Uzytkownik = nv[1];
                }
            if (z.Naglowki.TryGetValue("Expect", out c))
            {
                byte[] dalej = latin1.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                s.Write(dalej, 0, dalej.Length);
            }
            int dlugosc = z.Naglowki.TryGetValue("Content-Length", out c) ? int.Parse(c) : 0;
            byte[] cialo = new byte[dlugosc];
            for (int n = 0, r; n < dlugosc; n += r)
                if ((r = s.Read(cialo, n, dlugosc - n)) <= 0)
                    throw new IOException("Przerwane zapytanie");
            string typ = z.Naglowki.TryGetValue("Content-Type", out c) ? c : "";
            if (!typ.StartsWith("multipart/form-data"))
            {
                z.Pola.Add(HttpUtility.ParseQueryString(Encoding.UTF8.GetString(cialo)));
                return z;
            }
            foreach (string czesc in latin1.GetString(cialo).Split(new string[] { "--" + typ.Substring(typ.IndexOf("boundary=") + 9) }, StringSplitOptions.None))
            {
                int k = czesc.IndexOf("\r\n\r\n");
                if (k < 0)
                    continue;
                byte[] wartosc = latin1.GetBytes(czesc.Substring(k + 4, czesc.Length - k - 6));
                string nazwa = Regex.Match(czesc.Substring(0, k), " name=\"([^\"]*)\"").Groups[1].Value;
                Match plik = Regex.Match(czesc.Substring(0, k), "filename=\"([^\"]*)\"");
                if (plik.Success)
                {
                    z.NazwaPliku = Encoding.UTF8.GetString(latin1.GetBytes(plik.Groups[1].Value));
                    z.DanePliku = wartosc;
                }
                else
                    z.Pola[nazwa] = Encoding.UTF8.GetString(wartosc);
            }
            return z;
        }

        /// <summary>
        /// Przekazuje zapytanie stronie serwisu według hosta; nowa sesja dostaje ciasteczko sid.
        /// </summary>
        Odpowiedz Przekaz(Zapytanie z)
        {
            if (z.Sesja == null)
                z.Sesja = Losowy(16);
            if (z.Uzytkownik != null && !Konta.ContainsKey(z.Uzytkownik))
                z.Uzytkownik = null;
            string h = z.Host;
            Odpowiedz o = h.EndsWith("2shared.com") ? TwoShared(z)
                : h.EndsWith("sendspace.com") ? Sendspace(z)
                : h == "www.przeklej.pl" ? Przeklej(z)
                : h.EndsWith("wrzuc.to") ? Wrzuc(z)
                : h == "hostuje.net" ? Hostuje(z)
                : h.EndsWith("netload.in") ? NetLoad(z)
                : h.EndsWith("fileserve.com") ? Fileserve(z)
                : h == "www.google.com" ? ReCaptcha(z)
                : h.EndsWith("turbobit.net") ? Turbobit(z)
                : null;
            if (o == null)
                o = new Odpowiedz { Kod = 404, Cialo = Encoding.UTF8.GetBytes("Nie ma takiej strony") };
            o.Naglowki += "Set-Cookie: sid=" + z.Sesja + "; path=/\r\n";
            return o;
        }

        static Odpowiedz Html(string tresc)
        {
            return new Odpowiedz { Cialo = Encoding.UTF8.GetBytes(tresc) };
        }

        static Odpowiedz Przekierowanie(string adres)
        {
            return new Odpowiedz { Kod = 302, Naglowki = "Location: " + adres + "\r\n" };
        }

        /// <summary>
        /// Treść pliku, od bajtu z nagłówka Range (206), inaczej cała.
        /// </summary>
        static Odpowiedz Dane(Zapytanie z, Plik p)
        {
            Odpowiedz o = new Odpowiedz { Typ = "application/octet-stream", Cialo = p.Dane, Naglowki = "Content-Disposition: attachment; filename=\"" + p.Nazwa + "\"\r\n" };
            string r;
            if (z.Naglowki.TryGetValue("Range", out r))
            {
                int od = int.Parse(Regex.Match(r, "bytes=(\\d+)-").Groups[1].Value);
                o.Kod = 206;
                o.Naglowki += "Content-Range: bytes " + od + "-" + (p.Dane.Length - 1) + "/" + p.Dane.Length + "\r\n";
                o.Cialo = p.Dane.Skip(od).ToArray();
            }
            return o;
        }

        /// <summary>
        /// Obrazek PNG z nowym losowym kodem zapamiętanym pod kluczem.
        /// </summary>
        Odpowiedz Obrazek(string klucz)
        {
            OstatniKod = kody[klucz] = Losowy(5);
            using (Bitmap b = new Bitmap(140, 50))
            using (Graphics g = Graphics.FromImage(b))
            using (MemoryStream ms = new MemoryStream())
            {
                g.Clear(Color.White);
                g.DrawString(OstatniKod, new Font(FontFamily.GenericSansSerif, 22), Brushes.Black, 8, 8);
                b.Save(ms, ImageFormat.Png);
                return new Odpowiedz { Typ = "image/png", Cialo = ms.ToArray() };
            }
        }

        /// <summary>
        /// Czy kod przepisany z obrazka pod kluczem jest dobry; kod służy raz.
        /// </summary>
        bool Sprawdz(string klucz, string kod)
        {
            string dobry;
            bool wynik = klucz != null && kody.TryGetValue(klucz, out dobry) && string.Equals(dobry, (kod ?? "").Trim(), StringComparison.OrdinalIgnoreCase);
            kody.Remove(klucz ?? "");
            return wynik;
        }

        /// <summary>
        /// Rozmiar tak, jak go pokazują strony: w MB od megabajta, niżej w KB.
        /// </summary>
        static string Rozmiar(long n, string mb, string kb)
        {
            return n >= 1048576 ? (n / 1048576.0).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + mb
                : (n / 1024.0).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + kb;
        }

        bool Zaloguj(string login, string haslo)
        {
            string dobre;
            return login != null && Konta.TryGetValue(login, out dobre) && dobre == haslo;
        }
    }
}
