// Stand-in for UnityEngine.Screen (the Unity engine is not available here): a 1080x1920 portrait phone screen.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
	}
}
