// Stand-in for the namespace Firebase.Unity.Editor (Firebase Unity editor helpers). The game only names it in a `using` line,
// so it holds one internal placeholder type that nothing uses.
namespace Firebase.Unity.Editor
{
	internal static class FirebaseUnityEditorNamespaceMarker
	{
	}
}
