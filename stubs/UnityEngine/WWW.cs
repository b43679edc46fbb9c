// Stand-in for Unity's WWW and WWWForm: the HTTP request is made at once (GET, or POST with the form's fields or the given bytes) with the given headers; the answer's text, bytes, error and headers (names upper-cased, as Unity gives them) are kept.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine {

	public sealed class WWWForm {
		internal Dictionary<string, string> fields = new Dictionary<string, string>();
		public Dictionary<string, string> headers = new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
		public void AddField(string fieldName, string value) { fields[fieldName] = value; }
		public void AddField(string fieldName, int i) { fields[fieldName] = i.ToString(); }
		public byte[] data { get { return new FormUrlEncodedContent(fields).ReadAsByteArrayAsync().Result; } }
	}

	public class WWW : IDisposable {
		static HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false });
		public string url;
		public string error;
		public string text = "";
		public byte[] bytes = new byte[0];
		public Dictionary<string, string> responseHeaders = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
			this.url = url;
			HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null) request.Content = new ByteArrayContent(postData);
			if (headers != null) {
				foreach (KeyValuePair<string, string> h in headers) {
					if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null) request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			}
			try {
				HttpResponseMessage response = client.Send(request);
				bytes = response.Content.ReadAsByteArrayAsync().Result;
				text = Encoding.UTF8.GetString(bytes);
				foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers.Concat(response.Content.Headers)) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			} catch (HttpRequestException e) {
				error = e.Message;
			}
		}

		public bool isDone { get { return true; } }
		public float progress { get { return 1; } }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
		public void Dispose() { }
	}
}
