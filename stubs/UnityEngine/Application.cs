// Stand-in for UnityEngine.Application and UnityEngine.RuntimePlatform (the Unity engine is not available
// here). The device is an Android phone; paths and version come from Engine's settings.
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11
	}

	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static string persistentDataPath
		{
			get
			{
				string path = Engine.PersistentDataPath;
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string dataPath { get { return Engine.DataPath; } }
		public static string version { get { return Engine.Version; } }

		// Nothing is opened here; the url is printed as a log line and recorded in Engine.OpenedUrls.
		public static void OpenURL(string url)
		{
			Debug.Log("[Application] OpenURL " + url);
			lock (Engine.OpenedUrls)
			{
				Engine.OpenedUrls.Add(url);
			}
		}
	}
}
