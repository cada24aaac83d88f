// Stand-in for UnityEngine.CanvasGroup (the Unity engine is not available here).
namespace UnityEngine
{
	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}
}
