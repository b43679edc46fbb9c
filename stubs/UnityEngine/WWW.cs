// Stand-in for Unity's WWW and WWWForm: the HTTP request (GET, or POST of the given form data) is made at once with the given headers; the answer's text, bytes, error and headers (names upper-cased, as Unity gives them) are kept.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace UnityEngine {

	public class WWW : IDisposable {
		static HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false });
		public string url;
		public string error;
		public string text = "";
		public byte[] bytes = new byte[0];
		public Dictionary<string, string> responseHeaders = new Dictionary<string, string>();

		public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
			this.url = url;
			HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null) {
				request.Content = new ByteArrayContent(postData);
				request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
			}
			if (headers != null) {
				foreach (KeyValuePair<string, string> h in headers) {
					request.Headers.TryAddWithoutValidation(h.Key, h.Value);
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
		public void Dispose() { }
	}

	public class WWWForm {
		List<string> fields = new List<string>();

		public void AddField(string fieldName, string value) {
			fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value));
		}

		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields)); } }
	}
}
