using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Store panel of the monthly card: its price while none runs, else the days left and whether
/// today's credits can be claimed.
/// </summary>
public class DailyCreditsPanel : MonoBehaviour
{
	/// <summary>
	/// Product bought by the card's buy button; null means the default monthly card.
	/// </summary>
	public string offerSKU;

	public Text statusLabel;

	public void Refresh()
	{
		StoreManager store = StoreManager.Instance;
		string cardKey = offerSKU ?? store.GetMonthlyCardKey();
		int daysLeft = store.DaysLeftFromMonthlyCard;
		if (daysLeft <= 0)
		{
			StoreProduct product = store.GetInAppPurchaseForKey(cardKey);
			string price = store.productsInitialized && product.formattedPrice != null ? product.formattedPrice : "???";
			statusLabel.text = Locale.GetString("MONTHLY_CARD_OFFER", store.GetCreditsAmountForCreditsPack(cardKey), price).ToUpper();
		}
		else if (store.FreeCreditsAvailable)
		{
			statusLabel.text = Locale.GetString("MONTHLY_CARD_READY", daysLeft).ToUpper();
		}
		else
		{
			statusLabel.text = Locale.GetString("MONTHLY_CARD_WAIT", daysLeft, CommonUtils.StringFromTimeInterval(store.freeCreditsDate - DateTime.Now)).ToUpper();
		}
	}
}
