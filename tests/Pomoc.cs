using System;
using System.IO;
using System.Net;
using stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Zastępstwo serwisów uruchomione w procesie testów i start programu z przechwyconym wyjściem.
/// </summary>
static class Pomoc
{
    public static readonly string Katalog = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ralrovan_" + Guid.NewGuid().ToString("N"))).FullName;
    public static readonly Serwer Stub;
    public static readonly Plik Kot;
    /// <summary>Odpowiedź na prośbę o kod z obrazka; null to kod z ostatniego obrazka zastępstwa.</summary>
    public static string Kod;

    static Pomoc()
    {
        File.WriteAllText(Path.Combine(Katalog, "kot.txt"), "Ala ma kota");
        Stub = Serwer.Start(new[] { "0", "--file", Path.Combine(Katalog, "kot.txt"), "--account", "jan:tajne" });
        Kot = new System.Collections.Generic.List<Plik>(Stub.Pliki.Values)[0];
        WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", Stub.Port);
    }

    class Wejscie : TextReader
    {
        public override string ReadLine() { return Kod ?? Stub.OstatniKod; }
    }

    public static string Plik(string nazwa, int dlugosc)
    {
        byte[] dane = new byte[dlugosc];
        new Random().NextBytes(dane);
        string sciezka = Path.Combine(Katalog, nazwa);
        File.WriteAllBytes(sciezka, dane);
        return sciezka;
    }

    /// <summary>
    /// Uruchamia program ze słowami zadania; zwraca wyjście, a kod wyjścia w kod.
    /// </summary>
    public static string Uruchom(out int kod, params string[] args)
    {
        StringWriter wyjscie = new StringWriter();
        Console.SetOut(wyjscie);
        Console.SetIn(new Wejscie());
        kod = ralrovan.Program.Main(args);
        return wyjscie.ToString();
    }

    /// <summary>
    /// Wysyła plik, czyta jego nazwę i rozmiar z linku i pobiera go (od bajtu start, gdy już jest częścią).
    /// </summary>
    public static void WysylanieInfoPobieranie(string serwis, int start, params string[] konto)
    {
        string plik = Plik(serwis + ".bin", 20480);
        int kod;
        string wynik = Uruchom(out kod, Laczenie(new[] { serwis, "upload", plik }, konto));
        Assert.True(kod == 0, wynik);
        string link = wynik.Substring(wynik.IndexOf("Link: ") + 6).Split('\r', '\n')[0];

        wynik = Uruchom(out kod, serwis, "info", link);
        Assert.Contains("Nazwa: " + serwis + ".bin", wynik);
        Assert.Contains("Rozmiar: 20480", wynik);

        string cel = Path.Combine(Katalog, serwis + ".pobrany");
        File.WriteAllBytes(cel, new byte[0]);
        using (FileStream fs = File.OpenWrite(cel))
            fs.Write(File.ReadAllBytes(plik), 0, start);
        wynik = Uruchom(out kod, Laczenie(new[] { serwis, "download", link, cel }, konto));
        Assert.True(kod == 0, wynik);
        Assert.Contains("od bajtu " + start, wynik);
        Assert.Equal(File.ReadAllBytes(plik), File.ReadAllBytes(cel));
    }

    static string[] Laczenie(string[] a, string[] b)
    {
        string[] c = new string[a.Length + b.Length];
        a.CopyTo(c, 0);
        b.CopyTo(c, a.Length);
        return c;
    }
}
