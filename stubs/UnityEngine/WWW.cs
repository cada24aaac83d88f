// Stand-in for UnityEngine.WWW (the Unity engine is not available here): LoadFromCacheOrDownload reads an
// asset bundle (a zip file) from a file path, a file:// url or an http url, keeping it in the Caching
// folder; EscapeURL escapes as Unity does.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : CustomYieldInstruction
	{
		private static readonly HttpClient s_Client = new HttpClient();

		private bool m_Done;
		private string m_Error;
		private AssetBundle m_AssetBundle;

		private WWW()
		{
		}

		// A coroutine that yields it goes on once the load is over.
		public override bool keepWaiting
		{
			get { return !m_Done; }
		}

		// Null when the load worked.
		public string error
		{
			get { return m_Error; }
		}

		public AssetBundle assetBundle
		{
			get { return m_AssetBundle; }
		}

		// The cached copy of that version when there is one, else the bytes at url (then cached).
		// The work runs in the background and ends in a frame.
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			WWW www = new WWW();
			string cachePath = Caching.PathFor(url, version);
			Task.Run(async () =>
			{
				byte[] bytes = null;
				bool cached = File.Exists(cachePath);
				string error = null;
				try
				{
					bytes = cached ? File.ReadAllBytes(cachePath) : await Fetch(url);
				}
				catch (Exception e)
				{
					error = e.Message;
				}
				Engine.Post(() => www.Finish(url, bytes, error, cached ? null : cachePath));
			});
			return www;
		}

		private static async Task<byte[]> Fetch(string url)
		{
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.IsFile)
			{
				return File.ReadAllBytes(uri != null && uri.IsFile ? uri.LocalPath : url);
			}
			using (HttpResponseMessage response = await s_Client.GetAsync(uri).ConfigureAwait(false))
			{
				if (!response.IsSuccessStatusCode)
				{
					throw new Exception((int)response.StatusCode + " " + response.ReasonPhrase);
				}
				return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
			}
		}

		// In a frame: makes the bundle and caches a valid download (cachePath null when read from the cache).
		private void Finish(string url, byte[] bytes, string error, string cachePath)
		{
			if (error == null)
			{
				m_AssetBundle = AssetBundle.FromZip(bytes);
				if (m_AssetBundle == null)
				{
					error = "The AssetBundle '" + url + "' could not be loaded: it is not a valid bundle.";
				}
				else if (cachePath != null)
				{
					Directory.CreateDirectory(Path.GetDirectoryName(cachePath));
					File.WriteAllBytes(cachePath, bytes);
				}
			}
			m_Error = error;
			m_Done = true;
		}

		// Form url escaping as Unity's: UTF-8 bytes, ' ' as '+', letters, digits and -._~()* kept,
		// every other byte as %xx (lower-case hex).
		public static string EscapeURL(string s)
		{
			if (s == null)
			{
				return null;
			}
			const string forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
			StringBuilder sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				if (b == (byte)' ')
				{
					sb.Append('+');
				}
				else if (b < 32 || b > 126 || forbidden.IndexOf((char)b) >= 0)
				{
					sb.Append('%').Append(b.ToString("x2"));
				}
				else
				{
					sb.Append((char)b);
				}
			}
			return sb.ToString();
		}
	}
}
