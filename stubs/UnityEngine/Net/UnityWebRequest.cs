// Stand-in for Unity's UnityWebRequest and its handlers (not Unity's code): real HTTP through
// HttpClient (WebFetch). SendWebRequest starts it; isDone turns true when the answer is in.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
		protected internal override void Poll() { if (webRequest != null && webRequest.isDone) Finish(); }
	}

	public class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbHEAD = "HEAD", kHttpVerbDELETE = "DELETE";
		public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3 }

		WebFetch m_Fetch;
		readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
		bool m_Delivered;

		public UnityWebRequest() { method = kHttpVerbGET; }
		public UnityWebRequest(string url) : this() { this.url = url; }
		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
		{
			this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
		}

		public string url { get; set; }
		public Uri uri { get { return new Uri(url); } set { url = value.ToString(); } }
		public string method { get; set; }
		public int timeout { get; set; }
		public bool disposeDownloadHandlerOnDispose { get; set; } = true;
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }

		public void SetRequestHeader(string name, string value) { m_Headers[name] = value; }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			var op = new UnityWebRequestAsyncOperation { webRequest = this };
			// A second send only returns a new operation for the running fetch, unlike Unity,
			// which throws InvalidOperationException when a request is sent again.
			if (m_Fetch != null) return op;
			m_Fetch = new WebFetch();
			var handler = downloadHandler;
			if (handler != null)
			{
				m_Fetch.onLength = n => handler.OnLength(n);
				m_Fetch.onChunk = (b, n) => handler.OnData(b, n);
			}
			byte[] body = uploadHandler != null ? uploadHandler.data : null;
			if (uploadHandler != null && uploadHandler.contentType != null && !m_Headers.ContainsKey("Content-Type"))
				m_Headers["Content-Type"] = uploadHandler.contentType;
			m_Fetch.Start(url, method, body, m_Headers, timeout);
			return op;
		}
		public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }
		public void Abort() { if (m_Fetch != null) m_Fetch.Abort(); }

		public bool isDone
		{
			get
			{
				// The download handler gets its bytes only when isDone is first read true, also
				// through result, error and the other getters that read it. Unity fills the
				// handler as data arrives, so here a DownloadHandlerBuffer's data stays empty
				// until then.
				if (m_Fetch == null || !m_Fetch.done) return false;
				if (!m_Delivered)
				{
					m_Delivered = true;
					if (downloadHandler != null) downloadHandler.OnComplete(m_Fetch.data);
				}
				return true;
			}
		}
		public bool isNetworkError { get { return isDone && m_Fetch.networkError; } }
		public bool isHttpError { get { return isDone && !m_Fetch.networkError && m_Fetch.status >= 400; } }
		public Result result
		{
			get
			{
				if (!isDone) return Result.InProgress;
				if (m_Fetch.networkError) return Result.ConnectionError;
				return m_Fetch.status >= 400 ? Result.ProtocolError : Result.Success;
			}
		}
		public string error { get { return isDone ? m_Fetch.error : null; } }
		public long responseCode { get { return m_Fetch == null ? -1 : m_Fetch.status; } }
		public float downloadProgress { get { if (m_Fetch == null) return 0f; if (m_Fetch.done) return 1f; return m_Fetch.expected > 0 ? (float)m_Fetch.received / m_Fetch.expected : 0f; } }
		public ulong downloadedBytes { get { return m_Fetch == null ? 0 : (ulong)m_Fetch.received; } }

		public void Dispose()
		{
			if (m_Fetch != null && !m_Fetch.done) m_Fetch.Abort();
			if (disposeDownloadHandlerOnDispose && downloadHandler != null) downloadHandler.Dispose();
		}

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }
		public static UnityWebRequest Head(string uri) { return new UnityWebRequest(uri, kHttpVerbHEAD, new DownloadHandlerBuffer(), null); }
		public static UnityWebRequest Delete(string uri) { return new UnityWebRequest(uri, kHttpVerbDELETE); }
		public static UnityWebRequest Put(string uri, byte[] bodyData) { return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData)); }
		public static UnityWebRequest Put(string uri, string bodyData) { return Put(uri, Encoding.UTF8.GetBytes(bodyData)); }
		public static UnityWebRequest Post(string uri, string postData)
		{
			// postData is sent as given, since EscapeForm only turns null into an empty string,
			// whereas Unity URL-encodes this string before sending it.
			var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(EscapeForm(postData))));
			r.uploadHandler.contentType = "application/x-www-form-urlencoded";
			return r;
		}
		static string EscapeForm(string s) { return s ?? ""; }
		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data));
			r.uploadHandler.contentType = "application/x-www-form-urlencoded";
			return r;
		}
		public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
		{
			var f = new WWWForm();
			foreach (var p in formFields) f.AddField(p.Key, p.Value);
			return Post(uri, f);
		}
		public static UnityWebRequest GetAssetBundle(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerAssetBundle(uri, 0), null); }
		/// <summary>
		/// The crc, version and hash are ignored here, so there is no integrity check and no
		/// caching, unlike Unity.
		/// </summary>
		public static UnityWebRequest GetAssetBundle(string uri, uint crc) { return GetAssetBundle(uri); }
		public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) { return GetAssetBundle(uri); }
		public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc) { return GetAssetBundle(uri); }
		public static UnityWebRequest GetTexture(string uri) { return UnityWebRequestTexture.GetTexture(uri); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString((s ?? "").Replace('+', ' ')); }
	}

	public static class UnityWebRequestTexture
	{
		public static UnityWebRequest GetTexture(string uri) { return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(), null); }
		/// <summary>
		/// nonReadable is ignored and the texture is always loaded the same way.
		/// </summary>
		public static UnityWebRequest GetTexture(string uri, bool nonReadable) { return GetTexture(uri); }
	}


	public abstract class DownloadHandler : IDisposable
	{
		protected byte[] m_Data = new byte[0];
		internal bool m_Done;
		public bool isDone { get { return m_Done; } }
		public byte[] data { get { return GetData(); } }
		public string text { get { return GetText(); } }
		protected virtual byte[] GetData() { return m_Data; }
		protected virtual string GetText()
		{
			var b = GetData() ?? new byte[0];
			int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
			return Encoding.UTF8.GetString(b, start, b.Length - start);
		}
		protected virtual float GetProgress() { return m_Done ? 1f : 0f; }
		protected virtual bool ReceiveData(byte[] data, int dataLength) { return true; }
		protected virtual void ReceiveContentLength(int contentLength) { }
		protected virtual void ReceiveContentLengthHeader(ulong contentLength) { ReceiveContentLength((int)contentLength); }
		protected virtual void CompleteContent() { }
		public virtual void Dispose() { }

		internal virtual void OnLength(long n) { ReceiveContentLengthHeader((ulong)n); }
		internal virtual void OnData(byte[] b, int n) { ReceiveData(b, n); }
		internal virtual void OnComplete(byte[] all)
		{
			m_Data = all;
			m_Done = true;
			CompleteContent();
		}
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
	}

	// For handlers written by the game: the bytes are handed to ReceiveData through a buffer.
	public abstract class DownloadHandlerScript : DownloadHandler
	{
		readonly byte[] m_Buffer;
		public DownloadHandlerScript() { }
		public DownloadHandlerScript(byte[] preallocatedBuffer) { m_Buffer = preallocatedBuffer; }
		internal override void OnData(byte[] b, int n)
		{
			if (m_Buffer == null || m_Buffer.Length == 0) { var copy = new byte[n]; Array.Copy(b, copy, n); ReceiveData(copy, n); return; }
			int off = 0;
			while (off < n)
			{
				int len = Math.Min(m_Buffer.Length, n - off);
				Array.Copy(b, off, m_Buffer, 0, len);
				if (!ReceiveData(m_Buffer, len)) return;
				off += len;
			}
		}
		internal override void OnComplete(byte[] all)
		{
			m_Done = true;
			CompleteContent();
		}
		protected override byte[] GetData() { return null; }
	}

	public sealed class DownloadHandlerTexture : DownloadHandler
	{
		Texture2D m_Texture;
		public DownloadHandlerTexture() { }
		public DownloadHandlerTexture(bool readable) { }
		public Texture2D texture { get { if (m_Texture == null) { m_Texture = new Texture2D(2, 2); m_Texture.LoadImage(m_Data); } return m_Texture; } }
	}

	public sealed class DownloadHandlerAssetBundle : DownloadHandler
	{
		readonly string m_Url;
		public DownloadHandlerAssetBundle(string url, uint crc) { m_Url = url; }
		public DownloadHandlerAssetBundle(string url, uint version, uint crc) { m_Url = url; }
		public DownloadHandlerAssetBundle(string url, Hash128 hash, uint crc) { m_Url = url; }
		public AssetBundle assetBundle { get { return m_Done ? AssetBundle.FromBytes(m_Data, m_Url) : null; } }
	}

	public abstract class UploadHandler : IDisposable
	{
		public byte[] data { get; protected set; }
		public string contentType { get; set; }
		/// <summary>
		/// Always 1 in this stub, not the actual upload progress that Unity reports.
		/// </summary>
		public float progress { get { return 1f; } }
		public virtual void Dispose() { }
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { this.data = data; }
	}
}
