// Stand-in for UnityEngine.Canvas (the Unity engine is not available here). Nothing is drawn; before each
// frame's end (and on ForceUpdateCanvases) willRenderCanvases is raised, where UI layout can update.
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		public delegate void WillRenderCanvases();

		public static event WillRenderCanvases willRenderCanvases;

		public static void ForceUpdateCanvases()
		{
			WillRenderCanvases handler = willRenderCanvases;
			if (handler != null)
			{
				handler();
			}
		}
	}
}
