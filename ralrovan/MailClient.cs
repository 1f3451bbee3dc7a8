using System;
using System.Drawing;
using System.Net;

namespace ralrovan
{
    /// <summary>
    /// Klient usługi: odczyt nazwy i rozmiaru pliku z linku, pobieranie i wysyłanie.
    /// </summary>
    public abstract class MailClient
    {
        public string Name, Host, SMTPServer, TokenText;
        public Bitmap Icon;
        public bool CanDownload, CanUploadHTTP, CanUploadSMTP, CanRegister, CanForward, ResumeSupported, SMTPSSL, IsHTTP;
        public int SMTPPort, Attachment;
        public object Parent;

        public abstract MailClient NewInstance();
        public abstract void Login(Account acc);
        public abstract MailHeader[] GetMails(byte[] crc32, int segments);
        public abstract HttpWebResponse GetAttachment(MailHeader mh, int start);
        public abstract void UploadHTTP(Task zadanie, string[] to, string subject, string text, string file, string attName);

        public virtual void Login(string login, string haslo)
        {
            Login(new Account(Host, login, haslo));
        }

        public virtual void Logout()
        {
        }

        public virtual string GetQuota()
        {
            return "";
        }

        /// <summary>
        /// Informuje użytkownika (TokenText albo czas oczekiwania) i czeka podaną liczbę milisekund.
        /// </summary>
        public void EnterToken(TokenEventArgs e)
        {
            Console.WriteLine(string.IsNullOrEmpty(TokenText) ? "Czekam " + e.milliseconds / 1000.0 + " s" : TokenText);
            System.Threading.Thread.Sleep(e.milliseconds);
        }
    }
}
