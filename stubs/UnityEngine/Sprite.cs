// Stand-in for UnityEngine.Sprite (the Unity engine is not available here): a blank named asset.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
	}
}
