// Stand-in for Unity IAP's entry point UnityPurchasing (UnityEngine.Purchasing; not available here): it
// initialises the billing store stand-in (BillingStore) for a listener; the answer comes on a later frame.
namespace UnityEngine.Purchasing
{
	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			BillingStore.Initialize(listener, builder.products);
		}
	}
}
