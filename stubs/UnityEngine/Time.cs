// Stand-in for UnityEngine.Time (the Unity engine is not available here): simulated time, advanced by Engine.Tick.
namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get { return Engine.s_DeltaTime; } }
		public static float time { get { return (float)Engine.s_Time; } }
		public static int frameCount { get { return Engine.s_Frame; } }
	}
}
