/*
 * Scrapes a file-hosting site's pages so that one of its files can be listed and downloaded
 * through the shared mail-client interface. Login only stores the account, whose info field holds
 * the file page URL. GetMails reads the page title and shown size into a header. GetAttachment
 * walks the page's AJAX steps to a server id and link, then returns the streaming response. The
 * methods share one HttpClient (cookies, referer, current request and response) and the strPage
 * field, so one instance should serve one call at a time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using ralrovan;
using System.Net;

namespace Hosting.MailClients
{
    class WrzucClient : HttpLinks
    {
        /// <summary>
        /// Shared HTTP session whose cookies, referer and myRequest/myResponse are read and
        /// overwritten by the request helpers below.
        /// </summary>
        HttpClient httpClient = new HttpClient();
        /// <summary>
        /// Replaced by Login, and GetMails reads its info field as the page URL. The empty Account
        /// made in the constructor means konto is not null before Login.
        /// </summary>
        Account konto;

        public WrzucClient()
        {
            Name = "Wrzuc.to";
            Host = "www.wrzuc.to";
            CanDownload = true;
            CanUploadHTTP = false;
            CanUploadSMTP = false;
            CanRegister = false;
            CanForward = false;
            SMTPServer = "";
            SMTPSSL = false;
            SMTPPort = 0;
            IsHTTP = true;
            ResumeSupported = false;
            // 800 * 1024 = 819200.
            Attachment = 800 * 1024;
            konto = new Account(); httpClient = new HttpClient();
        }

        /// <summary>
        /// Holds the last fetched page and is overwritten by each request step.
        /// </summary>
        string strPage;

        /// <summary>
        /// The page title becomes strSubject, and the size shown in MiB is turned into a byte count
        /// stored as text in strLink.
        /// </summary>
        public override MailHeader[] GetMails(byte[] crc32, int segments)
        {
            List<MailHeader> headerList = new List<MailHeader>();
            MailHeader myMH = new MailHeader { strLink = konto.info, byCRC32Segment = new byte[4] };
            headerList.Add(myMH);

            // Fetches using the account URL still held in strLink, before the size below replaces
            // it.
            strPage = httpClient.GETResponse(myMH.strLink);

            string fn = Tools.FindBetween(strPage, "<title>", "</title>");
            // Takes the text after the info marker's "td>" up to the next "</", then strips spaces
            // and the MiB unit so only the number is left.
            string fs = Tools.FindBetween(strPage, "class=\"info\"", "td>", "</").Replace(" ", "").Replace("MiB", "");
            Logger.Add(fn); Logger.Add(fs);
            // A dot becomes a comma for Polish number parsing. For example "1.5 MiB" gives "1.5",
            // then "1,5", then 1.5, and 1.5 * 1048576 = 1572864, stored as "1572864".
            myMH.strLink = ((int)(float.Parse(fs.Replace(".", ","), new CultureInfo("pl-PL")) * 1048576)).ToString();
            myMH.strSubject = fn;
            headerList.Add(myMH);


            return headerList.ToArray();
        }

        /// <summary>
        /// Expects mh.strLink to be the file page URL. It fetches the page, POSTs the scraped key
        /// and value to the prepare URL, then POSTs the file id to download_link. The server_id and
        /// download_link from the JSON reply build the final URL, which is streamed from offset
        /// start.
        /// </summary>
        public override HttpWebResponse GetAttachment(MailHeader mh, int start)
        {
            Logger.Add(mh.strLink);
            strPage = httpClient.GETResponse(mh.strLink);

            // The form field name sits between "{ " and ":" after the prepair path, and its value
            // is the first quoted string after the path.
            string inputName = Tools.FindBetween(strPage, "ajax/server/prepair", "{ ", ":");
            string inputValue = Tools.FindBetween(strPage, "ajax/server/prepair\"", "\"", "\"");
            // The file id is the part of the canonical URL after the host, up to the first dot.
            string filename = Tools.FindBetween(strPage, "canonical", "wrzuc.to/", ".");
            string url1 = Tools.FindBetween(strPage, "$.post(\"", "\"");
            // The next request overwrites this reply without reading it. The step only has to
            // happen before download_link is requested.
            strPage = myPOSTResponse("http://www.wrzuc.to" + url1,inputName + "=" + inputValue);

            strPage = myPOSTResponse("http://www.wrzuc.to/ajax/server/download_link", "file=" + filename);
            string serverid = Tools.FindBetween(strPage, "server_id\":\"", "\"");
            string downloadlink = Tools.FindBetween(strPage, "download_link\":\"", "\"");

            // For example, server_id "s3" and link "abc" give a URL on subdomain s3 with the path
            // /pobierz/abc.
            return httpClient.StreamResponse2("http://" + serverid + ".wrzuc.to/pobierz/" + downloadlink, start);
        }

        /// <summary>
        /// This site gives no quota information.
        /// </summary>
        public override string GetQuota()
        {
            return "";
        }

        public override MailClient NewInstance()
        {
            return new WrzucClient();
        }

        /// <summary>
        /// Only stores the account and sends no request, so a bad URL first shows up in GetMails.
        /// </summary>
        public override void Login(Account acc)
        {
            konto = acc;
        }

        /// <summary>
        /// Sends a GET with the shared client's settings and returns the Content-Length header. Any
        /// failure raises the token event with 10 * 1000 and a message, then throws
        /// DisableMirrorException. A missing header counts as a failure, because long.Parse(null)
        /// throws.
        /// </summary>
        private long GetFileSize(string url)
        {
            System.Net.ServicePointManager.Expect100Continue = httpClient.expect100;

            try
            {
                httpClient.myRequest = (HttpWebRequest)WebRequest.Create(url);
                httpClient.myRequest.Method = "GET";
                httpClient.myRequest.UserAgent = httpClient.userAgent;
                httpClient.myRequest.ProtocolVersion = httpClient.protocolVersion;
                httpClient.myRequest.CookieContainer = httpClient.cookies;
                httpClient.myRequest.KeepAlive = httpClient.keepAlive;
                httpClient.myRequest.Referer = httpClient.referer;
                if (httpClient.timeout > 0)
                    httpClient.myRequest.Timeout = httpClient.timeout;

                httpClient.myRequest.AllowAutoRedirect = httpClient.AllowRedir;
                httpClient.myRequest.AllowWriteStreamBuffering = true;

                httpClient.myRequest.Accept = "application/x-shockwave-flash,text/xml,application/xml,application/xhtml+xml,text/html;q=0.9,text/plain;q=0.8,image/png,*/*;q=0.5";
                httpClient.myRequest.Headers.Add("Accept-Language", "pl,en-us;q=0.7,en;q=0.3");
                httpClient.myRequest.Headers.Add("Accept-Charset", "ISO-8859-2,utf-8;q=0.7,*;q=0.7");
                httpClient.myRequest.Headers.Add("Accept-Encoding", "gzip,deflate");

                httpClient.myRequest.Credentials = httpClient.credentials;
                httpClient.myRequest.MaximumResponseHeadersLength = 10240;
                // A new GUID group name puts the request in its own connection group, so it does
                // not reuse a pooled connection.
                httpClient.myRequest.ConnectionGroupName = Guid.NewGuid().ToString();
                httpClient.myRequest.MaximumAutomaticRedirections = 50;

                httpClient.myResponse = (HttpWebResponse)httpClient.myRequest.GetResponse();

                return long.Parse(httpClient.myResponse.Headers["Content-Length"]);
            }
            catch (Exception)
            {
                TokenText = "Nieznany rozmiar pliku!";
                this.EnterToken(new TokenEventArgs(null, 10 * 1000, Parent));
                throw new DisableMirrorException(TokenText);
            }
        }

        /// <summary>
        /// Reads hidden form values from the upload site's front page, sends the file with them,
        /// then requests the handleupload link found in the reply. Success is judged only by the
        /// confirmation text in that last page.
        /// </summary>
        public override void UploadHTTP(Task zadanie, string[] to, string subject, string text, string file, string attName)
        {

            strPage = httpClient.GETResponse("http://www.myupload.dk/");

            string upload = "UPLOAD_IDENTIFIER=" + Tools.GetValueAfter(strPage, "UPLOAD_IDENTIFIER") + "&total_uploads=" +
                            Tools.GetValueAfter(strPage, "total_uploads") + "&thumbs=yes&arules=yes&submit=" +
                            Tools.GetValueAfter(strPage, "submit");
            strPage = httpClient.SendFile2(zadanie, "http://www.myupload.dk/", upload, "1", "", file, attName);
            string lastPiece = Tools.FindBetween(strPage, "handleupload/", "'");

            strPage = httpClient.GETResponse("http://www.myupload.dk/handleupload/" + lastPiece);

            if (!strPage.Contains("The following files were uploaded"))
                throw new Exception("Upload nieudany");

        }
        private string fixGet(string adres)
        {
            return fixGet(adres, "");
        }
        /// <summary>
        /// An empty post means GET. Automatic redirects are off, so up to 20 302 responses are
        /// followed by hand. Each response's cookies are copied into the container under the site
        /// URI so that later hops send them.
        /// </summary>
        private string fixGet(string adres, string post)
        {

            string wynik = "";
            httpClient.AllowRedir = false;
            if (post == "")
                wynik = httpClient.GETResponse(adres);
            else
                wynik = httpClient.POSTResponse(adres, post);

            //parsowanie kolejnych respond
            foreach (Cookie c in httpClient.myResponse.Cookies)
                httpClient.cookies.Add(new Uri("http://www.wrzuc.to"), new Cookie(c.Name, c.Value));
            for (int i = 0; httpClient.myResponse.StatusCode == HttpStatusCode.Found && i < 20; i++)
            {

                string newAdres = httpClient.myResponse.GetResponseHeader("Location");

                wynik = httpClient.GETResponse(newAdres);

                foreach (Cookie c in httpClient.myResponse.Cookies)
                    httpClient.cookies.Add(new Uri("http://www.wrzuc.to"), new Cookie(c.Name, c.Value));
            }
            // Turns automatic redirects back on for the requests that follow.
            httpClient.AllowRedir = true;
            return wynik;
        }
        /// <summary>
        /// POSTs form data with the shared client's settings plus an X-Requested-With header. If
        /// reading the response fails three times, it returns the last exception message instead of
        /// page text.
        /// </summary>
        private string myPOSTResponse(string url, string postData)
        {
            string strResponse = string.Empty;
            string strError = "";

            ServicePointManager.Expect100Continue = httpClient.expect100;

            httpClient.myRequest = (HttpWebRequest)WebRequest.Create(url);
            httpClient.myRequest.Method = "POST";
            httpClient.myRequest.UserAgent = httpClient.userAgent;
            httpClient.myRequest.ProtocolVersion = httpClient.protocolVersion;
            if (httpClient.AddRequest != null)
                foreach (string s in httpClient.AddRequest)
                    httpClient.myRequest.Headers.Add(s);
            httpClient.myRequest.CookieContainer = httpClient.cookies;
            httpClient.myRequest.KeepAlive = httpClient.keepAlive;
            httpClient.myRequest.ContentType = httpClient.contentType;

            httpClient.myRequest.Referer = httpClient.referer;

            httpClient.myRequest.AllowAutoRedirect = httpClient.AllowRedir;
            httpClient.myRequest.AllowWriteStreamBuffering = true;

            httpClient.myRequest.Accept = httpClient.Accept;
            httpClient.myRequest.Headers.Add("Accept-Language", "pl,en-us;q=0.7,en;q=0.3");
            httpClient.myRequest.Headers.Add("Accept-Charset", "ISO-8859-2,utf-8;q=0.7,*;q=0.7");
            httpClient.myRequest.Headers.Add("Accept-Encoding", "gzip,deflate");
            httpClient.myRequest.Headers.Add("Keep-Alive", "300");
            httpClient.myRequest.Headers.Add("X-Requested-With", "XMLHttpRequest");

            httpClient.myRequest.ConnectionGroupName = Guid.NewGuid().ToString();
            httpClient.myRequest.MaximumAutomaticRedirections = 50;
            httpClient.myRequest.Credentials = httpClient.credentials;
            httpClient.myRequest.MaximumResponseHeadersLength = 10240;

            // The body is ASCII-encoded and written once, before the retry loop.
            byte[] data = Encoding.ASCII.GetBytes(postData);
            httpClient.myRequest.ContentLength = data.Length;
            Stream requestStream = httpClient.myRequest.GetRequestStream();
            requestStream.Write(data, 0, data.Length);
            requestStream.Close();
            // tryCount goes back to 0 on success, which ends the loop, and each failure adds one.
            // Attempts run at 0, 1 and 2 earlier failures, and after the third failure tryCount is
            // 3 and the loop stops.
            int tryCount = 0;
            do
            {
                try
                {
                    httpClient.myResponse = (HttpWebResponse)httpClient.myRequest.GetResponse();

                    strResponse = httpClient.GetStringFromResponse();
                    tryCount = 0;
                }
                catch (Exception ex)
                {
                    strError = ex.Message;
                    tryCount++;
                }
            }
            while (tryCount != 0 && tryCount <= 2);
            try
            {
                // Copies the response's cookies into the client's cookieList, and any error here
                // is ignored.
                foreach (Cookie st in httpClient.myResponse.Cookies) httpClient.cookieList.Add(st);
            }
            catch { }
            // The next request sends this response's URI as its referer.
            httpClient.referer = httpClient.myResponse.ResponseUri.OriginalString;
            if (httpClient.myResponse != null)
                httpClient.myResponse.Close();

            if (tryCount >= 3)
                return strError;

            return strResponse;
        }
    }
}
