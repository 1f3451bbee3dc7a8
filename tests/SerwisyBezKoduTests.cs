using Xunit;

public class SerwisyBezKoduTests
{
    [Theory]
    [InlineData("2shared", 5000)]
    [InlineData("Sendspace", 5000)]
    [InlineData("prmPrzeklej", 0)]
    public void WysylanieInfoPobieranie(string serwis, int start)
    {
        Pomoc.WysylanieInfoPobieranie(serwis, start);
    }

    [Fact]
    public void Przeklej_WysylanieZKontem_IZlymHaslem()
    {
        int kod;
        string wynik = Pomoc.Uruchom(out kod, "prmPrzeklej", "upload", Pomoc.Plik("konto.bin", 1000), "jan", "tajne");
        Assert.True(kod == 0, wynik);
        Assert.Contains("Link: http://www.przeklej.pl/plik/", wynik);
        wynik = Pomoc.Uruchom(out kod, "prmPrzeklej", "upload", Pomoc.Plik("konto.bin", 1000), "jan", "zle");
        Assert.Equal(1, kod);
        Assert.Contains("Błąd: Błąd logowania", wynik);
    }

    [Fact]
    public void Wrzuc_InfoIPobieranie()
    {
        int kod;
        byte[] dane = System.IO.File.ReadAllBytes(Pomoc.Plik("pol.bin", 1572864));
        string link = Pomoc.Stub.Linki(Pomoc.Stub.Dodaj("pol.bin", dane))["Wrzuc.to"], cel = System.IO.Path.Combine(Pomoc.Katalog, "pol.pobrany");
        string wynik = Pomoc.Uruchom(out kod, "Wrzuc.to", "download", link, cel);
        Assert.True(kod == 0, wynik);
        Assert.Contains("Nazwa: pol.bin", wynik);
        Assert.Contains("Rozmiar: 1572864", wynik);
        Assert.Equal(dane, System.IO.File.ReadAllBytes(cel));
    }

    [Theory]
    [InlineData("2shared", "http://www.2shared.com/file/brak.html", "Plik został usunięty")]
    [InlineData("Sendspace", "http://www.sendspace.com/file/brak", "Plik został usunięty badź nie istnieje")]
    [InlineData("prmPrzeklej", "http://www.przeklej.pl/plik/brak", "Plik został usunięty")]
    [InlineData("Hostuje", "http://hostuje.net/file.php?id=brak", "Plik został usunięty")]
    [InlineData("NetLoad", "http://netload.in/dateibrak/a.htm", "This file has been removed")]
    public void UsunietyPlik(string serwis, string link, string komunikat)
    {
        int kod;
        string wynik = Pomoc.Uruchom(out kod, serwis, "info", link);
        Assert.Equal(1, kod);
        Assert.Contains("Błąd: " + komunikat, wynik);
    }
}
