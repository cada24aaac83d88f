using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Store panel showing the daily special offers: one row a slot (the offer and its price, or that
/// it was bought; a tap asks to buy it), the time until they are renewed, and a button that
/// renews them at once for credits.
/// </summary>
public class DailySpecialsPanel : MonoBehaviour
{
	public Text[] offerLabels;
	public Text timerLabel;
	public Text refreshCostLabel;

	private int _timerSeconds = -1;

	public void Refresh()
	{
		DailySpecialsManager specials = StoreManager.Instance.dailySpecials;
		for (int i = 0; i < offerLabels.Length; i++)
		{
			BonusObject offer = i < specials.offerBonusObjects.Length ? specials.GetOffer(i) : null;
			offerLabels[i].transform.parent.gameObject.SetActive(offer != null);
			if (offer == null)
			{
				continue;
			}

			string name = CommonUtils.GetBonusObjectNameLocalized(offer, true).ToUpper();
			string price = offer.isCollected ? Locale.GetString("PURCHASED") : CommonUtils.FormatNumber(specials.GetOfferPrice(i), true);
			offerLabels[i].text = name + " - " + price;
		}
		refreshCostLabel.text = CommonUtils.FormatNumber(specials.offerRefreshCreditCost, true);
	}

	void OnEnable()
	{
		Refresh();
	}

	void Update()
	{
		TimeSpan timeLeft = StoreManager.Instance.dailySpecials.offerExpiryDate - DateTime.Now;
		if (timeLeft.Seconds != _timerSeconds)
		{
			_timerSeconds = timeLeft.Seconds;
			timerLabel.text = CommonUtils.StringFromTimeInterval(timeLeft);
			// A bought offer shows as bought by the next second.
			Refresh();
		}
	}

	/// <summary>
	/// New offers at once, for their refresh price in credits.
	/// </summary>
	public void OnRefreshButton()
	{
		DailySpecialsManager specials = StoreManager.Instance.dailySpecials;
		if (InventoryManager.Instance.totalCredits < specials.offerRefreshCreditCost)
		{
			GameplayScene.Instance.notEnoughCredits.ShowWithDelegate(InventoryScreen.Instance.storeScreen.OnNotEnoughCreditsClosed);
			SoundManager.Instance.PlayInterfaceErrorSound();
			return;
		}

		InventoryManager.Instance.totalCredits -= specials.offerRefreshCreditCost;
		specials.GenerateOffers();
		SoundManager.Instance.PlayPurchaseWithCreditsSound();
		AnalyticsManager.Instance.SendCreditsSpendEvent(specials.offerRefreshCreditCost, "offer_refresh", "dailySpecials", "Store");
		GameStateManager.Instance.SaveToFile();
	}
}
