using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks before buying a chest from the store, one or a bundle. The handler gets the choice and
/// reads bundleChosen to know which.
/// </summary>
public class ChestConfirmation : ConfirmationWindow
{
	public Text price;
	public Text bundlePrice;
	public Text bundleNumber;

	public bool bundleChosen;

	public void Show(Action<bool> handler, BonusType chestType = BonusType.GoldChest)
	{
		StoreManager store = StoreManager.Instance;
		int cost;
		int bundleCost;
		int bundleCount;
		switch (chestType)
		{
		case BonusType.MysteryChest:
			cost = store.mysteryChestCost;
			bundleCost = store.mysteryChestBundleCost;
			bundleCount = store.mysteryChestBundleNumber;
			break;
		case BonusType.LegendaryChest:
			cost = store.legendaryChestCost;
			bundleCost = store.legendaryChestBundleCost;
			bundleCount = store.legendaryChestBundleNumber;
			break;
		default:
			cost = store.goldChestCost;
			bundleCost = store.goldChestBundleCost;
			bundleCount = store.goldChestBundleNumber;
			break;
		}

		bundleChosen = false;
		textTitle.text = CommonUtils.GetBonusObjectDescription(chestType, 0, null).ToUpper();
		price.text = cost.ToString();
		bundlePrice.text = bundleCost.ToString();
		bundleNumber.text = "x" + bundleCount;
		ShowWithDelegate(handler);
	}

	/// <summary>
	/// Buys the bundle: YES with bundleChosen set.
	/// </summary>
	public void OnBundleButton()
	{
		if (_animInProgress)
			return;

		bundleChosen = true;
		OnYESButton();
	}
}
