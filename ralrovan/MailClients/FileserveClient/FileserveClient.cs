using System;
using System.Collections.Generic;
using System.Globalization;
using FileserveClient.Properties;

namespace ralrovan.MailClients
{
    class FileserveClient : HttpLinks
    {
        private HttpClient httpClient;
        private Account konto;

        public FileserveClient()
        {
            Name = "Fileserve";
            Attachment = 1048576;
            Host = "www.fileserve.com";
            Icon = Resources.favicon.ToBitmap();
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
            httpClient = new HttpClient();
        }

        public override MailClient NewInstance()
        {
            return new FileserveClient();
        }

        public void InternalLogin()
        {
            string dataToPost = "loginUserName=" + Uri.EscapeDataString(konto.login ?? "");
            dataToPost += "&loginUserPassword=" + Uri.EscapeDataString(konto.haslo ?? "");
            dataToPost += "&autoLogin=on&loginFormSubmit=Login";

            String LoginResponse = httpClient.POSTResponse("https://www.fileserve.com/login.php", dataToPost);

            if (!LoginResponse.Contains("dashboard.php"))
                throw new Exception(ExceptionClass.strBadUserNameOrPassword);
        }

        public override void Login(Account acc)
        {
            konto = acc;
        }

        public override System.Net.HttpWebResponse GetAttachment(MailHeader mh, int start)
        {
            if (konto.login != "")
            {
                InternalLogin();
            }
            String web = httpClient.GETResponse(mh.strLink);
            httpClient.POSTResponse(mh.strLink, "checkDownload=check");
            string RecaptchaKey = Tools.FindBetween(web, "reCAPTCHA_publickey='", "';");
            string url = "http://www.google.com/recaptcha/api/challenge?k=" + RecaptchaKey + "&ajax=1&cachestop=0." + RandomSource.rand.Next(100000, 999999) + "1317723142";
            string challengePage = httpClient.GETResponse(url);
            string RecaptchaChallenge = Tools.FindBetween(challengePage, "challenge : '", "',");
            string RecaptchaToken = new EnterToken(httpClient.ImageResponse("http://www.google.com/recaptcha/api/image?c=" + RecaptchaChallenge), "", "").Ret()[0];
            string DataToRecaptcha = "recaptcha_challenge_field=" + RecaptchaChallenge +
                                        "&recaptcha_response_field=" + RecaptchaToken.Replace(" ", "+") +
                                        "&recaptcha_shortencode_field=" +
                                        Tools.GetValueAfter(web, "recaptcha_shortencode_field");

            httpClient.POSTResponse(mh.strLink, "checkDownload=check");

            web = httpClient.POSTResponse("http://www.fileserve.com/checkReCaptcha.php", DataToRecaptcha);

            if (!web.Contains("success"))
                throw new Exception(ExceptionClass.strTokenError);

            web = httpClient.POSTResponse(mh.strLink, "downloadLink=wait");

            if (!web.Contains("fail"))
                EnterToken(new TokenEventArgs(null, int.Parse(web.Replace("ï»¿", "")) * 1000, Parent));
            else
                throw new Exception(ExceptionClass.strUnknownError);

            web = httpClient.POSTResponse(mh.strLink, "downloadLink=show");
            httpClient.AllowRedir = false;
            web = httpClient.POSTResponse(mh.strLink, "download=normal");
            if (web.Contains("You need to wait"))
            {
                EnterToken(new TokenEventArgs(null, int.Parse(Tools.FindBetween(web, "You need to wait", "seconds").Replace(" ", "")) * 1000, Parent));
                web = httpClient.POSTResponse(mh.strLink, "download=normal");
            }

            web = "http" + Tools.FindBetween(httpClient.myResponse.Headers.ToString(), "Location", "http", "\r\n");
            return httpClient.StreamResponse2(web, 0);
        }

        public override MailHeader[] GetMails(byte[] crc32, int segments)
        {
            List<MailHeader> ml = new List<MailHeader>();

            MailHeader mh = new MailHeader();
            mh.strLink = konto.info;
            mh.byCRC32Segment = new byte[4];

            ml.Add(mh);

            String web = httpClient.GETResponse(mh.strLink);
            string sFileName = Tools.FindBetween(web, "File name:", "File size:").Replace(" ", "");
            string sFileSize = Tools.FindBetween(web, "File size:", "[").Replace(" ", "");
            int size = 0;
            int wspol = 1048576;
            if (sFileSize.ToLower().Contains("mb"))
            {
                size = (int)(float.Parse(sFileSize.ToLower().Replace("mb", "").Replace(".", ","), new CultureInfo("pl-PL")) * wspol);
            }
            else if (sFileSize.ToLower().Contains("kb"))
            {
                size = (int)(float.Parse(sFileSize.ToLower().Replace("kb", "").Replace(".", ","), new CultureInfo("pl-PL")) * 1024);
            }
            if (size == 0)
                throw new Exception("File has not existe");

            mh.strLink = size.ToString();
            mh.strSubject = sFileName;
            ml.Add(mh);

            return ml.ToArray();
        }

        public override void UploadHTTP(Task zadanie, string[] to, string subject, string text, string file, string attName)
        {
            bool IsPremium = false;

            if (konto.login != "")
            {
                InternalLogin();
                IsPremium = true;
            }

            String web = httpClient.GETResponse("http://www.fileserve.com/");
            String web2 = httpClient.GETResponse("http://www.fileserve.com/upload-track.php");

            web2 = Tools.FindBetween(web2, "sessionId\":\"", "\"");
            String url = "Http://" + Tools.GetValueAfter(web, "uploadHostURL") + "/upload/upload.php?X-Progress-ID=" + web2;
            String param = "affiliateId=&subAffiliateId=&landingId=&";

            if (IsPremium)
            {
                param += "serverId=" + Tools.GetValueAfter(web, "serverId");
                param += "&userId=" + Tools.GetValueAfter(web, "userId");
                param += "&uploadSessionId=" + web2;
                param += "&uploadHostURL=" + Tools.GetValueAfter(web, "uploadHostURL");
            }
            else
            {
                param += "serverId=" + Tools.GetValueAfter(web, "serverId");
                param += "&userId=" + Tools.GetValueAfter(web, "userId");
                param += "&uploadSessionId=" + web2;
                param += "&uploadHostURL=" + Tools.GetValueAfter(web, "uploadHostURL");
            }

            web = httpClient.SendFile2(zadanie, url, param, "file", "", file, attName);
            web = httpClient.POSTResponse("http://www.fileserve.com/upload-result.php", "uploadSessionId%5B%5D=" + web2);

            zadanie.hc.HashCodeClear = Tools.FindBetween(web, "id=\"textarea1", ">", "<");
            zadanie.hc.EditPassword = Tools.FindBetween(web.Substring(web.IndexOf(">Delete Link:")), "id=\"textarea", ">", "<");
        }

        public override void Logout()
        {
            httpClient.Clean();
        }

        public override string GetQuota()
        {
            return "";
        }
    }
}
