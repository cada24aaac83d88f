using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks before buying a bonus (boost, charge...) for credits, one or a bundle; when not
/// purchasable it only shows the bonus (OK button). The handler reads bundleChosen.
/// </summary>
public class BonusConfirmation : ConfirmationWindow
{
	public Text price;
	public Text bundlePrice;
	public GameObject priceRoot;
	public GameObject bundleButton;

	public bool bundleChosen;

	public void ShowForBonusObject(BonusObject bonusObject, double price, double priceBundle, Action<bool> handler, bool purchasable = true)
	{
		bundleChosen = false;
		textTitle.text = CommonUtils.GetBonusObjectNameLocalized(bonusObject, true).ToUpper();
		this.price.text = price.ToString("F0");
		bundlePrice.text = priceBundle.ToString("F0");
		priceRoot.SetActive(purchasable);
		bundleButton.SetActive(purchasable && priceBundle > 0);
		buttonOK.gameObject.SetActive(!purchasable);
		buttonYES.gameObject.SetActive(purchasable);
		buttonNO.gameObject.SetActive(purchasable);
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
