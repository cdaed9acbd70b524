// Stand-in for the Unity engine: a download. http(s) addresses are fetched for real with HttpClient (the game only
// ever talks to the stand-in server on 127.0.0.1); file:// addresses are read from disk. It runs in the background:
// isDone tells when it ended, a coroutine that yields it resumes then, and reading the result before waits for it.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable, IWait
	{
		static readonly HttpClient sClient = new HttpClient();
		readonly Task mTask;
		byte[] mBytes = new byte[0];
		string mError;

		public WWW(string url) : this(url, (byte[])null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data, form.contentType)
		{
		}

		public WWW(string url, byte[] postData) : this(url, postData, "application/x-www-form-urlencoded")
		{
		}

		WWW(string url, byte[] postData, string contentType)
		{
			this.url = url;
			mTask = Task.Run(() => Fetch(url, postData, contentType));
		}

		async Task Fetch(string address, byte[] postData, string contentType)
		{
			try
			{
				if (address.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					mBytes = File.ReadAllBytes(new Uri(address).LocalPath);
					return;
				}
				HttpResponseMessage reply;
				if (postData == null)
				{
					reply = await sClient.GetAsync(address);
				}
				else
				{
					ByteArrayContent body = new ByteArrayContent(postData);
					body.Headers.TryAddWithoutValidation("Content-Type", contentType);
					reply = await sClient.PostAsync(address, body);
				}
				mBytes = await reply.Content.ReadAsByteArrayAsync();
				if (!reply.IsSuccessStatusCode) mError = (int)reply.StatusCode + " " + reply.ReasonPhrase;
			}
			catch (Exception e)
			{
				mError = e.Message;
			}
		}

		void Wait()
		{
			mTask.Wait();
		}

		string url;
		public bool isDone { get { return mTask.IsCompleted; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		bool IWait.Done { get { return isDone; } }

		public string error
		{
			get
			{
				Wait();
				return mError;
			}
		}

		public byte[] bytes
		{
			get
			{
				Wait();
				return mBytes;
			}
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}

		/// <summary>An empty texture: pictures are not decoded.</summary>
		public Texture2D texture
		{
			get
			{
				Wait();
				return new Texture2D();
			}
		}

		/// <summary>The download as an asset bundle (see AssetBundle: its assets are placeholders).</summary>
		public AssetBundle assetBundle
		{
			get
			{
				Wait();
				return mError == null ? new AssetBundle(Path.GetFileNameWithoutExtension(new Uri(url, UriKind.RelativeOrAbsolute).IsAbsoluteUri ? new Uri(url).LocalPath : url)) : null;
			}
		}

		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}

		public void Dispose()
		{
		}
	}

	/// <summary>Form fields for a POST, sent url-encoded.</summary>
	public class WWWForm
	{
		readonly StringBuilder mBody = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (mBody.Length > 0) mBody.Append('&');
			mBody.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value));
		}

		public byte[] data { get { return Encoding.UTF8.GetBytes(mBody.ToString()); } }

		internal string contentType { get { return "application/x-www-form-urlencoded"; } }
	}
}
