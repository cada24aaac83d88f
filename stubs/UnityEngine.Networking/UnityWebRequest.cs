// Stand-in for UnityEngine.Networking.UnityWebRequest and DownloadHandler, with the old API the game
// uses (Send, isError) (the Unity engine is not available here). Real HTTP through HttpClient, in the
// background; the results appear in a frame, and the AsyncOperation of Send() is done from then on.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		private byte[] m_Data = new byte[0];

		internal DownloadHandler()
		{
		}

		public byte[] data
		{
			get { return m_Data; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(m_Data); }
		}

		internal void SetData(byte[] bytes)
		{
			m_Data = bytes ?? new byte[0];
		}
	}

	public class UnityWebRequest
	{
		private static readonly HttpClient s_Client = new HttpClient();

		private readonly List<KeyValuePair<string, string>> m_Headers = new List<KeyValuePair<string, string>>();
		private byte[] m_Body;
		private AsyncOperation m_Operation;

		private UnityWebRequest(string url, string method)
		{
			this.url = url;
			this.method = method;
			downloadHandler = new DownloadHandler();
		}

		public string url { get; set; }
		public string method { get; set; }
		public DownloadHandler downloadHandler { get; set; }

		// 0 until a response came (and when none came).
		public long responseCode { get; private set; }

		// Choice made here: isError is true when no response came (network failure) AND when the
		// response has an HTTP error status (400 and above), so that the game's test
		// `isError && (responseCode <= 400 || responseCode >= 500)` sends 401-499 bodies on to the
		// game and treats the rest as failures. error says what went wrong, null otherwise.
		public bool isError { get; private set; }
		public string error { get; private set; }

		public static UnityWebRequest Get(string url)
		{
			return new UnityWebRequest(url, "GET");
		}

		// The form as an application/x-www-form-urlencoded body.
		public static UnityWebRequest Post(string url, WWWForm form)
		{
			UnityWebRequest request = new UnityWebRequest(url, "POST");
			request.m_Body = form.data;
			request.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
			return request;
		}

		public void SetRequestHeader(string name, string value)
		{
			m_Headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
			m_Headers.Add(new KeyValuePair<string, string>(name, value));
		}

		// Starts the exchange (once); a coroutine can yield the operation until it is over.
		public AsyncOperation Send()
		{
			if (m_Operation != null)
			{
				return m_Operation;
			}
			m_Operation = new AsyncOperation();
			HttpRequestMessage message = BuildMessage();
			Task.Run(async () =>
			{
				long code = 0;
				string reason = null;
				byte[] body = null;
				string failure = null;
				try
				{
					using (HttpResponseMessage response = await s_Client.SendAsync(message).ConfigureAwait(false))
					{
						code = (long)response.StatusCode;
						reason = response.ReasonPhrase;
						body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					}
				}
				catch (Exception e)
				{
					failure = e.InnerException != null ? e.InnerException.Message : e.Message;
				}
				finally
				{
					message.Dispose();
				}
				Engine.Post(() => Finish(code, reason, body, failure));
			});
			return m_Operation;
		}

		private HttpRequestMessage BuildMessage()
		{
			HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), url);
			if (m_Body != null)
			{
				message.Content = new ByteArrayContent(m_Body);
			}
			foreach (KeyValuePair<string, string> header in m_Headers)
			{
				if (header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
				{
					if (message.Content != null)
					{
						message.Content.Headers.Remove(header.Key);
						message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
					}
				}
				else
				{
					message.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
			}
			return message;
		}

		// In a frame.
		private void Finish(long code, string reason, byte[] body, string failure)
		{
			responseCode = code;
			downloadHandler.SetData(body);
			if (failure != null)
			{
				isError = true;
				error = failure;
			}
			else if (code >= 400)
			{
				isError = true;
				error = "HTTP/1.1 " + code + " " + reason;
			}
			m_Operation.SetDone();
		}
	}
}
