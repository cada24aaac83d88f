// Stand-in for the namespace SwrveUnity.Helpers (Swrve SDK helpers). The game only names it in a `using` line,
// so it holds one internal placeholder type that nothing uses.
namespace SwrveUnity.Helpers
{
	internal static class SwrveUnityHelpersNamespaceMarker
	{
	}
}
