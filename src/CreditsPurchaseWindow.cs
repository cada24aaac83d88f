/*
 * Opens the purchase window for a store product or for a restore, showing the pack name and a
 * product picture. The picture is replaced by destroying the first child of imageRoot and asking
 * GraphicsManager to place the product sprite there. Destroy is deferred until the end of the
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsPurchaseWindow : ModalWindow
{
	public Text packName;

	public RectTransform imageRoot;

	public void ShowForProduct(string productKey)
	{
		gameObject.SetActive(true);
		StoreProduct product = StoreManager.Instance.GetInAppPurchaseForKey(productKey);
		packName.text = product.localizedTitle;

		// Set product picture
		if (imageRoot.transform.childCount > 0)
		{
			Destroy(imageRoot.transform.GetChild(0).gameObject);
		}

		GraphicsManager.Instance.GetStoreProductSprite(productKey, imageRoot);
	}

	public void ShowForRestore(){
		gameObject.SetActive(true);
		// A restore has no single product, so the name is blank and the picture uses the
		// "creditpack0" product.
		packName.text = string.Empty;
		
		// Set product picture
		if (imageRoot.transform.childCount > 0)
		{
			Destroy(imageRoot.transform.GetChild(0).gameObject);
		}
		
		GraphicsManager.Instance.GetStoreProductSprite("creditpack0", imageRoot);

	}
}
