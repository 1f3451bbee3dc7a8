using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading;

namespace ralrovan
{
    /// <summary>
    /// Start: ralrovan.exe SERVICE info LINK | download LINK FILE | upload FILE [LOGIN PASSWORD]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pl-PL");

            List<MailClient> klienci = new List<MailClient>();
            foreach (Type t in typeof(Program).Assembly.GetTypes())
                if (t.IsSubclassOf(typeof(MailClient)) && !t.IsAbstract)
                    klienci.Add((MailClient)Activator.CreateInstance(t));

            int n = args.Length > 1 ? (args[1] == "download" ? 4 : 3) : 0;
            MailClient klient = klienci.Find(k => args.Length > 0 && k.Name == args[0]);
            if (klient == null || (args.Length != n && args.Length != n + 2) || (args[1] != "info" && args[1] != "download" && args[1] != "upload"))
            {
                Console.WriteLine("Użycie: ralrovan.exe SERVICE info LINK | download LINK FILE | upload FILE [LOGIN PASSWORD]; SERVICE: "
                    + string.Join(", ", klienci.ConvertAll(k => k.Name).ToArray()));
                return 2;
            }

            klient = klient.NewInstance();
            try
            {
                if (args[1] == "download" && !klient.CanDownload || args[1] == "upload" && !klient.CanUploadHTTP)
                    throw new Exception(klient.Name + " nie obsługuje tego zadania");

                Account konto = args.Length > n ? new Account(klient.Host, args[n], args[n + 1]) : new Account();
                konto.info = args[1] == "upload" ? "" : args[2];
                klient.Login(konto);

                if (args[1] == "upload")
                {
                    Task zadanie = new Task();
                    klient.UploadHTTP(zadanie, new string[0], "", "", args[2], Path.GetFileName(args[2]));
                    Console.WriteLine("Link: " + zadanie.hc.HashCodeClear);
                    if (zadanie.hc.EditPassword != "")
                        Console.WriteLine("Link do usunięcia: " + zadanie.hc.EditPassword);
                }
                else
                {
                    MailHeader[] naglowki = klient.GetMails(new byte[4], 1);
                    if (naglowki.Length < 2)
                        throw new Exception("Nie odczytano pliku");
                    Console.WriteLine("Nazwa: " + naglowki[1].strSubject);
                    Console.WriteLine("Rozmiar: " + naglowki[1].strLink);

                    if (args[1] == "download")
                    {
                        int start = klient.ResumeSupported && File.Exists(args[3]) ? (int)new FileInfo(args[3]).Length : 0;
                        HttpWebResponse odp = klient.GetAttachment(naglowki[0], start);
                        if (odp.StatusCode != HttpStatusCode.PartialContent)
                            start = 0;
                        using (Stream we = odp.GetResponseStream())
                        using (FileStream wy = new FileStream(args[3], start > 0 ? FileMode.Append : FileMode.Create))
                            we.CopyTo(wy);
                        Console.WriteLine("Zapisano " + args[3] + ": " + (new FileInfo(args[3]).Length - start) + " bajtów od bajtu " + start);
                    }
                }
                klient.Logout();
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Błąd: " + ex.Message);
                return 1;
            }
        }
    }
}
