// Part of the Unity stand-in (not Unity's code): the HTTP fetch behind WWW and UnityWebRequest.
// Real HTTP through HttpClient on a worker task; file:// URLs and plain paths are read from disk.
// The loop polls `done`; nothing here touches engine objects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	internal sealed class WebFetch
	{
		/// <summary>
		/// Every request is cut off after 100 seconds by this client, even when
		/// UnityWebRequest.timeout is 0, which in Unity means no limit.
		/// </summary>
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(100) };

		public volatile bool done;
		public byte[] data = new byte[0];
		public long status;
		public string error;
		public bool networkError;
		public Dictionary<string, string> responseHeaders = new Dictionary<string, string>();
		public long expected = -1, received;
		public ulong uploaded;
		public Action<byte[], int> onChunk;   // streaming receiver (DownloadHandlerScript)
		public Action<long> onLength;
		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();

		public void Abort() { m_Cancel.Cancel(); }

		public static bool IsLocal(string url)
		{
			return url != null && (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) || !url.Contains("://"));
		}

		public void Start(string url, string method, byte[] body, IDictionary<string, string> headers, int timeoutSeconds)
		{
			Task.Run(() => Run(url, method, body, headers, timeoutSeconds));
		}

		async Task Run(string url, string method, byte[] body, IDictionary<string, string> headers, int timeoutSeconds)
		{
			try
			{
				if (IsLocal(url))
				{
					string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(new Uri(url).LocalPath) : url;
					if (File.Exists(path)) { data = File.ReadAllBytes(path); status = 200; Deliver(data, data.Length); }
					else { error = "Couldn't open file " + path; networkError = true; }
					return;
				}
				var req = new HttpRequestMessage(new HttpMethod(method), url);
				string contentType = null;
				if (headers != null)
					foreach (var h in headers)
					{
						if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) { contentType = h.Value; continue; }
						req.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				if (body != null)
				{
					req.Content = new ByteArrayContent(body);
					req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
					uploaded = (ulong)body.Length;
				}
				using (var cts = CancellationTokenSource.CreateLinkedTokenSource(m_Cancel.Token))
				{
					if (timeoutSeconds > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
					using (var resp = await s_Client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, cts.Token).ConfigureAwait(false))
					{
						status = (long)resp.StatusCode;
						foreach (var h in resp.Headers) responseHeaders[h.Key] = string.Join(", ", h.Value);
						foreach (var h in resp.Content.Headers) responseHeaders[h.Key] = string.Join(", ", h.Value);
						expected = resp.Content.Headers.ContentLength ?? -1;
						if (expected >= 0 && onLength != null) onLength(expected);
						var ms = new MemoryStream();
						using (var s = await resp.Content.ReadAsStreamAsync().ConfigureAwait(false))
						{
							var buf = new byte[64 * 1024];
							int n;
							while ((n = await s.ReadAsync(buf, 0, buf.Length, cts.Token).ConfigureAwait(false)) > 0)
							{
								ms.Write(buf, 0, n);
								received += n;
								Deliver(buf, n);
							}
						}
						data = ms.ToArray();
						if (status >= 400) error = status + " " + resp.ReasonPhrase;
					}
				}
			}
			catch (OperationCanceledException)
			{
				error = m_Cancel.IsCancellationRequested ? "Request aborted" : "Request timeout";
				networkError = true;
			}
			catch (Exception e)
			{
				error = e.InnerException != null ? e.InnerException.Message : e.Message;
				networkError = true;
			}
			finally { done = true; }
		}

		void Deliver(byte[] buf, int n)
		{
			var c = onChunk;
			if (c == null) return;
			try { c(buf, n); } catch (Exception e) { Debug.LogException(e); }
		}
	}
}
