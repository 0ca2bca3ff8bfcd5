// Stand-in for Unity 4's WWW and WWWForm: real HTTP requests through one shared HttpClient. A request
// starts when the WWW is constructed and finishes on a worker thread; isDone turns true when it has.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW
	{
		static readonly HttpClient client = new HttpClient();
		static readonly List<Task> running = new List<Task>();

		readonly Task task;
		volatile bool done;
		byte[] data = new byte[0];
		string failure;

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
		{
		}

		/// <summary>A POST when postData is given, else a GET.</summary>
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			task = Task.Run(() => Send(url, postData, headers));
			lock (running)
				running.Add(task);
		}

		/// <summary>Also read by name by the coroutine scheduler, which resumes a coroutine that yielded this WWW.</summary>
		public bool isDone
		{
			get { return done; }
		}

		/// <summary>Null on success, else the failure's message or the HTTP status line.</summary>
		public string error
		{
			get { return done ? failure : null; }
		}

		public string text
		{
			get { return done ? Encoding.UTF8.GetString(data) : ""; }
		}

		/// <summary>Form encoding as Unity does it: spaces become '+', other reserved bytes %XX.</summary>
		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}

		/// <summary>
		/// For the player and tests, whose frames take no real time: blocks until every request started
		/// so far has finished, or the timeout passed. True if all finished.
		/// </summary>
		public static bool WaitAll(int timeoutMilliseconds)
		{
			Task[] tasks;
			lock (running)
				tasks = running.ToArray();
			bool all = Task.WaitAll(tasks, timeoutMilliseconds);
			lock (running)
				running.RemoveAll(t => t.IsCompleted);
			return all;
		}

		async Task Send(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null)
					request.Content = new ByteArrayContent(postData);
				if (headers != null)
				{
					foreach (KeyValuePair<string, string> header in headers)
					{
						if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
							request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
					}
				}
				using (HttpResponseMessage response = await client.SendAsync(request))
				{
					data = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode)
						failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
			done = true;
		}
	}

	/// <summary>Fields posted as application/x-www-form-urlencoded.</summary>
	public sealed class WWWForm
	{
		readonly StringBuilder fields = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (fields.Length > 0)
				fields.Append('&');
			fields.Append(WWW.EscapeURL(fieldName)).Append('=').Append(WWW.EscapeURL(value));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(fields.ToString()); }
		}

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> result = new Dictionary<string, string>();
				result["Content-Type"] = "application/x-www-form-urlencoded";
				return result;
			}
		}
	}
}
