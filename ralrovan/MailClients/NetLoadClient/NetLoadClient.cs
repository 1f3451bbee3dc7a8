 /*
  * Connects the program to the netload.in file host: it turns a share link into file details,
  * downloads the file, and uploads files over HTTP. Every request goes through the one shared
  * HttpClient, so cookies set at login carry into later calls until Logout clears them. When the
  * account has a non-empty login, GetAttachment and UploadHTTP post the site's login form first.
  * Otherwise downloads walk the free pages, ask the user to solve a captcha and wait out the
  * site's countdown. Values are cut out of returned HTML by fixed text markers through
  * Tools.FindBetween.
  */
 using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Net;
using ralrovan;

namespace ralrovan.MailClients {
    class NetLoadClient : HttpLinks
    {
        const String AUTH = "YOUR_API_AUTH_KEY";
        ralrovan.HttpClient httpClient;
        ralrovan.Account konto;

        /// <summary>
        /// Marks this client as able to download and upload over HTTP but not over SMTP. The
        /// attachment limit works out to 1 * 1024 * 400 = 409600. konto stays a default Account
        /// until one of the Login overloads replaces it.
        /// </summary>
        public NetLoadClient()
            : base() {
            Name = "NetLoad";
            Host = "netload.in";
            this.Attachment = 1 * 1024 * 400;
            this.Icon = global::NetLoadClient.Properties.Resources.nl_icon;
            CanDownload = true;
            CanUploadHTTP = true;
            CanUploadSMTP = false;
            CanRegister = false;
            CanForward = false;
            SMTPServer = "";
            SMTPSSL = false;
            SMTPPort = 0;
            IsHTTP = true;
            konto = new Account();
            httpClient = new ralrovan.HttpClient();
        }

        public override MailClient NewInstance()
        {
            return new NetLoadClient();
        }

        public override void Login(string login, String haslo)
        {
            this.konto = new Account(Host, login, haslo);            
        }

        public override void Login(Account acc)
        {
            this.konto = acc;
        }

        /// <summary>
        /// Kept as a field, so GetAttachment and UploadHTTP both overwrite the same last fetched
        /// page.
        /// </summary>
        String strPage = "";
        public override System.Net.HttpWebResponse GetAttachment(MailHeader mh, int start)
        {
            if (konto.login != "")
            {
                httpClient.referer = mh.strLink;
                // The third element returned by GetCookies is used as the cookie header. Its "; "
                // separators are turned into commas because CookieContainer.SetCookies splits
                // cookies on commas.
                String[] cook = httpClient.GetCookies("http://netload.in/index.php", "txtuser=" + konto.login + "&txtpass=" + konto.haslo + "&txtcheck=login&txtlogin=", "", false);

                httpClient.cookies.SetCookies(new Uri("http://netload.in/"), cook[2].Replace("; ", ","));

                // The first response is read as text only to find the continue link. That link is
                // then requested again from the same start offset.
                HttpWebResponse res = httpClient.StreamResponse2(mh.strLink, start);
                String s = httpClient.GetStringFromResponse();
                String link = Tools.FindBetween(s, "<a class=\"whitelink\" href=\"", "\">&raquo; continue with a free download</a></div></div>");
                res = httpClient.StreamResponse2(link, start);

                // Raises a 30000 ms token event and then blocks this thread for the same 30
                // seconds before handing back the stream.
                base.EnterToken(new TokenEventArgs(null, 30000, base.Parent));
                System.Threading.Thread.Sleep(30 * 1000);
                return res;
            }

            strPage = httpClient.GETResponse(mh.strLink);
            // Builds an absolute URL from the Free_dl anchor and unescapes &amp; so the query
            // string arrives intact.
            strPage = "http://netload.in/" + Tools.FindBetween(strPage, "<div class=\"Free_dl\"><a href=\"", "\"><img").Replace("&amp;", "&");
            strPage = httpClient.GETResponse(strPage);
            int pause = 30000;
            DateTime now = DateTime.Now;
            String captcha = "http://netload.in/share/includes/captcha.php?"+Tools.FindBetween(strPage, "captcha.php?", "\"");
            if (captcha != "")
            {
                // Shows the captcha image to the user. The first returned value is posted as
                // captcha_check.
                String hash = new EnterToken(httpClient.ImageResponse(captcha), "", "").Ret()[0];

                String file_id = Tools.FindBetween(strPage, "file_id\" type=\"hidden\" value=\"", "\" />");
                DateTime akt = DateTime.Now;
                // Only the rest of the 30 s wait is spent. For example, if solving took 12000 ms,
                // 18000 ms remain, and 100 ms of margin is added.
                int akt_pause = (int)(pause - akt.Subtract(now).TotalMilliseconds);
                if (akt_pause > 0)
                    base.EnterToken(new TokenEventArgs(null, akt_pause + 100, base.Parent));
                strPage = httpClient.POSTResponse("http://www.netload.in/index.php?id=10", "file_id=" + file_id + "&captcha_check=" + hash + "&start=");

                if (strPage.Contains("security code or it might be wrong") == true)
                {
                    throw new Exception("Niepoprawny kod");
                }

                // The countdown argument is scaled by 10, so countdown(3000, ...) gives a 30000 ms
                // wait. int.Parse throws if the marker is not found.
                pause = int.Parse(Tools.FindBetween(strPage, "javascript\">countdown(", ","))*10;
                base.EnterToken(new TokenEventArgs(null, pause, base.Parent));
            }
            String url = Tools.FindBetween(strPage, "<b><a class=\"Orange_Link\" href=\"", "\" >Click here for the download");

            // The final link is streamed from offset 0, whatever start was passed in.
            return httpClient.StreamResponse2(url, 0);
        }

        /// <summary>
        /// The first header returned carries the account's info link and a 4-byte CRC segment. The
        /// regex takes the text between "/datei" and the next slash or dot, so ".../dateiABC/x.zip"
        /// gives "ABC". The API reply is split on ';': field 3 is checked for offline, field 2
        /// becomes the link and field 1 the subject.
        /// </summary>
        public override MailHeader[] GetMails(byte[] crc32, int segments)
        {
            List<MailHeader> lista = new List<MailHeader>();
            MailHeader mh = default(MailHeader);
            mh.strLink = konto.info;
            mh.byCRC32Segment = new byte[4];
            lista.Add(mh);

            String dat = Regex.Match(mh.strLink, "/datei(.*?)[/\\.]").Groups[1].Value;
            String page = httpClient.GETResponse("http://api.netload.in/info.php?auth=" + AUTH + "&file_id=" + dat + "&bz=1");
            String[] strs = page.Split(';');
            if (strs.Length > 1)
            {
                if (strs[3].Contains("offline"))
                    throw new Exception("This file has been removed");

                mh.strLink = strs[2];
                mh.strSubject = strs[1];
                lista.Add(mh);
            }

            return lista.ToArray();
        }

        public override void Logout()
        {
            // Ends the session on the site and then clears the client's local state.
            httpClient.GETResponse("http://netload.in/index.php?logout=1");
            httpClient.Clean();
        }

        public override void UploadHTTP(ralrovan.Task zadanie, String[] to, String subject, String text, String file, String attName)
        {
            #region web

            if (konto.login != "")
            {
                httpClient.GETResponse("http://netload.in/index.php?id=1");
                this.strPage = httpClient.POSTResponse("http://netload.in/index.php", "txtuser=" + konto.login + "&txtpass=" + konto.haslo + "&txtcheck=login&txtlogin=");
                // If the reply still shows the password-reminder block, the login is taken as
                // rejected.
                if (strPage.Contains("<h3>forgot the password?</h3>"))
                {
                    throw new Exception("Niepoprawny login lub hasło");
                }
            }

            // The upload page supplies both the form's target URL and the upload_hash that must be
            // posted with the file.
            String txt = httpClient.GETResponse("http://netload.in/index.php?id=1");
            String action = Tools.FindBetween(txt, "<form method=\"post\" action=\"", "\" name=\"simple_upload\" enctype=\"multipart/form-data\">");
            String hash = "upload_hash=" + Tools.GetValueAfter(txt, "upload_hash");

            // Sends the file as form field "file". The reply is checked first for failure markers,
            // then for the success text.
            txt = httpClient.SendFile2(zadanie, action, hash, "file", "", file, attName);            
            if (txt.Contains("upload_failed") || txt.Contains("prepare_failed"))
            {
               throw new Exception("Upload Failed - " + txt);
            }
            if (txt.Contains("was successfully uploaded"))
            {
                // Saves the download link and the &amp;-unescaped delete link on the task's hc
                // object.
                zadanie.hc.HashCodeClear = Tools.FindBetween(txt, "download-link is: <br/>\n<a class=\"Upload_Options_Link\" href=\"", "\" target");
                zadanie.hc.EditPassword = Tools.FindBetween(txt, "delete-link is: <br/>\n<a class=\"Upload_Options_Link\" href=\"", "\" target").Replace("&amp;","&");
                return;
            }
            throw new Exception("Nie wysłano pliku.");
            #endregion
        }

        /// <summary>
        /// Quota is not read from the site; an empty string is returned.
        /// </summary>
        public override string GetQuota() { return ""; }
    }
}
