using System.Globalization;
using System.Threading;
using ralrovan;
using Transfer.MailClients;
using Xunit;

public class ZasadyTests
{
    [Fact]
    public void FindBetween_ZnajdujeTekstAlboZwracaPusty()
    {
        string html = "<b>Name:</b>a.txt<br><b>Size:</b>20KB<br>";
        Assert.Equal("</b>a.txt", Tools.FindBetween(html, "Name:", "<br>"));
        Assert.Equal("20KB", Tools.FindBetween(html, "Size:", "/b>", "<"));
        Assert.Equal("", Tools.FindBetween(html, "Brak:", "<"));
        Assert.Equal("", Tools.FindBetween(html, "Size:", "/b>", "koniec"));
        Assert.Equal("", Tools.FindBetween(html, "Size:", "brak", "<"));
    }

    [Fact]
    public void GetValueAfter_CzytaPoleONazwie()
    {
        string html = "<input type=\"hidden\" name=\"hasz\" value=\"abc\" />"
            + "<input type=\"hidden\" name=\"id\" value=\"42\" /><input type=\"text\" name=\"name\" value=\"a b.txt\">";
        Assert.Equal("42", Tools.GetValueAfter(html, "id"));
        Assert.Equal("a b.txt", Tools.GetValueAfter(html, "name"));
        Assert.Equal("", Tools.GetValueAfter(html, "mime"));
    }

    [Fact]
    public void GetSize_LiczyBajtyZMBiKB()
    {
        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        Assert.Equal("2097152", SendspaceMailClient.GetSize("1.5MB"));
        Assert.Equal("20480", SendspaceMailClient.GetSize("20KB"));
        Assert.Equal("", SendspaceMailClient.GetSize("0KB"));
        Assert.Equal("", SendspaceMailClient.GetSize("100B"));
    }

    [Theory]
    [InlineData(typeof(ralrovan.MailClients.FileserveClient), "Fileserve")]
    [InlineData(typeof(ralrovan.MailClients.TurbobitClient), "Turbobit")]
    public void GetMails_UlamkowyRozmiarWKazdejKulturze(System.Type typ, string serwis)
    {
        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        MailClient klient = (MailClient)System.Activator.CreateInstance(typ);
        klient.Login(new Account { info = Pomoc.Stub.Linki(Pomoc.Stub.Dodaj("pol.bin", new byte[1572864]))[serwis] });
        Assert.Equal("1572864", klient.GetMails(new byte[4], 1)[1].strLink);
    }
}
