/*
 * Plugs the przeklej.pl file host into the MailClient framework, doing every exchange over HTTP
 * with one shared HttpClient whose cookies carry the session between requests. Login only stores
 * the account, and its info field becomes the page that GetMails scrapes for the download link,
 * file name and size. UploadHTTP optionally logs in, sends the file with a page token, confirms it
 * in a second form post and reads the public link into the task. Failures that make the file
 * unreachable raise a token event and then throw DisableMirrorException.
 */
using System;
using System.Text.RegularExpressions;
using ralrovan;

namespace ralrovan.MailClients
{
	/// <summary>
	/// Przeklej.pl - plugin
	/// </summary>
	class prmPrzeklej : MailClient
	{
		/// <summary>
		/// Shared by every request, so cookies from the login post are still present during the
		/// upload steps.
		/// </summary>
		HttpClient httpClient;
		/// <summary>
		/// Replaced by Login; until then it is a fresh Account.
		/// </summary>
		Account konto;

		/// <summary>
		/// Declares download and HTTP upload only; SMTP, registration and forwarding are off.
		/// </summary>
		public prmPrzeklej()
		{
			Name = "prmPrzeklej";
			Host = "www.przeklej.pl";
			Icon = prmPrzeklejClient.Properties.Resource.favicon;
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

		public override System.Net.HttpWebResponse GetAttachment(MailHeader mh, int start)
		{
			// Waits two seconds before streaming the link from the byte offset start.
			System.Threading.Thread.Sleep(2000);
			return httpClient.StreamResponse2(mh.strLink, start);
		}

		public override MailHeader[] GetMails(Byte[] crc32, int segments)
		{
			System.Collections.Generic.List<MailHeader> lista = new System.Collections.Generic.List<MailHeader>();

			MailHeader mh = new MailHeader();
			mh.strLink = konto.info;
			mh.byCRC32Segment = new byte[4];

			string html = httpClient.GETResponse(mh.strLink);

			// Follows one meta-refresh hop; the captured URL is appended to the host, so it must
			// be a path beginning with a slash.
			Match m = Regex.Match(html, "http-equiv=\"refresh\" content=\"\\d+;url=([^\"]+)\"");
			if (m.Success)
			{
				html = httpClient.GETResponse("http://www.przeklej.pl" + m.Groups[1].Value);
			}
			// The deleted-file marker raises a token event with 10000 before
			// DisableMirrorException.
			if (html.Contains("Plik został usunięty"))
			{
				TokenText = "Plik został usunięty";
				EnterToken(new TokenEventArgs(null, 10000, Parent));
				throw new DisableMirrorException(TokenText);
			}

			string href;
			string fileName;

			// The link and its text, used as the file name, match only when the anchor is directly
			// followed by the closing h1 tag and the size span.
			Match m2 = Regex.Match(html, "<a href=\"([^\"]+)\" title=\"Pobierz plik\">([^<>]+)</a></h1><span class=\"size\"");
			if (m2.Success)
			{
				href = m2.Groups[1].Value;
				fileName = m2.Groups[2].Value;
			}
			else
			{
				throw new Exception("Nie bangla!");
			}

			mh.strLink = "http://www.przeklej.pl" + href;
			lista.Add(mh);

			// segment plikowy
			System.Threading.Thread.Sleep(2000);
			// The link is replaced by the Content-Length as text, fetched after another two-second
			// pause.
			mh.strLink = GetFileSize("http://www.przeklej.pl" + href).ToString();
			mh.strSubject = fileName;
			lista.Add(mh);

			return lista.ToArray();
		}

		public override void UploadHTTP(Task zadanie, string[] to, string subject, string text, string file, string attName)
		{
			// logowanie
			string html = "";
			string post = "";
			string upload_token = "";

			// Logging in is skipped when the login is empty, so the upload runs without an
			// account.
			if (konto.login != "")
			{
				// podane login i pass
				post = "login%5Blogin%5D=" + UrlEncode(konto.login) + "&login%5Bpass%5D=" + UrlEncode(konto.haslo);
				html = httpClient.POSTResponse("http://www.przeklej.pl/loguj", post);
				if (html.Contains("Wystąpiły błędy"))
				{
					throw new Exception(Lang.GetValue("MailClients", "LoggingInError"));
				}
			}

			// uploading
			html = httpClient.GETResponse("http://www.przeklej.pl/simple_upload");
			// The token from the simple_upload page must go with the file post that follows it.
			upload_token = Tools.GetValueAfter(html, "token");
			post = "token=" + upload_token;
			html = httpClient.SendFile2(zadanie, "http://www.przeklej.pl/dodaj_plik_form", post, "plik[plik]", "", file, attName);

			// komunikaty dla usera
			if (!html.Contains("Aby zakończyć proces"))
			{
				// nie bangla
				throw new Exception(Lang.GetValue("MailClients", "SendingError"));
			}

			// Both values from the confirmation page feed the second form; fileids also forms part
			// of a description field's name.
			string filetokens = Tools.GetValueAfter(html, "filetokens");
			string fileids = Regex.Match(html, "<input [^<>]+name=\"file\\[fileids\\]\"[^<>]+value=\"([^\"]+)\"[^<>]+>").Groups[1].Value;

			// part II
			post = "filetokens=" + UrlEncode(filetokens) + "&file%5Bfileids%5D=" + UrlEncode(fileids) + "&file%5Bdescription_" + UrlEncode(fileids) + "%5D=&privacy-status=1&file%5Bhaslo_pliki%5D=&email=0&file%5Bemail%5D=&directory-val=0&file%5Bfoldername%5D=&file%5Bdescription%5D=&file%5Bhaslo%5D=";
			// Finishes the upload with privacy-status=1 and empty description, password and email
			// fields.
			html = httpClient.POSTResponse("http://www.przeklej.pl/dodaj_pliki", post);

			// nie bandura
			Match m2 = Regex.Match(html, "<meta http-equiv=\"refresh\" content=\"\\d+;url=/([^\"]+)\"/>");
			// The refresh URL is captured without its leading slash, so one is added back below.
			if (!m2.Success)
			{
				throw new Exception(Lang.GetValue("MailClients", "SendingError"));
			}

			// udana ekstrakcja linka
			html = httpClient.GETResponse("http://www.przeklej.pl/" + m2.Groups[1].Value);

			// The public link is the value of the page's readonly input; the edit password is left
			// empty.
			zadanie.hc.HashCodeClear = Regex.Match(html, "<input [^<>]+value=\"([^\"]+)\"[^<>]+ readonly=\"readonly\"\\s*/?>").Groups[1].Value;
			zadanie.hc.EditPassword = "";
		}

		public override void Login(Account acc)
		{
			// No request is made here; the credentials are used only when UploadHTTP runs.
			konto = acc;
		}

		public override void Logout()
		{
			if (httpClient != null)
			{
				// Clears the client and drops it, so this instance cannot make requests
				// afterwards.
				httpClient.Clean();
				httpClient = null;
			}
		}

		public override MailClient NewInstance()
		{
			return new prmPrzeklej();
		}

		string UrlEncode(string text)
		{
			// Encodes as UTF-8, with spaces becoming '+', so "a b" is sent as "a+b".
			return System.Web.HttpUtility.UrlEncode(text, System.Text.Encoding.GetEncoding("UTF-8"));
		}

		long GetFileSize(string url)
		{
			// This setting is process-wide and affects all other requests too.
			System.Net.ServicePointManager.Expect100Continue = httpClient.expect100;

			try {
				// Builds a GET with the shared client's cookies, agent and headers, keeping
				// request and response on that client.
				httpClient.myRequest = (System.Net.HttpWebRequest)System.Net.HttpWebRequest.Create(url);
				httpClient.myRequest.Method = "GET";

				httpClient.myRequest.UserAgent = httpClient.userAgent;
				httpClient.myRequest.ProtocolVersion = httpClient.protocolVersion;
				httpClient.myRequest.CookieContainer = httpClient.cookies;
				httpClient.myRequest.KeepAlive = httpClient.keepAlive;
				httpClient.myRequest.Referer = httpClient.referer;

				// A timeout of zero or less keeps the framework default.
				if (httpClient.timeout > 0)
				{
					httpClient.myRequest.Timeout = httpClient.timeout;
				}
				httpClient.myRequest.AllowAutoRedirect = httpClient.AllowRedir;
				httpClient.myRequest.AllowWriteStreamBuffering = true;
				httpClient.myRequest.Accept = "application/x-shockwave-flash,text/xml,application/xml,application/xhtml+xml,text/html;q=0.9,text/plain;q=0.8,image/png,*/*;q=0.5";
				httpClient.myRequest.Headers.Add("Accept-Language", "pl,en-us;q=0.7,en;q=0.3");
				httpClient.myRequest.Headers.Add("Accept-Charset", "ISO-8859-2,utf-8;q=0.7,*;q=0.7");
				httpClient.myRequest.Headers.Add("Accept-Encoding", "gzip,deflate");
				httpClient.myRequest.Credentials = httpClient.credentials;
				httpClient.myRequest.MaximumResponseHeadersLength = 10 * 1024;
				// A new GUID per call places this request in its own connection group.
				httpClient.myRequest.ConnectionGroupName = Guid.NewGuid().ToString();
				httpClient.myRequest.MaximumAutomaticRedirections = 50;

				httpClient.myResponse = (System.Net.HttpWebResponse)httpClient.myRequest.GetResponse();

				// Any failure here, including a missing or non-numeric Content-Length, goes to the
				// catch below and disables the mirror.
				return long.Parse(httpClient.myResponse.Headers["Content-Length"]);
			}
			catch (Exception) {
				TokenText = "Nieznany rozmiar pliku!";
				EnterToken(new TokenEventArgs(null, 10000, Parent));
				throw new DisableMirrorException(TokenText);
			}
		}
	}
}
