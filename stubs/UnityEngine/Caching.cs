// Stand-in for UnityEngine.Caching (the Unity engine is not available here): the asset bundle cache of
// WWW.LoadFromCacheOrDownload, kept as files in the folder "UnityCache" of the persistent data path.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public sealed class Caching
	{
		// The cache is a plain folder, usable at once.
		public static bool ready
		{
			get { return true; }
		}

		public static bool IsVersionCached(string url, int version)
		{
			return File.Exists(PathFor(url, version));
		}

		// One file per url and version.
		internal static string PathFor(string url, int version)
		{
			byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(url));
			string name = Convert.ToHexString(hash, 0, 16).ToLowerInvariant() + "_" + version + ".bundle";
			return Path.Combine(Engine.PersistentDataPath, "UnityCache", name);
		}
	}
}
