// Stand-in for UnityEngine.Sprite (the Unity engine is not available here): a blank named asset whose
// rect is 100x100 (the art is not here).
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		public Rect rect { get { return new Rect(0f, 0f, 100f, 100f); } }
	}
}
