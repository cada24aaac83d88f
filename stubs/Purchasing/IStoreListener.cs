// Stand-in for Unity IAP's store interfaces (UnityEngine.Purchasing; not available here): the listener the
// game implements, the controller and the extensions the store hands back once initialised.
using System;

namespace UnityEngine.Purchasing
{
	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}

	public interface IStoreExtension
	{
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IGooglePlayStoreExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}
}
