// Stand-in for the Unity 4 engine (UnityEngine): WWW and WWWForm. http(s) requests go through HttpClient, which
// honours the http_proxy setting (so the game's host names reach the server stand-in); file:// reads from disk.
// Without network (GAME_NETWORK=none, see Application.internetReachability) an http(s) request ends with an error and
// no bytes, as on a device without network.
// The request completes when the WWW is made, so a coroutine that yields it goes on at the next frame.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		public string url { get; private set; }
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public bool isDone { get { return true; } }
		public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture { get { return Texture2D.FromImage(bytes); } }

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData, Hashtable headers)
		{
			this.url = url;
			try
			{
				if (url.StartsWith("file://")) ReadFile(url.Substring("file://".Length));
				else if (Application.internetReachability == NetworkReachability.NotReachable) throw new WebException("couldn't connect to host");
				else Request(postData, headers);
			}
			catch (Exception e)
			{
				error = e.Message;
				bytes = new byte[0];
			}
		}

		void ReadFile(string path)
		{
			if (File.Exists(path)) bytes = File.ReadAllBytes(path);
			else
			{
				error = "Couldn't open file " + path;
				bytes = new byte[0];
			}
		}

		void Request(byte[] postData, Hashtable headers)
		{
			HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
				request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}
			if (headers != null)
				foreach (DictionaryEntry h in headers)
					if (!request.Headers.TryAddWithoutValidation((string)h.Key, (string)h.Value) && request.Content != null)
					{
						request.Content.Headers.Remove((string)h.Key);
						request.Content.Headers.TryAddWithoutValidation((string)h.Key, (string)h.Value);
					}
			using (HttpResponseMessage response = client.Send(request))
			{
				bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
		}

		public AudioClip GetAudioClip(bool threeD) { return GetAudioClip(threeD, false); }
		/// <summary>A silent clip as long as a WAV file's header says, else of the placeholder length.</summary>
		public AudioClip GetAudioClip(bool threeD, bool stream)
		{
			string name = Path.GetFileNameWithoutExtension(url);
			byte[] d = bytes ?? new byte[0];
			if (d.Length >= 44 && Encoding.ASCII.GetString(d, 0, 4) == "RIFF" && Encoding.ASCII.GetString(d, 8, 4) == "WAVE")
			{
				int channels = BitConverter.ToInt16(d, 22);
				int rate = BitConverter.ToInt32(d, 24);
				int bits = BitConverter.ToInt16(d, 34);
				for (int i = 12; i + 8 <= d.Length; i += 8 + BitConverter.ToInt32(d, i + 4))
					if (Encoding.ASCII.GetString(d, i, 4) == "data")
						return AudioClip.Create(name, BitConverter.ToInt32(d, i + 4) / Math.Max(1, channels * bits / 8), channels, rate, threeD, stream);
			}
			return AudioClip.Create(name, AudioClip.PlaceholderSamples, 1, AudioClip.Frequency, threeD, stream);
		}

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
		public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }
		public void Dispose() { }
	}

	public class WWWForm
	{
		readonly StringBuilder fields = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (fields.Length > 0) fields.Append('&');
			fields.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value));
		}
		public void AddField(string fieldName, int value) { AddField(fieldName, value.ToString()); }
		public Hashtable headers
		{
			get { return new Hashtable { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
		public byte[] data { get { return Encoding.UTF8.GetBytes(fields.ToString()); } }
	}
}
