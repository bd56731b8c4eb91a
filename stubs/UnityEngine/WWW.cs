// Stand-ins for UnityEngine.WWW and WWWForm: an HTTP request (GET, or POST when there is post data) run in the
// background with HttpClient; "file://" URLs are read from disk at once. A coroutine that yields a WWW resumes when isDone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWW : CustomYieldInstruction, IDisposable {
		static readonly HttpClient client = new HttpClient();
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done;
		byte[] data;
		string failure;

		public readonly string url;
		// Host: requests still running in the background (a frame loop may wait in real time while this is > 0).
		public static int pendingRequests => pending;
		static int pending;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
			this.url = url;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) ReadFile(url.Substring(7));
			else { Interlocked.Increment(ref pending); Task.Run(() => Fetch(postData, headers)); }
		}

		public bool isDone => done;
		public override bool keepWaiting => !done;
		// null on success; "404 Not Found" for an HTTP failure status; the exception's message otherwise.
		public string error => done ? failure : null;
		public byte[] bytes => done && data != null ? data : new byte[0];
		public string text {
			get {
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}

		void ReadFile(string path) {
			// "file:///" + "/abs/path" leaves extra leading slashes; keep one (or none before a drive letter).
			path = path.TrimStart('/');
			if (!(path.Length > 1 && path[1] == ':')) path = "/" + path;
			try { data = File.ReadAllBytes(path); } catch (Exception e) { failure = e.Message; }
			done = true;
		}

		async Task Fetch(byte[] postData, Dictionary<string, string> headers) {
			try {
				var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null) request.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (var h in headers)
						if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null) {
							request.Content.Headers.Remove(h.Key);
							request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
				using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token)) {
					data = await response.Content.ReadAsByteArrayAsync(cancel.Token);
					if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			} catch (Exception e) {
				failure = e.Message;
			}
			done = true;
			Interlocked.Decrement(ref pending);
		}

		// Sets the texture's size from a PNG or JPEG header; other data gives Unity's 8x8 placeholder size.
		public void LoadImageIntoTexture(Texture2D texture) {
			int w = 8, h = 8;
			byte[] b = bytes;
			if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G') {
				w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
				h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
			} else if (b.Length > 4 && b[0] == 0xFF && b[1] == 0xD8) {
				for (int i = 2; i + 8 < b.Length && b[i] == 0xFF; i += 2 + ((b[i + 2] << 8) | b[i + 3])) {
					byte m = b[i + 1];
					if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC) {
						h = (b[i + 5] << 8) | b[i + 6];
						w = (b[i + 7] << 8) | b[i + 8];
						break;
					}
				}
			}
			texture.Resize(w, h);
		}

		public void Dispose() { cancel.Cancel(); }

		// Form encoding: spaces become "+".
		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}

	public class WWWForm {
		readonly StringBuilder fields = new StringBuilder();

		public void AddField(string fieldName, string value) {
			if (fields.Length > 0) fields.Append('&');
			fields.Append(WWW.EscapeURL(fieldName)).Append('=').Append(WWW.EscapeURL(value ?? ""));
		}
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

		// A new dictionary on each read, as callers add their own headers to it.
		public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
		public byte[] data => Encoding.UTF8.GetBytes(fields.ToString());
	}
}
