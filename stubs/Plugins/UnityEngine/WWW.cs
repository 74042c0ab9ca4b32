// Stand-in for the Unity engine (UnityEngine.WWW, WWWForm): a GET, or a form POST, run on a task over one shared
// HttpClient; isDone is polled (a coroutine yielding the WWW resumes once it is done).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient client = new HttpClient();
		readonly string requestUrl;
		volatile bool done;
		byte[] body;
		string failure;

		public WWW(string url) : this(url, null)
		{
		}

		public WWW(string url, WWWForm form)
		{
			requestUrl = url;
			Task.Run(async () =>
			{
				try
				{
					HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
					if (form != null)
					{
						request.Content = new FormUrlEncodedContent(form.fields);
					}
					HttpResponseMessage response = await client.SendAsync(request);
					body = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode)
					{
						failure = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
				catch (Exception e)
				{
					failure = e.Message;
				}
				finally
				{
					done = true;
				}
			});
		}

		public bool isDone
		{
			get { return done; }
		}

		public string error
		{
			get { return failure; }
		}

		public string text
		{
			get { return body == null ? "" : Encoding.UTF8.GetString(body); }
		}

		/// <summary>
		/// Unity decodes the downloaded image bytes into a texture; this stub ignores the response
		/// body and builds a Texture2D from the request URL instead.
		/// </summary>
		public Texture2D texture
		{
			get { return new Texture2D(requestUrl); }
		}

		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}
	}
}
