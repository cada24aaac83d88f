using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The store: chest and boost prices, the in-app products (credit packs, monthly card, special
/// offers, premium items) and their purchase through the billing store, the monthly card's daily
/// credits. The products are the catalogue GameDesign/storeProducts. It also keeps the time of the
/// special offers, the bundles and the daily specials (Update, each frame).
/// </summary>
public class StoreManager : IStoreListener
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
	public int mysteryChestCost = 150;
	public int mysteryChestBundleCost = 1200;
	public int mysteryChestBundleNumber = 10;
	public int legendaryChestCost = 500;
	public int legendaryChestBundleCost = 4000;
	public int legendaryChestBundleNumber = 10;
	public int goldChestCost = 100;
	public int goldChestBundleCost = 800;
	public int goldChestBundleNumber = 10;

	// boost bundles (credits)
	public int autoTapBundleCost = 500;
	public int rechargeAbilitiesBundleCost = 200;

	/// <summary>
	/// Daily credits of the monthly card can be claimed again from this date.
	/// </summary>
	public DateTime freeCreditsDate;
	/// <summary>
	/// Default when no monthly card runs.
	/// </summary>
	public DateTime dateOfMonthlyCardPurchase;

	// free chest and chest credits (BonusManager's timer and chest tables use them)
	private const double FreeChestWaitHours = 4;
	private const double ChestCredits = 10;

	// boosts: auto tap (minutes), ability recharge, then a timed boost that changes after each purchase
	private const int BoostNumber = 3;
	private const double AutoTapBoostMinutes = 60;
	private const double AutoTapBundleHours = 24;
	private const double RechargeAbilitiesBundleNumber = 5;
	private const double TimedBoostMinutes = 60;
	/// <summary>
	/// Percent that an active timed boost adds.
	/// </summary>
	private const double TimedBoostPercent = 100;
	private static readonly double[] boostCosts = { 100, 50, 150 };
	/// <summary>
	/// The timed boosts the store sells (those the game applies: weapon, armor, robot).
	/// </summary>
	private static readonly BonusType[] storeTimedBoosts = { BonusType.WeaponDamageTimed, BonusType.LifeBoostTimed, BonusType.MinionDamageTimed };
	private static readonly BonusType[] timedBoosts = { BonusType.GoldBoostTimed, BonusType.WeaponDamageTimed, BonusType.LifeBoostTimed, BonusType.MinionSpeedTimed, BonusType.MonsterLifeTimed, BonusType.MinionDamageTimed, BonusType.MonsterGoldTimed };
	private BonusObject[] boostObjects;

	/// <summary>
	/// A product of the catalogue.
	/// </summary>
	private class CatalogueEntry
	{
		public ProductType type;
		public int credits;
		public int vipPoints;
		public double multiplier;
		public string itemId;
	}

	private Dictionary<string, CatalogueEntry> catalogue;
	private IStoreController storeController;
	private IExtensionProvider storeExtensions;
	private bool productsInitializing;

	private StoreManager()
	{
		specialOffers = new Dictionary<string, SpecialOffer>();
		dailySpecials = new DailySpecialsManager();

		catalogue = new Dictionary<string, CatalogueEntry>();
		foreach (CSVData row in CSVLoader.LoadMultiple("GameDesign/storeProducts"))
		{
			CatalogueEntry entry = new CatalogueEntry();
			entry.type = (ProductType)Enum.Parse(typeof(ProductType), row["type"]);
			entry.credits = row.IntValue("credits");
			entry.vipPoints = row.IntValue("vipPoints");
			entry.multiplier = row.DoubleValue("multiplier");
			entry.itemId = string.IsNullOrEmpty(row["itemId"]) ? null : row["itemId"];
			catalogue[row["productKey"]] = entry;
		}

		// The special offers (GameDesign/specialOffers: how long each runs, its items as a bonus type
		// with an amount or an item id) stay inactive until UpdateSpecialOffers activates them.
		foreach (CSVData row in CSVLoader.LoadMultiple("GameDesign/specialOffers"))
		{
			SpecialOffer offer = new SpecialOffer();
			offer.storeProductId = row["productKey"];
			offer.duration = TimeSpan.FromHours(row.DoubleValue("duration_hours"));
			List<BonusObject> items = new List<BonusObject>();
			for (int i = 1; row.ContainsKey("item_" + i); i++)
			{
				BonusType type = (BonusType)Enum.Parse(typeof(BonusType), row["item_" + i]);
				string value = row["value_" + i];
				BonusObject item = new BonusObject();
				item.bonusType = type;
				item.isStaticBonus = true;
				if (type == BonusType.Object || type == BonusType.Artefact)
				{
					item.inventoryItemId = value;
				}
				else
				{
					item.bonusNumber = value.IntValue();
				}
				items.Add(item);
			}
			offer.items = items.ToArray();
			specialOffers[offer.storeProductId] = offer;
		}

		// The bundles: the table's rows are on sale (no remote config switches them on here), then
		// the remote slots, which would replace them.
		BundlesManager bundles = BundlesManager.Instance;
		bundles.LoadBundlesFromCSV();
		bundles.bundles.ForEach(bundle => bundle.isEnabled = true);
		bundles.LoadBundles();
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

	/// <summary>
	/// At boot, after the save: the free chest timer, the chest credits and the timed boost values
	/// of BonusManager, the store's boosts (the store screen shows them anew) and the billing
	/// store.
	/// </summary>
	public void Initialize()
	{
		BonusManager bonus = BonusManager.Instance;
		bonus.freeChestWaitTime = TimeSpan.FromHours(FreeChestWaitHours);
		bonus.bountyChestCreditsValue = ChestCredits;
		if (bonus.timedBonusExpiryDates == null)
		{
			bonus.timedBonusExpiryDates = new Dictionary<BonusType, DateTime>();
		}
		bonus.timedBonusValues = new Dictionary<BonusType, double>();
		foreach (BonusType type in timedBoosts)
		{
			bonus.timedBonusValues[type] = TimedBoostPercent;
		}
		GenerateBoostObjects();
		GameplayScene.Instance.inventoryScreen.storeScreen.ForceRefresh();
		InitializeProducts();
		AdCounter.Instance.Initialize();
	}

	/// <summary>
	/// Each frame: the special offers whose time has come start, the first eligible bundle starts
	/// when none runs, and the daily specials are renewed when they expire.
	/// </summary>
	public void Update()
	{
		UpdateSpecialOffers();
		BundlesManager.Instance.Update();
		dailySpecials.Update();
	}

	/// <summary>
	/// Each special offer runs once, from when its condition first holds: the starter pack once the
	/// store's tab is there, the arena pack once the arena opens, a tier pack once equipment of its
	/// tier is owned, the Christmas pack in December.
	/// </summary>
	private void UpdateSpecialOffers()
	{
		GameManager game = GameManager.Instance;
		int tier = InventoryManager.Instance.GetMaxUnlockedTierEver();
		ActivateOfferWhen(GetStarterPackOffer(), game.IsFeatureUnlocked("tabs"));
		ActivateOfferWhen(GetArenaPackOffer(), game.IsFeatureUnlocked("tournament"));
		for (int i = 2; i <= 4; i++)
		{
			ActivateOfferWhen(GetTierOffer(i), tier >= i);
		}
		ActivateOfferWhen(GetXMassOffer(), DateTime.Now.Month == 12);
	}

	private static void ActivateOfferWhen(SpecialOffer offer, bool condition)
	{
		if (condition && offer.activationDate == default(DateTime) && !offer.purchased)
		{
			offer.Activate();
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
	/// The start of the server's next day (its midnight, UTC), in local time.
	/// </summary>
	public DateTime GetNextDayDate()
	{
		return NetworkWatcher.Instance.ServerTime.Date.AddDays(1).ToLocalTime();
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

	/// <summary>
	/// How many times its price an offer is worth (shown on its panel).
	/// </summary>
	public double GetOfferMultiplier(string productKey)
	{
		return catalogue[productKey].multiplier;
	}

	/// <summary>
	/// The product that unlocks a premium item, or null when it has none.
	/// </summary>
	public string GetPremiumItemKey(string itemId)
	{
		foreach (KeyValuePair<string, CatalogueEntry> product in catalogue)
		{
			if (product.Value.itemId == itemId)
			{
				return product.Key;
			}
		}
		return null;
	}

	/// <summary>
	/// Credits of a pack; for the monthly card, its daily credits.
	/// </summary>
	public int GetCreditsAmountForCreditsPack(string productKey)
	{
		return catalogue[productKey].credits;
	}

	public int GetVipPointsAmountForCreditsPack(string productKey)
	{
		return catalogue[productKey].vipPoints;
	}

	#endregion

	#region in-app purchases

	/// <summary>
	/// Asks the billing store for the catalogue's products; productsInitialized is set when it
	/// answers.
	/// </summary>
	public void InitializeProducts()
	{
		if (productsInitialized || productsInitializing)
		{
			return;
		}

		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		foreach (KeyValuePair<string, CatalogueEntry> product in catalogue)
		{
			builder.AddProduct(product.Key, product.Value.type);
		}
		productsInitializing = true;
		UnityPurchasing.Initialize(this, builder);
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		storeController = controller;
		storeExtensions = extensions;
		productsInitializing = false;
		productsInitialized = true;
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		productsInitializing = false;
		Debug.LogWarning("[StoreManager] The store did not initialize: " + error);
	}

	/// <summary>
	/// The product of a key; its price and title once the store is initialized and has it (a
	/// restore shows the purchase window with no product: blank).
	/// </summary>
	public StoreProduct GetInAppPurchaseForKey(string productKey)
	{
		StoreProduct storeProduct = new StoreProduct();
		storeProduct.id = productKey;
		Product product = storeController != null ? storeController.products.WithID(productKey) : null;
		if (product != null)
		{
			storeProduct.localizedTitle = product.metadata.localizedTitle;
			storeProduct.formattedPrice = product.metadata.localizedPriceString;
			storeProduct.currency = product.metadata.isoCurrencyCode;
			storeProduct.price = product.metadata.localizedPrice;
		}
		return storeProduct;
	}

	/// <summary>
	/// Buys a product with real money: the purchase window shows it while the billing store answers.
	/// </summary>
	public void LaunchInAppPurchaseWithKey(string productKey, string payload)
	{
		ConfirmationWindow window = GameplayScene.Instance.confirmationWindow;
		if (!productsInitialized)
		{
			window.ShowWithTitle(Locale.GetString("ERROR").ToUpper(), Locale.GetString("STORE_NOT_INITIALIZED"), true);
			return;
		}

		Product product = storeController.products.WithID(productKey);
		if (product == null || !product.availableToPurchase)
		{
			window.ShowWithTitle(Locale.GetString("ERROR").ToUpper(), Locale.GetString("PURCHASE_FAILED"), true);
			return;
		}

		GameplayScene.Instance.creditsPurchaseWindow.ShowForProduct(productKey);
		storeController.InitiatePurchase(productKey);
	}

	/// <summary>
	/// Asks the billing store for the purchases made before (needs the network); they come back
	/// through ProcessPurchase.
	/// </summary>
	public void RestorePurchases()
	{
		if (!NetworkWatcher.Instance.hasInternet || !productsInitialized)
		{
			GameplayScene.Instance.creditsPurchaseWindow.gameObject.SetActive(false);
			GameplayScene.Instance.confirmationWindow.ShowWithTitle(Locale.GetString("ERROR").ToUpper(), Locale.GetString(productsInitialized ? "FEATURE_LOCKED_NETWORK" : "STORE_NOT_INITIALIZED"), true);
			return;
		}

		storeExtensions.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions(restored =>
		{
			GameplayScene.Instance.creditsPurchaseWindow.gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// A paid purchase: grants what the product gives.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		Product product = e.purchasedProduct;
		string productKey = product.definition.id;
		CatalogueEntry entry = catalogue[productKey];
		VipManager vip = VipManager.Instance;
		long vipPoints = entry.vipPoints;

		if (productKey == GetMonthlyCardKey())
		{
			// The daily credits are claimed in the store; a claim made today still counts.
			dateOfMonthlyCardPurchase = DateTime.Now;
			NotificationsManager.Instance.RefreshFreeCreditsNotification();
		}
		else if (specialOffers.ContainsKey(productKey))
		{
			specialOffers[productKey].Purchase();
		}
		else if (entry.itemId != null)
		{
			InventoryManager.Instance.collectInventoryObject(entry.itemId);
		}
		else if (entry.credits > 0)
		{
			int credits = (int)(entry.credits * (1 + vip.VipBonusValue(BonusType.CreditBoostPermanent) / 100));
			InventoryManager.Instance.totalCredits += credits;
			AnalyticsManager.Instance.SendCreditsPurchaseEvent(credits, productKey);
		}
		else
		{
			Bundle bundle = BundlesManager.Instance.GetBundleForProductId(productKey);
			if (bundle != null)
			{
				bundle.Purchase();
				vipPoints = bundle.vipPoints;
			}
		}

		vip.currentVipPoints += (long)(vipPoints * (1 + vip.VipBonusValue(BonusType.VipPointsBoost) / 100));
		atLeastOnePurchaseMade = true;
		AnalyticsManager.Instance.SendPurchaseEvent(GetInAppPurchaseForKey(productKey), product.receipt, product.transactionID);
		GameplayScene.Instance.creditsPurchaseWindow.gameObject.SetActive(false);
		NotificationCenter.PostNotification("shopItemsChanged");
		GameStateManager.Instance.SaveToFile();
		return PurchaseProcessingResult.Complete;
	}

	/// <summary>
	/// An unpaid or failed purchase: nothing is granted, the failure is shown.
	/// </summary>
	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		Debug.Log("[StoreManager] Purchase failed: " + (product != null ? product.definition.id : "?") + " " + reason);
		GameplayScene.Instance.creditsPurchaseWindow.gameObject.SetActive(false);
		GameplayScene.Instance.confirmationWindow.ShowWithTitle(Locale.GetString("ERROR").ToUpper(), Locale.GetString("PURCHASE_FAILED"), true);
	}

	#endregion

	#region boosts

	public int GetBoostNumber()
	{
		return BoostNumber;
	}

	public BonusObject GetCurrentBoostAtRank(int rank)
	{
		if (boostObjects == null)
		{
			GenerateBoostObjects();
		}
		return boostObjects[rank];
	}

	public double GetBoostCostAtRank(int rank)
	{
		return boostCosts[rank];
	}

	/// <summary>
	/// 0 when the boost has no bundle.
	/// </summary>
	public double GetBoostBundleCostAtRank(int rank)
	{
		switch (GetCurrentBoostAtRank(rank).bonusType)
		{
			case BonusType.AutoTapBoost:
				return autoTapBundleCost;
			case BonusType.ResetAbilityTimers:
				return rechargeAbilitiesBundleCost;
			default:
				return 0;
		}
	}

	/// <summary>
	/// Takes the credits and grants the boost: the bundle when the bonus confirmation chose it.
	/// </summary>
	public void BuyBoostAtRank(int rank)
	{
		BonusObject boost = GetCurrentBoostAtRank(rank).Clone();
		bool bundle = GameplayScene.Instance.bonusConfirmation.bundleChosen && GetBoostBundleCostAtRank(rank) > 0;
		double price = bundle ? GetBoostBundleCostAtRank(rank) : GetBoostCostAtRank(rank);
		if (InventoryManager.Instance.totalCredits < price)
		{
			return;
		}

		if (bundle)
		{
			boost.bonusNumber = boost.bonusType == BonusType.AutoTapBoost
				? GetBundleAmountForBonus(boost.bonusType) * 60
				: GetBundleAmountForBonus(boost.bonusType);
		}

		InventoryManager.Instance.totalCredits -= price;
		BonusManager.Instance.Collect(boost);
		SoundManager.Instance.PlayPurchaseWithCreditsSound();
		AnalyticsManager.Instance.SendCreditsSpendEvent((long)price, "boost", BonusManager.Instance.BonusStringFromBonusType(boost.bonusType), "Store");
		GameStateManager.Instance.SaveToFile();
	}

	/// <summary>
	/// The boosts on sale: auto tap, ability recharge, and one of the timed boosts picked anew.
	/// </summary>
	public void GenerateBoostObjects()
	{
		BonusObject autoTap = new BonusObject();
		autoTap.bonusType = BonusType.AutoTapBoost;
		autoTap.bonusNumber = AutoTapBoostMinutes;

		BonusObject recharge = new BonusObject();
		recharge.bonusType = BonusType.ResetAbilityTimers;
		recharge.bonusNumber = 1;

		BonusObject timed = new BonusObject();
		timed.bonusType = storeTimedBoosts[UnityEngine.Random.Range(0, storeTimedBoosts.Length)];
		timed.bonusDuration = TimedBoostMinutes;

		boostObjects = new BonusObject[] { autoTap, recharge, timed };
	}

	/// <summary>
	/// What a boost bundle gives: hours of auto tap, or ability recharges.
	/// </summary>
	public double GetBundleAmountForBonus(BonusType bonusType)
	{
		switch (bonusType)
		{
			case BonusType.AutoTapBoost:
				return AutoTapBundleHours;
			case BonusType.ResetAbilityTimers:
				return RechargeAbilitiesBundleNumber;
			default:
				return 0;
		}
	}

	#endregion
}
