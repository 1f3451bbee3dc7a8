using Xunit;

public class Serwisy2Tests
{
    [Theory]
    [InlineData("Hostuje")]
    [InlineData("NetLoad")]
    [InlineData("Fileserve")]
    [InlineData("Turbobit")]
    [InlineData("NetLoad", "jan", "tajne")]
    [InlineData("Fileserve", "jan", "tajne")]
    [InlineData("Turbobit", "jan", "tajne")]
    public void WysylanieInfoPobieranie(string serwis, params string[] konto)
    {
        Pomoc.WysylanieInfoPobieranie(serwis, 0, konto);
    }

    [Theory]
    [InlineData("Hostuje", "Błędnie przepisany kod z obrazka")]
    [InlineData("NetLoad", "Niepoprawny kod")]
    [InlineData("Fileserve", "Błędnie przepisany kod z obrazka")]
    public void ZlyKodZObrazka(string serwis, string komunikat)
    {
        int kod;
        Pomoc.Kod = "zle";
        try
        {
            string wynik = Pomoc.Uruchom(out kod, serwis, "download", Pomoc.Stub.Linki(Pomoc.Kot)[serwis], System.IO.Path.Combine(Pomoc.Katalog, "zly.kod"));
            Assert.Equal(1, kod);
            Assert.Contains("Błąd: " + komunikat, wynik);
        }
        finally
        {
            Pomoc.Kod = null;
        }
    }

    [Theory]
    [InlineData("NetLoad", "Niepoprawny login lub hasło")]
    [InlineData("Fileserve", "Niepoprawna nazwa użytkownika lub hasło")]
    public void ZleHaslo(string serwis, string komunikat)
    {
        int kod;
        string wynik = Pomoc.Uruchom(out kod, serwis, "upload", Pomoc.Plik("haslo.bin", 100), "jan", "zle");
        Assert.Equal(1, kod);
        Assert.Contains("Błąd: " + komunikat, wynik);
    }
}
