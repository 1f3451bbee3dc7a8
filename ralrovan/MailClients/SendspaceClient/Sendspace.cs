/*
 * Adapts the Sendspace file-hosting site to the HttpLinks client model by scraping its HTML
 * through one HttpClient per instance. Login only stores the account, whose info field GetMails
 * uses as a file page URL to read the file's name and size. GetAttachment reopens such a page and
 * streams from the download link found on it. UploadHTTP first fetches the home page for form
 * tokens and the post target, then posts the file and keeps the returned link on the task. Each
 * request overwrites the shared strPage field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using ralrovan;
using System.Net;

namespace Transfer.MailClients
{
    class SendspaceMailClient : HttpLinks
    {

        private HttpClient httpClient;
        private Account konto;
        private string strPage = "";

        public SendspaceMailClient()
        {
            base.Name = "Sendspace";
            base.Host = "sendspace.com";
            base.Icon = SendspaceClient.Properties.Resources.favicon.ToBitmap();
            base.CanDownload = true;
            base.ResumeSupported = true;
            base.Attachment = 306176;
            base.CanUploadHTTP = true;
            base.CanUploadSMTP = false;
            base.CanRegister = false;
            base.CanForward = false;
            base.SMTPServer = "";
            base.SMTPSSL = false;
            base.SMTPPort = 0;
            base.IsHTTP = true;
            konto = new Account();
            httpClient = new HttpClient();
        }

        public override MailClient NewInstance()
        {
            return new SendspaceMailClient();
        }

        public override void Logout()
        {
            httpClient.Clean();
        }

        public override System.Net.HttpWebResponse GetAttachment(MailHeader mh, int start)
        {
            // mh.strLink holds the file page, not the file, so every download costs two requests:
            // this page fetch, then the stream from the scraped link.
            strPage = httpClient.GETResponse(mh.strLink);

            if (!strPage.Contains("Download Link:"))
                throw new System.Exception("Brak zalacznika");

            string link = Tools.FindBetween(strPage, "Download Link:", "href=\"", "\"");

            // start is passed through unchanged, which is how a resumed download asks for data
            // from that byte offset.
            return httpClient.StreamResponse2(link, start);
        }

        /// <summary>
        /// Converts a scraped size such as "1.5mb" to whole bytes, rounding up: "1,5" parses under
        /// the comma-decimal culture as 1.5, ceils to 2, giving "2097152". A zero value, another
        /// unit or no unit yields "", and a non-numeric value throws.
        /// </summary>
        public static string GetSize(string Size)
        {
            Size = Size.ToLower();
            // The dot becomes a comma so the pl-PL parse below reads it as the decimal separator.
            Size = Size.Replace(".", ",");

            decimal dplik = 0;
            long size = 0;

            if (Size.Contains("mb"))
            {
                dplik = decimal.Parse(Size.Replace("mb", ""), new CultureInfo("pl-PL"));
                if (dplik == 0)
                    return "";

                size = (long)Math.Ceiling(dplik);
                size = size * 1024 * 1024;

                return size.ToString();
            }

            if (Size.Contains("kb"))
            {
                dplik = decimal.Parse(Size.Replace("kb", ""), new CultureInfo("pl-PL"));
                if (dplik == 0)
                    return "";

                size = (long)Math.Ceiling(dplik);
                size = size * 1024;

                return size.ToString();
            }

            return "";
        }

        public override MailHeader[] GetMails(byte[] crc32, int segments)
        {
            List<MailHeader> myList = new List<MailHeader>();

            MailHeader mh = new MailHeader();
            mh.strLink = konto.info;
            mh.byCRC32Segment = new byte[4];

            myList.Add(mh);

            // The account's info is fetched as the file page, so Login must run before this.
            strPage = httpClient.GETResponse(mh.strLink);

            // A removed or missing file is reported as an exception rather than an empty result.
            if (strPage.Contains("Sorry, the file you requested is not available") || strPage.Contains("Oops. The page you are looking for is not available"))
                throw new System.Exception("Plik został usunięty badź nie istnieje");

            // Spaces are stripped so GetSize receives a compact value such as "1.5MB".
            string filename = Tools.FindBetween(strPage, "Name:", "/b>", "<").Replace(" ", "");
            string size = Tools.FindBetween(strPage, "Size:", "/b>", "<").Replace(" ", "");
            size = GetSize(size);

            // strLink carries the byte count as text, or "" when the size could not be read.
            mh.strLink = size;

            mh.strSubject = filename;

            myList.Add(mh);

            return myList.ToArray();
        }

        public override void UploadHTTP(Task zadanie, string[] to, string subject, string text, string file, string attName)
        {
            httpClient.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
            httpClient.AddRequest = new string[] {
                    "Accept-Language: pl,en-us;q=0.7,en;q=0.3",
                    "Accept-Encoding: gzip,deflate",
                    "Accept-Charset: ISO-8859-2,utf-8;q=0.7,*;q=0.7"
                    };

            // The home page must be fetched first, because the hidden form values and the form's
            // action URL are read from it.
            strPage = httpClient.GETResponse("http://www.sendspace.com/");

            StringBuilder sb = new StringBuilder();
            sb.Append("MAX_FILE_SIZE=314572800&");
            sb.Append("UPLOAD_IDENTIFIER=" + Tools.GetValueAfter(strPage, "UPLOAD_IDENTIFIER") + "&");
            sb.Append("DESTINATION_DIR=" + Tools.GetValueAfter(strPage, "DESTINATION_DIR") + "&");
            sb.Append("js_enabled=1&");
            sb.Append("signature=" + Tools.GetValueAfter(strPage, "signature") + "&");
            sb.Append("desc0=&");
            sb.Append("recpemail=&ownemail=&terms=1");

            strPage = this.httpClient.SendFile2(zadanie, Tools.FindBetween(strPage, "form method=\"post", "action=\"", "\""), sb.ToString(), "file_0", "", file, attName);
            if (!strPage.Contains("Download Link:"))
                throw new Exception(ExceptionClass.strSendingError);

            // The upload counts as successful only if the result page shows a download link, and
            // that link's value is stored on the task.
            zadanie.hc.HashCodeClear = Tools.FindBetween(strPage, "Download Link:", "value=\"", "\"");
        }

        public override void Login(Account acc)
        {
            konto = acc;
        }

        /// <summary>
        /// No quota is read from the site, so this always returns an empty string.
        /// </summary>
        public override string GetQuota()
        {
            return "";
        }

    }
}
