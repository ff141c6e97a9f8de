// Stand-in for Unity's WWW and WWWForm (not Unity's code): a GET, or a POST of the given bytes or
// form, made for real through HttpClient (WebFetch). A coroutine yielding it waits until isDone.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly WebFetch m_Fetch = new WebFetch();
		Texture2D m_Texture;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			m_Fetch.Start(url, postData == null ? "GET" : "POST", postData, headers, 0);
		}

		public string url { get; private set; }
		public bool isDone { get { return m_Fetch.done; } }
		public override bool keepWaiting { get { return !m_Fetch.done; } }
		public float progress { get { if (m_Fetch.done) return 1f; return m_Fetch.expected > 0 ? (float)m_Fetch.received / m_Fetch.expected : 0f; } }
		public string error { get { return m_Fetch.done ? m_Fetch.error : null; } }
		public byte[] bytes { get { return m_Fetch.done ? m_Fetch.data : new byte[0]; } }
		public int size { get { return bytes.Length; } }
		public string text
		{
			get
			{
				if (!m_Fetch.done) return "";
				var b = m_Fetch.data;
				int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, start, b.Length - start);
			}
		}
		public Dictionary<string, string> responseHeaders { get { return m_Fetch.done ? m_Fetch.responseHeaders : new Dictionary<string, string>(); } }
		public ThreadPriority threadPriority { get; set; }
		public Texture2D texture
		{
			get
			{
				if (m_Texture == null) { m_Texture = new Texture2D(2, 2); if (m_Fetch.done) m_Texture.LoadImage(m_Fetch.data); }
				return m_Texture;
			}
		}
		public void LoadImageIntoTexture(Texture2D tex) { if (m_Fetch.done) tex.LoadImage(m_Fetch.data); }
		public AssetBundle assetBundle { get { return m_Fetch.done && m_Fetch.error == null ? AssetBundle.FromBytes(m_Fetch.data, url) : null; } }

		public void Dispose() { if (!m_Fetch.done) m_Fetch.Abort(); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString((s ?? "").Replace('+', ' ')); }
		/// <summary>
		/// The encoding argument is ignored, and UTF-8 is always used.
		/// </summary>
		public static string UnEscapeURL(string s, Encoding e) { return UnEscapeURL(s); }
	}

	// A urlencoded form: fields are written as key=value&... with escaped values.
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
		readonly List<KeyValuePair<string, byte[]>> m_Binary = new List<KeyValuePair<string, byte[]>>();

		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, string value, Encoding e) { AddField(fieldName, value); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		/// <summary>
		/// Binary fields are later sent as UTF-8 text inside the urlencoded body, with file name
		/// and MIME type dropped. Unity switches the form to multipart/form-data once binary data
		/// is added.
		/// </summary>
		public void AddBinaryData(string fieldName, byte[] contents) { m_Binary.Add(new KeyValuePair<string, byte[]>(fieldName, contents)); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) { AddBinaryData(fieldName, contents); }

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
		public byte[] data
		{
			get
			{
				var sb = new StringBuilder();
				foreach (var f in m_Fields)
				{
					if (sb.Length > 0) sb.Append('&');
					sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
				}
				foreach (var f in m_Binary)
				{
					if (sb.Length > 0) sb.Append('&');
					sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(Encoding.UTF8.GetString(f.Value)));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}
}
