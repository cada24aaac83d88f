// Stand-in for the enums of Unity IAP (UnityEngine.Purchasing; the Unity engine and its billing are not
// available here): only the values that the game and the billing store stand-in use.
namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
		NonConsumable
	}

	public enum PurchaseProcessingResult
	{
		Complete
	}

	public enum PurchaseFailureReason
	{
		ProductUnavailable,
		PaymentDeclined
	}

	public enum InitializationFailureReason
	{
		NoProductsAvailable
	}
}
