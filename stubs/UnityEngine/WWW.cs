// Stand-in for UnityEngine.WWW, WWWForm and AssetBundle (Unity 4 API). A file:// URL reads the file
// at once; an http(s):// URL makes a real request on a background task with a short timeout, so on a
// machine with no network it fails as an offline phone does. Coroutines wait on isDone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		/// <summary>
		/// Every request gives up after 5 seconds and reports "Connection timed out"; Unity's WWW
		/// has no time limit of its own.
		/// </summary>
		static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

		readonly string m_url;
		byte[] m_bytes = new byte[0];
		string m_error;
		volatile bool m_done;
		Texture2D m_texture;

		public WWW(string url) : this(url, null, (IDictionary)null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData, Hashtable headers) : this(url, postData, (IDictionary)headers) { }

		WWW(string url, byte[] postData, IDictionary headers)
		{
			m_url = url;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				string path = Uri.UnescapeDataString(url.Substring(7));
				try { m_bytes = File.ReadAllBytes(path); }
				catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { m_error = "Couldn't open file " + path; }
				m_done = true;
			}
			else if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
				Task.Run(() => Fetch(postData, headers));
			else
			{
				m_error = "<url> malformed";
				m_done = true;
			}
		}

		async Task Fetch(byte[] postData, IDictionary headers)
		{
			try
			{
				HttpRequestMessage req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, m_url);
				if (postData != null) req.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (DictionaryEntry h in headers)
						if (!req.Headers.TryAddWithoutValidation(h.Key.ToString(), h.Value.ToString()) && req.Content != null)
							req.Content.Headers.TryAddWithoutValidation(h.Key.ToString(), h.Value.ToString());
				using (HttpResponseMessage resp = await s_http.SendAsync(req))
				{
					m_bytes = await resp.Content.ReadAsByteArrayAsync();
					if (!resp.IsSuccessStatusCode) m_error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
			catch (TaskCanceledException) { m_error = "Connection timed out"; }
			catch (Exception e)
			{
				System.Net.Sockets.SocketException se = e.InnerException as System.Net.Sockets.SocketException;
				bool noHost = se != null && (se.SocketErrorCode == System.Net.Sockets.SocketError.HostNotFound
					|| se.SocketErrorCode == System.Net.Sockets.SocketError.TryAgain || se.SocketErrorCode == System.Net.Sockets.SocketError.NoData);
				m_error = noHost ? "Could not resolve host: " + m_url.Split('/')[2] : "couldn't connect to host";
			}
			m_done = true;
		}

		public string url { get { return m_url; } }
		public bool isDone { get { return m_done; } }
		/// <summary>Null on success; else the reason the request failed.</summary>
		public string error { get { return m_done ? m_error : null; } }
		public byte[] bytes { get { return m_done ? m_bytes : new byte[0]; } }
		public string text
		{
			get
			{
				string s = Encoding.UTF8.GetString(bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}
		/// <summary>The downloaded picture, as a blank texture.</summary>
		public Texture2D texture
		{
			get
			{
				if (m_texture == null) { m_texture = new Texture2D(2, 2); m_texture.LoadImage(bytes); }
				return m_texture;
			}
		}
		public void Dispose() { }

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
	}

	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty)); }

		/// <summary>The fields URL-encoded as name=value pairs joined by '&amp;'.</summary>
		public byte[] data
		{
			get
			{
				return Encoding.UTF8.GetBytes(string.Join("&", m_fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value))));
			}
		}
		public Hashtable headers { get { return new Hashtable { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
	}

	public sealed class AssetBundle : Object { }
}
