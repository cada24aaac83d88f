using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Store panel of the active bundle: its name, description, the items a purchase gives (owned
/// ones already replaced by their fallbacks), its price and a buy button: in credits, or the store
/// product of its SKU.
/// </summary>
public class BundlePanel : MonoBehaviour
{
	public Text expirationText;
	public Text nameLabel;
	public Text descriptionLabel;
	public Text priceLabel;
	public Text vipPointsLabel;
	public RectTransform itemsRoot;
	public Button buyButton;

	private Bundle _bundle;

	void Awake()
	{
		priceLabel.transform.SetParent(buyButton.transform, false);
		buyButton.onClick.AddListener(OnBuyButton);
	}

	/// <summary>
	/// A new bundle, or force, shows it anew; otherwise only the price is brought up to date.
	/// </summary>
	public void UpdateBundlePanel(Bundle bundle, bool force = false)
	{
		if (force || bundle != _bundle)
		{
			_bundle = bundle;
			nameLabel.text = bundle.name.ToUpper();
			descriptionLabel.text = bundle.description;
			vipPointsLabel.text = bundle.vipPoints > 0 ? Locale.GetString("VIP_POINTS_AMOUNT", bundle.vipPoints).ToUpper() : string.Empty;

			foreach (Transform item in new List<Transform>(ItemTransforms()))
			{
				Destroy(item.gameObject);
			}
			List<BonusObject> items = bundle.SafeGetItems();
			for (int i = 0; i < items.Count; i++)
			{
				GameObject item = new GameObject("item" + i, typeof(RectTransform), typeof(Text));
				item.transform.SetParent(itemsRoot, false);
				item.GetComponent<Text>().text = CommonUtils.GetBonusObjectNameLocalized(items[i], true).ToUpper();
				GraphicsManager.Instance.GetBonusSpriteForType(items[i].bonusType, items[i].inventoryItemId, (RectTransform)item.transform, true);
			}
		}

		if (!string.IsNullOrEmpty(bundle.storeProductId))
		{
			StoreProduct product = StoreManager.Instance.GetInAppPurchaseForKey(bundle.storeProductId);
			priceLabel.text = StoreManager.Instance.productsInitialized && product.formattedPrice != null ? product.formattedPrice : "???";
		}
		else
		{
			priceLabel.text = CommonUtils.FormatNumber(bundle.priceCredits, true);
			priceLabel.color = InventoryManager.Instance.totalCredits >= bundle.priceCredits ? CommonUtils.ColorEnoughCredits : CommonUtils.ColorNoCredits;
		}
	}

	private IEnumerable<Transform> ItemTransforms()
	{
		for (int i = 0; i < itemsRoot.childCount; i++)
		{
			yield return itemsRoot.GetChild(i);
		}
	}

	/// <summary>
	/// Buys the bundle shown: with credits, or through the store for a SKU (its purchase then
	/// grants it).
	/// </summary>
	public void OnBuyButton()
	{
		Bundle bundle = _bundle;
		if (bundle == null || !bundle.IsActive())
		{
			return;
		}

		if (!string.IsNullOrEmpty(bundle.storeProductId))
		{
			SoundManager.Instance.PlayInterfaceTapSound();
			StoreManager.Instance.LaunchInAppPurchaseWithKey(bundle.storeProductId, string.Empty);
			return;
		}

		if (InventoryManager.Instance.totalCredits < bundle.priceCredits)
		{
			GameplayScene.Instance.notEnoughCredits.ShowWithDelegate(InventoryScreen.Instance.storeScreen.OnNotEnoughCreditsClosed);
			SoundManager.Instance.PlayInterfaceErrorSound();
			return;
		}

		InventoryManager.Instance.totalCredits -= bundle.priceCredits;
		bundle.Purchase();
		SoundManager.Instance.PlayPurchaseWithCreditsSound();
		AnalyticsManager.Instance.SendCreditsSpendEvent(bundle.priceCredits, "bundle", bundle.bundleId, "Store");
		GameStateManager.Instance.SaveToFile();
	}
}
