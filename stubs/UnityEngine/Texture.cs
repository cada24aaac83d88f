// Stand-in for UnityEngine.Texture (the Unity engine is not available here): a blank named asset.

namespace UnityEngine
{
	public class Texture : Object
	{
	}
}
