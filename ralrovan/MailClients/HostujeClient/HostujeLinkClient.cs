/*
 * Handles downloads and uploads for one file-hosting site over HTTP by scraping its HTML pages.
 * Login only stores the account, whose info field GetMails treats as the file page link. GetMails
 * reads the file name and size from that page. UploadHTTP walks the site's upload scripts and
 * stores the resulting file address in the task. GetAttachment posts the page's values plus a
 * typed image code to get the file stream. All methods share httpClient and overwrite strPage, so
 * each request replaces the page text the previous one left.
 */
using System;
using System.Collections.Generic;
using ralrovan;

namespace Mail.MailClients
{
    class HostujeLinkClient : HttpLinks
    {
        Account konto;

        string strPage;

        readonly HttpClient httpClient=new HttpClient();

        public HostujeLinkClient()
        {
            Name = "Hostuje";
            Host = "hostuje.net";
            CanDownload = true;
            ResumeSupported = false;
            CanUploadHTTP = true;
            CanUploadSMTP = false;
            CanRegister = false;
            CanForward = false;
            SMTPServer = "";
            SMTPSSL = false;
            SMTPPort = 0;
            IsHTTP = true;
            // 1023 * 1024 gives 1,047,552 bytes, just under one MiB.
            Attachment = 1023 * 1024;

            konto = new Account();

            httpClient = new HttpClient();
        }

        public override string GetQuota()
        {
            return "";
        }

        public override MailClient NewInstance()
        {
            return new HostujeLinkClient();
        }

        public void InternalLogin()
        {

        }

        public override void Login(Account acc)
        {
            // No request is sent here, so a bad link only shows up when GetMails fetches it.
            konto = acc;
        }

        /// <summary>
        /// The header's link starts as the account info, is used for the request, and is then
        /// overwritten with the scraped size; crc32 and segments are not read.
        /// </summary>
        public override MailHeader[] GetMails(byte[] crc32, int segments)
        {
            List<MailHeader> lista_maili = new List<MailHeader>();

            MailHeader mh = new MailHeader
                                {
                                    strLink = konto.info,
                                    byCRC32Segment = new byte[4]
                                };

            lista_maili.Add(mh);

            strPage = httpClient.GETResponse(mh.strLink);

            // A missing file is detected by text on the returned page and is raised as an
            // exception rather than returning headers.
            if (strPage.Contains("Podany plik nie został odnaleziony"))
                throw new Exception("Plik został usunięty");

            // Spaces are stripped from both values, so a size shown as "1 048 576" becomes
            // "1048576".
            string strName =
                Tools.FindBetween(strPage, @"Plik", @"/b>", @"<").Replace(" ", "");
            string strSize =
                Tools.FindBetween(strPage, @"Rozmiar kontrolny w bajtach:", @"/b>", @"<").Replace(" ", "");

            mh.strLink = strSize;
            mh.strSubject = strName;

            lista_maili.Add(mh);

            return lista_maili.ToArray();
        }

        public override void UploadHTTP(Task zadanie, string[] to, string subject, string text, string file, string attName)
        {
            strPage = httpClient.GETResponse("http://hostuje.net/");

            string script_link = Tools.FindBetween(strPage, "var path_to_link_script", "\"", "\"");
            
            // Random.Next(100, 200) yields 100 to 199, so draws of 142 and 187 give the rnd_id
            // "1421400411187".
            script_link = script_link + "?rnd_id=" + RandomSource.rand.Next(100, 200)
                          + "1400411" + RandomSource.rand.Next(100, 200);

            string upload = Tools.FindBetween(strPage, "var path_to_upload_script", "\"", "\"") + "?upload_id=";

            strPage = httpClient.GETResponse(script_link);

            // The link script's reply supplies the upload id, so this GET must come before the
            // file is sent.
            upload = upload + Tools.FindBetween(strPage, "startUpload(\"", "\"");

            strPage = httpClient.SendFile2(zadanie, upload, "upfile_1=", "upfile_0",
                "", file, attName);

            // When the reply is a redirect page, the top.location.href target is fetched so that
            // the check below sees the final page.
            if (strPage.Contains(@"hostuje.net/finished_g"))
                strPage = httpClient.GETResponse(Tools.FindBetween(strPage, "top.location.href='", "'"));

            if (!strPage.Contains("Adres do pliku"))
                throw new Exception("Nie wysłano");
            
            // The href after the address label becomes the task's clear hash code.
            zadanie.hc.HashCodeClear = Tools.FindBetween(strPage, "Adres do pliku", "href=\"", "\"");
        }

        public override System.Net.HttpWebResponse GetAttachment(MailHeader mh, int start)
        {
            strPage = httpClient.GETResponse(mh.strLink);

            // The code image is shown through EnterToken, and the first value it returns is sent
            // as the code.
            EnterToken et = new EnterToken(httpClient.ImageResponse("http://hostuje.net/obraz.php"), "", "");
            string strToken = et.Ret()[0];

            string data = "kod=" + strToken;

            data = data + "&REG=1&OK=1&hasz=" + Tools.GetValueAfter(strPage, "hasz");
            data = data + "&id=" + Tools.GetValueAfter(strPage, "id");
            data = data + "&name=" + Tools.GetValueAfter(strPage, "name");
            data = data + "&mime=" + Tools.GetValueAfter(strPage, "mime");
            data = data + "&k=" + Tools.GetValueAfter(strPage, "k");

            // The form content type stays set on the shared client for any later requests.
            httpClient.contentType = "application/x-www-form-urlencoded";

            var hwr = httpClient.StreamResponse2("http://hostuje.net/file.php", start, data);

            // An HTML reply instead of file data means the post was refused; the page text decides
            // between a token error and an unknown error.
            if (hwr.ContentType.Contains("text/html"))
            {
                strPage = httpClient.GetStringFromResponse();

                if (strPage.Contains("Błędny kod z obrazka"))
                    throw new Exception(ExceptionClass.strTokenError);
                throw new Exception(ExceptionClass.strUnknownError);
            }
            return hwr;
        }
    }
}
