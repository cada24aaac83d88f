// Stand-in for UnityEngine.SystemInfo (the Unity engine is not available here): the emulated device is Android.
namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string operatingSystem { get { return "Android OS 10 / API-29"; } }
	}
}
