// Stand-in for the namespace SwrveUnity (Swrve SDK). The game only names it in a `using` line,
// so it holds one internal placeholder type that nothing uses.
namespace SwrveUnity
{
	internal static class SwrveUnityNamespaceMarker
	{
	}
}
