// Stand-in for UnityEngine.Material (the Unity engine is not available here): a blank named asset.

namespace UnityEngine
{
	public class Material : Object
	{
	}
}
