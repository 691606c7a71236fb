// Part of the Internet Explorer stand-in: the browser (SHDocVw.WebBrowser) that the bands reach through
// their site. A navigation runs after the call returns, as in Internet Explorer: BeforeNavigate2, the
// leaving document's onunload, the fetch over HTTP or from a file, NavigateError on an HTTP error, then
// NavigateComplete2 and DocumentComplete with the new document.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using SHDocVw;

namespace InternetExplorer
{
	public class Browser : SHDocVw.WebBrowser
	{
		private const int INET_E_RESOURCE_NOT_FOUND = unchecked((int)0x800C0005);
		private readonly Control frame;
		private Document document;
		private int pending;

		public Browser(Control frame) => this.frame = frame;

		public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
		public event DWebBrowserEvents2_NavigateComplete2EventHandler NavigateComplete2;
		public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;
		public event DWebBrowserEvents2_NavigateErrorEventHandler NavigateError;
		/// <summary>A new document is shown.</summary>
		public event EventHandler Loaded;

		public object Document => document;
		public bool Busy => pending > 0;

		public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers) => Go(URL);

		public void Go(string url)
		{
			pending++;
			frame.BeginInvoke(new MethodInvoker(() =>
			{
				try { Load(url); }
				finally { pending--; }
			}));
		}

		private void Load(string url)
		{
			object URL = url, flags = 0, frameName = null, postData = null, headers = null;
			bool cancel = false;
			BeforeNavigate2?.Invoke(this, ref URL, ref flags, ref frameName, ref postData, ref headers, ref cancel);
			if (cancel)
				return;
			document?.Unload();

			object status = Fetch(url, out string html, out string charset);
			if ((int)status != 200)
			{
				NavigateError?.Invoke(this, ref URL, ref frameName, ref status, ref cancel);
				if (cancel)
					return;
			}
			document = new Document(this, url, html, charset);
			Loaded?.Invoke(this, EventArgs.Empty);
			NavigateComplete2?.Invoke(this, ref URL);
			DocumentComplete?.Invoke(this, ref URL);
		}

		/// <summary>The page and its status: the HTTP status code, or INET_E_RESOURCE_NOT_FOUND with no page.</summary>
		private static int Fetch(string url, out string html, out string charset)
		{
			charset = "utf-8";
			html = "";
			if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
				return INET_E_RESOURCE_NOT_FOUND;
			if (uri.IsFile)
			{
				if (!File.Exists(uri.LocalPath))
					return INET_E_RESOURCE_NOT_FOUND;
				html = File.ReadAllText(uri.LocalPath);
				return 200;
			}
			HttpWebResponse response;
			try { response = (HttpWebResponse)WebRequest.Create(uri).GetResponse(); }
			catch (WebException e) when (e.Response is HttpWebResponse) { response = (HttpWebResponse)e.Response; }
			catch (Exception e) when (e is WebException || e is NotSupportedException) { return INET_E_RESOURCE_NOT_FOUND; }
			using (response)
			using (MemoryStream content = new MemoryStream())
			{
				response.GetResponseStream().CopyTo(content);
				string[] type = (response.ContentType ?? "").Split(new[] { "charset=" }, StringSplitOptions.None);
				if (type.Length > 1)
					charset = type[1].Trim();
				Encoding encoding;
				try { encoding = Encoding.GetEncoding(charset); }
				catch (ArgumentException) { encoding = Encoding.UTF8; }
				html = encoding.GetString(content.ToArray());
				return (int)response.StatusCode;
			}
		}
	}
}
