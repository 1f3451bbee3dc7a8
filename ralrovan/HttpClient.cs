using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;

namespace ralrovan
{
    /// <summary>
    /// Zapytania HTTP z zachowaniem ciasteczek między wywołaniami (przez domyślne proxy).
    /// </summary>
    public class HttpClient
    {
        public HttpWebRequest myRequest;
        public HttpWebResponse myResponse;
        public CookieContainer cookies = new CookieContainer();
        public CookieCollection cookieList = new CookieCollection();
        public string userAgent = "Mozilla/5.0 (Windows; U; Windows NT 6.1; pl; rv:1.9.2) Gecko/20100101 Firefox/3.6";
        public Version protocolVersion = HttpVersion.Version11;
        public bool keepAlive = true, AllowRedir = true, expect100 = false;
        public string referer = "", Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8", contentType;
        public int timeout = 0;
        public ICredentials credentials;
        public string[] AddRequest;
        public Encoding responseEncoding = Encoding.UTF8;

        HttpWebResponse Request(string url, string method, byte[] data, string type, int start)
        {
            ServicePointManager.Expect100Continue = expect100;

            myRequest = (HttpWebRequest)WebRequest.Create(url);
            myRequest.Method = method;
            myRequest.UserAgent = userAgent;
            myRequest.ProtocolVersion = protocolVersion;
            myRequest.CookieContainer = cookies;
            myRequest.KeepAlive = keepAlive;
            myRequest.Referer = referer;
            if (timeout > 0)
                myRequest.Timeout = timeout;
            myRequest.AllowAutoRedirect = AllowRedir;
            myRequest.Accept = Accept;
            myRequest.Credentials = credentials;
            if (AddRequest != null)
                foreach (string s in AddRequest)
                    myRequest.Headers.Add(s);
            if (start > 0)
                myRequest.AddRange(start);
            if (data != null)
            {
                myRequest.ContentType = type;
                myRequest.ContentLength = data.Length;
                using (Stream s = myRequest.GetRequestStream())
                    s.Write(data, 0, data.Length);
            }
            myResponse = (HttpWebResponse)myRequest.GetResponse();
            cookieList.Add(myResponse.Cookies);
            return myResponse;
        }

        public string GetStringFromResponse()
        {
            using (StreamReader sr = new StreamReader(myResponse.GetResponseStream(), responseEncoding))
                return sr.ReadToEnd();
        }

        public string GETResponse(string url)
        {
            Request(url, "GET", null, null, 0);
            return GetStringFromResponse();
        }

        public string POSTResponse(string url, string postData)
        {
            Request(url, "POST", Encoding.UTF8.GetBytes(postData), contentType ?? "application/x-www-form-urlencoded", 0);
            return GetStringFromResponse();
        }

        /// <summary>
        /// Odpowiedź od bajtu start (GET, a z danymi POST); zostaje w myResponse.
        /// </summary>
        public HttpWebResponse StreamResponse2(string url, int start, string postData = null)
        {
            return Request(url, postData == null ? "GET" : "POST", postData == null ? null : Encoding.UTF8.GetBytes(postData), contentType, start);
        }

        public Bitmap ImageResponse(string url)
        {
            MemoryStream ms = new MemoryStream();
            using (Stream s = Request(url, "GET", null, null, 0).GetResponseStream())
                s.CopyTo(ms);
            return new Bitmap(ms);
        }

        /// <summary>
        /// Wysyła dane (POST, a bez danych GET) i zwraca stronę, adres przekierowania i ciasteczka jako "a=b; c=d".
        /// </summary>
        public string[] GetCookies(string url, string postData, string refererUrl, bool redir)
        {
            bool allow = AllowRedir;
            AllowRedir = redir;
            if (refererUrl != "")
                referer = refererUrl;
            string page = postData == "" ? GETResponse(url) : POSTResponse(url, postData);
            AllowRedir = allow;
            List<string> lista = new List<string>();
            foreach (Cookie c in myResponse.Cookies)
                lista.Add(c.Name + "=" + c.Value);
            return new string[] { page, myResponse.Headers["Location"] ?? "", string.Join("; ", lista.ToArray()) };
        }

        /// <summary>
        /// Wysyła plik formularzem multipart: pola postData "a=b&c=d", plik w polu fileField pod nazwą attName.
        /// </summary>
        public string SendFile2(Task zadanie, string url, string postData, string fileField, string fileType, string file, string attName)
        {
            string granica = "----------" + DateTime.Now.Ticks.ToString("x");
            StringBuilder sb = new StringBuilder();
            foreach (string pole in postData.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] nv = pole.Split(new char[] { '=' }, 2);
                sb.Append("--" + granica + "\r\nContent-Disposition: form-data; name=\"" + nv[0] + "\"\r\n\r\n" + (nv.Length > 1 ? nv[1] : "") + "\r\n");
            }
            sb.Append("--" + granica + "\r\nContent-Disposition: form-data; name=\"" + fileField + "\"; filename=\"" + attName + "\"\r\nContent-Type: "
                + (fileType == "" ? "application/octet-stream" : fileType) + "\r\n\r\n");
            MemoryStream ms = new MemoryStream();
            byte[] b = Encoding.UTF8.GetBytes(sb.ToString());
            ms.Write(b, 0, b.Length);
            b = File.ReadAllBytes(file);
            ms.Write(b, 0, b.Length);
            b = Encoding.UTF8.GetBytes("\r\n--" + granica + "--\r\n");
            ms.Write(b, 0, b.Length);
            Request(url, "POST", ms.ToArray(), "multipart/form-data; boundary=" + granica, 0);
            return GetStringFromResponse();
        }

        public void Clean()
        {
            cookies = new CookieContainer();
            cookieList = new CookieCollection();
            referer = "";
        }
    }
}
