// Stand-in for UnityEngine.Font (the Unity engine is not available here): a blank named asset.

namespace UnityEngine
{
	public sealed class Font : Object
	{
	}
}
