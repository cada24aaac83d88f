using System;
using System.Collections.Generic;

/// <summary>
/// The store: chest and boost prices, the in-app products (credit packs, monthly card, special
/// offers, premium items) and their purchase, the monthly card's daily credits.
/// </summary>
public class StoreManager
{
	private static StoreManager _instance;

	/// <summary>
	/// Days of daily credits a monthly card gives, purchase day included.
	/// </summary>
	private const int MonthlyCardDays = 30;

	public bool productsInitialized;
	public bool atLeastOnePurchaseMade;
	/// <summary>
	/// Mutes analytics for this player.
	/// </summary>
	public bool funnyPlayer;

	public Dictionary<string, SpecialOffer> specialOffers;
	public DailySpecialsManager dailySpecials;

	// chests (credits)
	public int mysteryChestCost;
	public int mysteryChestBundleCost;
	public int mysteryChestBundleNumber;
	public int legendaryChestCost;
	public int legendaryChestBundleCost;
	public int legendaryChestBundleNumber;
	public int goldChestCost;
	public int goldChestBundleCost;
	public int goldChestChestBundleNumber;

	// boost bundles (credits)
	public int autoTapBundleCost;
	public int rechargeAbilitiesBundleCost;

	/// <summary>
	/// Daily credits of the monthly card can be claimed again from this date.
	/// </summary>
	public DateTime freeCreditsDate;
	/// <summary>
	/// Default when no monthly card runs.
	/// </summary>
	public DateTime dateOfMonthlyCardPurchase;

	private StoreManager()
	{
		specialOffers = new Dictionary<string, SpecialOffer>();
		dailySpecials = new DailySpecialsManager();
	}

	public static StoreManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new StoreManager();
			}

			return _instance;
		}
	}

	#region monthly card

	/// <summary>
	/// 30 on the purchase day, 1 on the last day, 0 without a card.
	/// </summary>
	public int DaysLeftFromMonthlyCard
	{
		get
		{
			if (dateOfMonthlyCardPurchase == default(DateTime))
			{
				return 0;
			}

			int daysUsed = (DateTime.Today - dateOfMonthlyCardPurchase.Date).Days;
			return Math.Max(0, MonthlyCardDays - daysUsed);
		}
	}

	public bool FreeCreditsAvailable
	{
		get { return DateTime.Now >= freeCreditsDate; }
	}

	/// <summary>
	/// Midnight starting tomorrow.
	/// </summary>
	public DateTime GetNextDayDate()
	{
		return DateTime.Today.AddDays(1);
	}

	#endregion

	#region product keys and offers

	public string GetStarterPackKey()
	{
		return "starterpack";
	}

	public string GetArenaPackKey()
	{
		return "arenapack";
	}

	public string GetTierPackKey(int tier)
	{
		return "tierpack" + tier;
	}

	public string GetXmassPackKey()
	{
		return "xmasspack";
	}

	public string GetMonthlyCardKey()
	{
		return "monthlycard";
	}

	public SpecialOffer GetStarterPackOffer()
	{
		return specialOffers[GetStarterPackKey()];
	}

	public SpecialOffer GetArenaPackOffer()
	{
		return specialOffers[GetArenaPackKey()];
	}

	public SpecialOffer GetTierOffer(int tier)
	{
		return specialOffers[GetTierPackKey(tier)];
	}

	public SpecialOffer GetXMassOffer()
	{
		return specialOffers[GetXmassPackKey()];
	}

	public BonusObject[] GetSpecialOfferObjects(string productKey)
	{
		return specialOffers[productKey].items;
	}

	public double GetOfferMultiplier(string productKey)
	{
		throw new NotImplementedException("store");
	}

	/// <summary>
	/// The product that unlocks a premium item, or null when it has none.
	/// </summary>
	public string GetPremiumItemKey(string itemId)
	{
		throw new NotImplementedException("store");
	}

	public int GetCreditsAmountForCreditsPack(string productKey)
	{
		throw new NotImplementedException("store");
	}

	public int GetVipPointsAmountForCreditsPack(string productKey)
	{
		throw new NotImplementedException("store");
	}

	#endregion

	#region in-app purchases

	public void InitializeProducts()
	{
		throw new NotImplementedException("store");
	}

	public StoreProduct GetInAppPurchaseForKey(string productKey)
	{
		throw new NotImplementedException("store");
	}

	public void LaunchInAppPurchaseWithKey(string productKey, string payload)
	{
		throw new NotImplementedException("store");
	}

	public void RestorePurchases()
	{
		throw new NotImplementedException("store");
	}

	#endregion

	#region boosts

	public int GetBoostNumber()
	{
		throw new NotImplementedException("store");
	}

	public BonusObject GetCurrentBoostAtRank(int rank)
	{
		throw new NotImplementedException("store");
	}

	public double GetBoostCostAtRank(int rank)
	{
		throw new NotImplementedException("store");
	}

	public double GetBoostBundleCostAtRank(int rank)
	{
		throw new NotImplementedException("store");
	}

	/// <summary>
	/// Takes the credits and grants the boost.
	/// </summary>
	public void BuyBoostAtRank(int rank)
	{
		throw new NotImplementedException("store");
	}

	public void GenerateBoostObjects()
	{
		throw new NotImplementedException("store");
	}

	public double GetBundleAmountForBonus(BonusType bonusType)
	{
		throw new NotImplementedException("store");
	}

	#endregion
}
