using Xunit;

public class SerwisyZKodemTests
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

    [Fact]
    public void Fileserve_DrugiePobranieCzekaNaSerwis()
    {
        int kod;
        string cel = System.IO.Path.Combine(Pomoc.Katalog, "kot.fileserve");
        for (int i = 0; i < 2; i++)
        {
            string wynik = Pomoc.Uruchom(out kod, "Fileserve", "download", Pomoc.Stub.Linki(Pomoc.Kot)["Fileserve"], cel);
            Assert.True(kod == 0, wynik);
            Assert.Equal("Ala ma kota", System.IO.File.ReadAllText(cel));
        }
    }

    [Fact]
    public void Hostuje_PlikUsunietyPrzedPobraniem()
    {
        stubs.Plik p = Pomoc.Stub.Dodaj("usuniety.bin", new byte[100]);
        ralrovan.MailClient klient = new Mail.MailClients.HostujeLinkClient();
        klient.Login(new ralrovan.Account { info = Pomoc.Stub.Linki(p)["Hostuje"] });
        ralrovan.MailHeader[] naglowki = klient.GetMails(new byte[4], 1);
        Pomoc.Stub.Pliki.Remove(p.Id);
        System.Console.SetIn(new System.IO.StringReader("kod"));
        System.Exception ex = Assert.Throws<System.Exception>(() => klient.GetAttachment(naglowki[0], 0));
        Assert.Equal(ralrovan.ExceptionClass.strUnknownError, ex.Message);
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
