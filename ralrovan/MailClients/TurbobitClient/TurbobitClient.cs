/*
 * Downloads, inspects and uploads files on a file-hosting site by reading its HTML with
 * Tools.FindBetween and sending the same form posts its pages use, all through one HttpClient.
 * Login only stores the account. The sign-in POST in InternalLogin is sent at the start of
 * GetAttachment and UploadHTTP, and only when the login is non-empty. GetMails replaces the cookie
 * container and sets the response encoding. Later requests, including the steps of a download,
 * depend on the cookies that build up in that shared client.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Text;

namespace ralrovan.MailClients
{
    /// <summary>
    /// Klient obsługujący usługę TurboBit (http://turbobit.net).
    /// </summary>
    class TurbobitClient : HttpLinks
    {
        /// <summary>
        /// Shared by all requests of this instance, so cookies from login and captcha POSTs reach
        /// the later GETs.
        /// </summary>
        HttpClient httpClient;
        Account konto;

        /// <summary>
        /// Konstruktor komunikacji z Turbobit.net.
        /// </summary>
        public TurbobitClient()
        {
            Name = "Turbobit";
            Host = "turbobit.net";
            Icon = global::TurbobitClient.Properties.Resources.favicon.ToBitmap();

            CanDownload = true;
            // 200 * 1024 = 204800.
            Attachment = 200 * 1024;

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

        /// <summary>
        /// Pobiera plik z Turbobit.net.
        /// </summary>
        /// <param name="mh">Nagłówek pliku do pobrania.</param>
        /// <param name="start">Pozycja w pliku, od której ma zacząć pobierać.</param>
        /// <returns></returns>
        public override HttpWebResponse GetAttachment(MailHeader mh, int start)
        {
            // An empty login means an anonymous download; otherwise the session cookies are set
            // before the page requests below.
            if (konto.login != "") InternalLogin();

            string strHtmlDownload = httpClient.GETResponse(mh.strLink);
            // The link after the "free wide" marker is relative, so the host is prefixed. The page
            // it returns decides which of the wait and captcha branches below run.
            string strLinkDownload = httpClient.GETResponse("http://turbobit.net" + Tools.FindBetween(strHtmlDownload, "free wide", "href=\"", "\""));
            int sekundy;

            if (strLinkDownload.Contains("'timeout'"))
            {
                // The timeout text is taken as seconds and turned into milliseconds, so 45 gives
                // 45000. int.Parse throws if the text between > and < is not a plain integer.
                sekundy = int.Parse(Tools.FindBetween(strLinkDownload, "'timeout'", ">", "<"));
                EnterToken(new TokenEventArgs(null, sekundy * 1000, Parent));
            }

            // The three marker checks are independent, so a page holding several markers runs each
            // matching branch in order.
            if (strLinkDownload.Contains("'recaptcha'"))
            {
                string adresCaptcha = Tools.FindBetween(strLinkDownload, "'recaptcha'", "src=\"", "\"");
                string html = httpClient.GETResponse(adresCaptcha);
                // The same challenge token is used to fetch the image and in the POST body.
                string challenge = Tools.FindBetween(html, "challenge : '", "'");

                // The captcha answer is the first element returned by Ret().
                string kod = new EnterToken(httpClient.ImageResponse("http://www.google.com/recaptcha/api/image?c=" + challenge), "", "").Ret()[0];

                string opcje = "recaptcha_challenge_field=" + challenge;
                opcje += "&recaptcha_response_field=" + kod;
                opcje += "&captcha_type=recaptcha&captcha_subtype=";

                // Both captcha branches post to /download/free/ followed by the value after
                // "fileId" on the page.
                adresCaptcha = "http://turbobit.net/download/free/" + Tools.GetValueAfter(strLinkDownload, "fileId");
                httpClient.POSTResponse(adresCaptcha, opcje);
            }

            if (strLinkDownload.Contains("'captcha'"))
            {
                string adresCaptcha = Tools.FindBetween(strLinkDownload, "'captcha'", "src=\"", "\"");
                Bitmap bm = httpClient.ImageResponse(adresCaptcha);

                string kod = new EnterToken(bm, "", "").Ret()[0];

                string opcje = "captcha_response=" + kod + "&captcha_type=securimg&captcha_subtype=10";
                adresCaptcha = "http://turbobit.net/download/free/" + Tools.GetValueAfter(strLinkDownload, "fileId");
                httpClient.POSTResponse(adresCaptcha, opcje);
            }

            // A fixed wait of 1 * 60 * 1000 = 60000 ms always runs here, whether or not a timeout
            // was found above.
            EnterToken(new TokenEventArgs(null, 1 * 60 * 1000, Parent));

            string tw = "http://turbobit.net/download/timeout/" + Tools.GetValueAfter(strLinkDownload, "fileId");
            tw = httpClient.GETResponse(tw);

            // If no link is present, the download ends with the generic unknown-error message.
            if (tw.Contains("href='"))
                tw = "http://turbobit.net" + Tools.FindBetween(tw, "href='", "'");
            else
                throw new Exception(ExceptionClass.strUnknownError);

            return httpClient.StreamResponse2(tw, 0);
        }

        /// <summary>
        /// Tworzy nową instancję Turbobit klienta na potrzeby wielowątkowości.
        /// </summary>
        /// <returns></returns>
        public override MailClient NewInstance()
        {
            return new TurbobitClient();
        }

        /// <summary>
        /// Pobiera nagłówki pliku z turbobit.net
        /// </summary>
        /// <param name="crc32"></param>
        /// <param name="segments"></param>
        /// <returns>Tablicę nagłówków z nazwą i rozmiarem pliku.</returns>
        public override MailHeader[] GetMails(byte[] crc32, int segments)
        {
            List<MailHeader> headers = new List<MailHeader>();

            // This single object is added to the list twice, here and later. Its strLink starts as
            // the page link and is overwritten with the size in bytes.
            MailHeader mh = new MailHeader { strLink = konto.info, byCRC32Segment = new byte[4] };
            headers.Add(mh);

            // A fresh container drops any earlier session cookies before the language cookie is
            // set.
            httpClient.cookies = new CookieContainer();
            httpClient.cookies.Add(new Cookie("lang", "pl", "/", "turbobit.net"));

            httpClient.GETResponse("http://turbobit.net/pl");
            // The encoding is set after the first GET, so it applies only to responses read from
            // here on.
            httpClient.responseEncoding = Encoding.GetEncoding("ISO-8859-1");

            string html = httpClient.GETResponse(mh.strLink);

            // The name is the meta keywords text up to the first comma, with spaces removed.
            string nazwaPliku = Tools.FindBetween(html, "keywords\" content=\"", ",");
            nazwaPliku = nazwaPliku.Replace(" ", "");

            string rozmiarPliku = Tools.FindBetween(html, "download-file download-file-free", "/b>", "</");
            rozmiarPliku = rozmiarPliku.Replace(" ", "");
            // For example, "12.5 Mb" becomes "12.5Mb", the multiplier is 1048576, and the unit
            // removals below leave "12.5". Any unit other than Mb or Мб uses 1024.
            int multiplier = rozmiarPliku.Contains("Mb") || rozmiarPliku.Contains("Мб") ? 1024 * 1024 : 1024;
            rozmiarPliku = rozmiarPliku.Replace("Mb", "");
            rozmiarPliku = rozmiarPliku.Replace("Kb", "");
            rozmiarPliku = rozmiarPliku.Replace("Мб", "");
            rozmiarPliku = rozmiarPliku.Replace("Кб", "");

            if (nazwaPliku == "" || rozmiarPliku == "")
                throw new Exception("This file has been removed");

            // "12.5" becomes "12,5", which pl-PL parses as 12.5. Then 12.5 * 1048576 = 13107200,
            // and the int cast drops any fraction.
            mh.strLink = ((int)(float.Parse(rozmiarPliku.Replace(".", ","), new CultureInfo("pl-PL")) * multiplier)).ToString();

            mh.strSubject = nazwaPliku;
            headers.Add(mh);

            return headers.ToArray();
        }

        /// <summary>
        /// Czyści plik cookies i stronę.
        /// </summary>
        public override void Logout()
        {
            httpClient.Clean();
        }

        /// <summary>
        /// Zapamiętuje konto używane przy logowaniu.
        /// </summary>
        /// <param name="acc">Obiekt konta.</param>
        public override void Login(Account acc)
        {
            // No request is sent here; InternalLogin uses these fields later.
            konto = acc;
        }

        public void InternalLogin()
        {
            string opcje = "user[login]=" + konto.login;
            opcje += "&user[pass]=" + konto.haslo;
            opcje += "&user[memory]=on";
            opcje += "&user[submit]=Zaloguj się";

            // The response is ignored. Success shows only in the cookies stored in httpClient.
            httpClient.POSTResponse("https://turbobit.net/user/login", opcje);
        }

        /// <summary>
        /// Uploaduje przez HTTP na turbobit.net nowy plik.
        /// </summary>
        /// <param name="zadanie">Obiekt zadania.</param>
        /// <param name="to">Nieużywane.</param>
        /// <param name="subject">Nieużywane.</param>
        /// <param name="text">Nieużywane.</param>
        /// <param name="file">Ścieżka pliku na dysku.</param>
        /// <param name="attName">Nazwa pliku, która się pojawi w Internecie.</param>
        public override void UploadHTTP(Task zadanie, string[] to, string subject, string text, string file, string attName)
        {
            if (konto.login != "") InternalLogin();

            string html = httpClient.GETResponse("http://turbobit.net");
            // The text between "&urlSite=" and "&" is passed to SendFile2 as its second argument.
            string userID = Tools.FindBetween(html, "&urlSite=", "&");

            // This user agent stays for all later requests of this instance.
            httpClient.userAgent = "Shockwave Flash";

            string data = "Filename=" + attName;
            data += "&id=null&apptype=fd1&stype=null";

            // user_id is added only when the found value is longer than five characters, so an
            // empty match is left out.
            if (Tools.FindBetween(html, "user_id=", "'").Length > 5)
                data += "&user_id=" + Tools.FindBetween(html, "user_id=", "'");

            data += "&Upload=Submit Query";

            html = httpClient.SendFile2(zadanie, userID, data, "Filedata", "", file, attName);

            // Success is detected only by this literal text in the response.
            if (!html.Contains("Everything is ok"))
                throw new Exception(ExceptionClass.strSendingError);

            // The link is the host root plus the id from the response and ".html", so an id of abc
            // gives abc.html.
            zadanie.hc.HashCodeClear = "http://turbobit.net/" + Tools.FindBetween(html, "id\":\"", "\"") + ".html";
        }

        public override String GetQuota()
        {
            // Always returns an empty string.
            return "";
        }
    }
}
