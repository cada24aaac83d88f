// Stand-in for UnityEngine.RectOffset (the Unity engine is not available here).

namespace UnityEngine
{
	public class RectOffset
	{
		public int top { get; set; }
		public int bottom { get; set; }

		public RectOffset()
		{
		}
	}
}
