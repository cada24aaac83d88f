// Stand-in for the namespace UnityEngine.Purchasing (Unity IAP; the billing store stand-in comes later). The game only names it in a `using` line,
// so it holds one internal placeholder type that nothing uses.
namespace UnityEngine.Purchasing
{
	internal static class PurchasingNamespaceMarker
	{
	}
}
