// Stand-in for UnityEngine.Canvas (the Unity engine is not available here). Nothing is drawn.
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		public static void ForceUpdateCanvases()
		{
		}
	}
}
