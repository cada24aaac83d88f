// Stand-in for the namespace SwrveUnity.IAP (Swrve SDK in-app purchase helpers). The game only names it in a `using` line,
// so it holds one internal placeholder type that nothing uses.
namespace SwrveUnity.IAP
{
	internal static class SwrveUnityIapNamespaceMarker
	{
	}
}
