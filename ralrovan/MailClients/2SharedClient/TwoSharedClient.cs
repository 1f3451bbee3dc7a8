/*
 * Wraps the 2shared file host as an HTTP-only MailClient: uploads go through the site's upload
 * form, and downloads start from a page link stored in the account. Login only remembers the
 * account. GetMails then fetches that page, checks that it still offers a download and reads the
 * title and size from it. GetAttachment fetches a header's page again, finds the redirect target
 * and streams from a byte offset. Every method shares one HttpClient and keeps the last fetched
 * page in strPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using ralrovan;
namespace MailClients
{
    class TwoSharedClient : HttpLinks
    {
        Account konto;
        HttpClient httpClient = new HttpClient();
        string strPage;
        public TwoSharedClient()
        {
            Name = "2shared";
            Icon = _2SharedClient.Properties.Resources.favicon.ToBitmap();
            Host = "www.2shared.com";

            CanDownload = true;
            CanUploadHTTP = true;
            CanUploadSMTP = false;

            ResumeSupported = true;

            CanRegister = false;
            CanForward = false;

            SMTPServer = "";
            SMTPSSL = false;
            SMTPPort = 0;

            IsHTTP = true;
            // Attachment limit works out to 102400 - 1024 = 101376.
            Attachment = 102400 - 1024;
            konto = new Account();
            httpClient = new HttpClient();
        }
        public override string GetQuota()
        {
            return "";
        }
        public override MailClient NewInstance()
        {
            return new TwoSharedClient();
        }
        public void InternalLogin()
        {

        }
        public override void Login(Account acc)
        {
            // No request is made here; the account's info field is used later as the address of
            // the file page.
            konto = acc;
            return;
        }
        public override MailHeader[] GetMails(byte[] crc32, int segments)
        {
            List<MailHeader> lista = new List<MailHeader>();
            MailHeader mh = new MailHeader();
            mh.strLink = konto.info;
            mh.byCRC32Segment = new byte[4] { 0, 0, 0, 0 };
            lista.Add(mh);
            // At this point mh.strLink still holds the page address; the size text replaces it a
            // few lines below.
            strPage = httpClient.GETResponse(mh.strLink);
            if (!strPage.Contains("/download/")) throw new Exception("Plik został usunięty");
            // The title is read from the page's title tag, with spaces removed.
            string tytul = Tools.FindBetween(strPage, "<title>2shared", "download", "<").Replace(" ", "");
            string data = Tools.FindBetween(strPage, "File size:", "<b>", "<");
            mh.strLink = data;
            mh.strSubject = tytul;
            lista.Add(mh);
            return lista.ToArray();
        }
        public override void UploadHTTP(ralrovan.Task zadanie, string[] to, string subject, string text,string file, string attName)
        {
            strPage = httpClient.GETResponse("http://www.2shared.com/");
            // The sId taken from the home page is needed later to open the upload-complete page.
            string sid = Tools.FindBetween(strPage, "sId=", "\"");
            string action = Tools.FindBetween(strPage, "uploadForm", "action=\"", "\"");
            // Names with an image extension are renamed, so "scan.jpg" becomes "scan.rar".
            // Contains also matches these strings in the middle of a name, but the last four
            // characters are cut either way.
            if (attName.Contains(".png") || attName.Contains(".jpg") || attName.Contains(".bmp") || attName.Contains(".gif"))
            {
                attName = attName.Remove(attName.Length - 4);
                attName += ".rar";
            }
            strPage = httpClient.SendFile2(zadanie, action, "", "fff", "", file, attName);
            if (!strPage.Contains("Your upload has successfully completed")) throw new Exception("Nie wysłano");
            strPage = httpClient.GETResponse("http://www.2shared.com/uploadComplete.jsp?sId=" + sid);
            // The form action on the completion page becomes the task's result link.
            zadanie.hc.HashCodeClear = Tools.FindBetween(strPage, "form action=\"", "\"");
        }
        public override HttpWebResponse GetAttachment(MailHeader mh, int start)
        {
            // A page that reports an exceeded download limit raises the shared limit exception.
            // Otherwise the window.location target is streamed from start, which allows a download
            // to resume.
            strPage = httpClient.GETResponse(mh.strLink);
            if (strPage.Contains("File download limit has been exceeded")) throw new Exception(ExceptionClass.strExceedLimit);
            string link = Tools.FindBetween(strPage, "window.location ='", "'");
            return httpClient.StreamResponse2(link, start);
        }
    }
}
