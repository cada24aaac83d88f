// Stand-in for the namespace UnityEngine.SceneManagement (Unity scene management). The game only names it in a `using` line,
// so it holds one internal placeholder type that nothing uses.
namespace UnityEngine.SceneManagement
{
	internal static class SceneManagementNamespaceMarker
	{
	}
}
