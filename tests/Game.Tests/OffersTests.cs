/*
 * Drives offers and ads through the store and daily ads windows and reads the managers' state
 * after each click. OpenStore starts an online game in a fresh folder with the given level and
 * credits and opens the chest screen; OpenDailyAds does the same at the daily ads unlock level and
 * opens their window. Both return the folder so a test can restart from it. The class belongs to
 * the Engine collection, so xUnit does not run its tests in parallel with other classes in that
 * collection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Facebook.Unity;
using Logic;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>
/// Offers and ads, played through the scene as the host drives it: special offers, bundles, daily
/// specials, the daily ads (through the ad network stand-in) and the ad views report.
/// </summary>
[Collection("Engine")]
public class OffersTests
{
	[Fact]
	public void AnOfferStartingWhileTheStoreIsOpenShows_ItsPurchaseIsRefusedUnpaid()
	{
		OpenStore(0, 1);
		// The products must be initialized before the level change starts the offer.
		Until(() => StoreManager.Instance.productsInitialized);
		// The store's tab arrives (level 3): the starter pack starts, its panel shows.
		GameManager.Instance.maxBountyLevelReached = 3;
		Engine.Advance(0.5f);
		SpecialOffer offer = StoreManager.Instance.GetStarterPackOffer();
		Assert.True(offer.IsActive());
		// Starting the offer while the store is open must log no store screen error.
		Assert.DoesNotContain(Engine.Errors, error => error.Contains("StoreScreen"));

		HostCommands.Execute("click StarterOffer(Clone)/infoButton");
		// The purchase is refused without payment: the offer stays unpurchased and the failure
		// message is shown.
		HostCommands.Execute("click StarterOffer(Clone)/buyButton");
		Engine.Tick();
		Assert.False(offer.purchased);
		Assert.Equal(Locale.GetString("PURCHASE_FAILED"), GameplayScene.Instance.confirmationWindow.textContents.text);
		HostCommands.Execute("ConfirmationWindow.OnOKButton");
		// Leaving the offer panel must then show the limited offer prompt and mark it shown.
		HostCommands.Execute("click StarterOffer(Clone)/backButton");
		Engine.Tick();
		Assert.Equal(Locale.GetString("LIMITED_OFFER_STORE"), GameplayScene.Instance.confirmationWindow.textContents.text);
		Assert.True(offer.promptShown);
	}

	[Fact]
	public void ABundleBoughtWithCreditsGrantsItsItemsAndCountsThePurchase()
	{
		OpenStore(1000, 1);
		Bundle bundle = BundlesManager.Instance.GetActiveBundle();
		Assert.Equal("welcome", bundle.bundleId);
		int skillPoints = InventoryManager.Instance.skillPoints;

		HostCommands.Execute("click Bundle(Clone)/buyButton");
		// One purchase takes the bundle's credit price, counts one purchase, adds 3 skill points,
		// sets the auto tap boost for about a day and opens the chest screen.
		Assert.Equal(1000 - bundle.priceCredits, (double)InventoryManager.Instance.totalCredits);
		Assert.Equal(1, bundle.nbPurchases);
		Assert.Equal(skillPoints + 3, InventoryManager.Instance.skillPoints);
		Assert.True(InventoryManager.Instance.autoTapBoostExpiryDate > DateTime.Now.AddHours(23));
		Assert.True(GameplayScene.Instance.openMysteryChestScreen.gameObject.activeSelf);

		// Its second purchase is its last.
		HostCommands.Execute("click Bundle(Clone)/buyButton");
		Assert.Equal(2, bundle.nbPurchases);
		// After the second purchase the bundle must be inactive and no bundle active.
		Assert.False(bundle.IsActive());
		Assert.Null(BundlesManager.Instance.GetActiveBundle());
	}

	[Fact]
	public void ATableBundleWithAnUnknownItemAndAnArtefactStartsAndIsBought()
	{
		OpenStore(1000, 1);
		BundlesManager bundles = BundlesManager.Instance;
		Bundle welcome = bundles.GetBundleForBundleId("welcome");
		// The welcome bundle is spent to its maximum so it cannot be the active one.
		welcome.nbPurchases = welcome.maxPurchases;
		// A row of the bundles table whose first item type the game does not know.
		string root = TestGame.NewDataFolder();
		Directory.CreateDirectory(Path.Combine(root, "GameDesign"));
		// The real bundles table's first line is kept as the header, followed by this one row.
		File.WriteAllText(Path.Combine(root, "GameDesign", "bundles.csv"), File.ReadLines(Path.Combine(TestGame.ResourcesRoot, "GameDesign", "bundles.csv")).First()
			+ "\nrelics,welcome,24,relic,1,mystery_chest,1,artefact,damage_artefact,100,,0,1,0,0,0,0,0\n");
		// The resources root points at the new folder only while the table loads, then is set
		// back.
		Engine.ResourcesRoot = root;
		bundles.LoadBundlesFromCSV();
		Engine.ResourcesRoot = TestGame.ResourcesRoot;
		Bundle bundle = bundles.GetBundleForBundleId("relics");
		// The loaded bundle is switched on by hand; after half a second it must be the active one,
		// and buying it must unlock damage_artefact.
		bundle.isEnabled = true;

		Engine.Advance(0.5f);
		Assert.Same(bundle, bundles.GetActiveBundle());
		HostCommands.Execute("click Bundle(Clone)/buyButton");
		Assert.Equal(1, bundle.nbPurchases);
		Assert.True(InventoryManager.Instance.artefactsDictionary["damage_artefact"].IsUnlocked);
		Assert.True(GameplayScene.Instance.openMysteryChestScreen.gameObject.activeSelf);
	}

	[Fact]
	public void ADailySpecialIsBoughtWithCredits()
	{
		OpenStore(5000, 1);
		// The second slot is a progression offer (boost, gems, charges...).
		DailySpecialsManager specials = StoreManager.Instance.dailySpecials;
		BonusObject offer = specials.GetOffer(1);
		// Offer and price are read before buying, so the credits can be checked: 5000 less the
		// price.
		double price = specials.GetOfferPrice(1);

		HostCommands.Execute("click dailySpecialsPanel/special1");
		HostCommands.Execute("BonusConfirmation.OnYESButton");
		Assert.True(offer.isCollected);
		Assert.Equal(5000 - price, (double)InventoryManager.Instance.totalCredits);
		// The label updates later, so Until waits for it to end with the purchased text.
		Until(() => GameplayScene.Instance.inventoryScreen.storeScreen.dailySpecialsPanel.offerLabels[1].text.EndsWith(Locale.GetString("PURCHASED")));
	}

	[Fact]
	public void AnAdWatchedStacksTheDailyBonus_KeptOverARestart()
	{
		string data = OpenDailyAds();
		DailyAdsManager ads = DailyAdsManager.Instance;
		BonusType bonus = ads.currentDailyBonus;
		HostCommands.Execute("click ad0/watch");
		// Each ad adds 30 minutes: the expiry must fall 29 to 30 minutes ahead after one ad and 59
		// to 60 after two.
		Assert.InRange(BonusManager.Instance.GetExpirationTime(bonus), DateTime.Now.AddMinutes(29), DateTime.Now.AddMinutes(30));
		HostCommands.Execute("click ad1/watch");
		Assert.InRange(BonusManager.Instance.GetExpirationTime(bonus), DateTime.Now.AddMinutes(59), DateTime.Now.AddMinutes(60));
		Assert.Equal(2, ads.adsWatched);

		// Saved and restarted from the folder, the bonus type and the count of 2 must come back.
		GameStateManager.Instance.SaveToFile();
		Engine.Pause(true);
		TestGame.Start(data);
		Assert.Equal(bonus, DailyAdsManager.Instance.currentDailyBonus);
		Assert.Equal(2, DailyAdsManager.Instance.adsWatched);
	}

	[Fact]
	public void ATamperedClockRefusesAnAd()
	{
		OpenDailyAds();
		// Server time two hours ahead of the device clock must refuse the ad, count nothing and
		// show the tampered message.
		NetworkWatcher.Instance.SetServerTime(DateTime.UtcNow.AddHours(2).ToString("yyyy_MM_dd_HH_mm_ss"));
		HostCommands.Execute("click ad0/watch");
		Engine.Tick();
		Assert.Equal(0, DailyAdsManager.Instance.adsWatched);
		Assert.Equal(Locale.GetString("FEATURE_LOCKED_TAMPERED"), GameplayScene.Instance.confirmationWindow.textContents.text);
	}

	[Fact]
	public void TheAdViewsAreReportedOncePastTheLimit()
	{
		OpenDailyAds();
		// Reports are counted as LogPurchase calls recorded in FB.Sent.
		Func<int> reports = () => FB.Sent.Count(call => call.Method == "LogPurchase");
		int before = reports();
		// Worked example: with a limit of 5 the loop clicks 4 times and sends nothing; the next
		// two clicks reach and pass the limit, and together must send exactly one report, leaving
		// 6 ads watched.
		for (int i = 1; i < AdCounter.Instance.adLimit; i++)
		{
			HostCommands.Execute("click changeBoostParent");
		}
		Assert.Equal(before, reports());
		HostCommands.Execute("click changeBoostParent");
		HostCommands.Execute("click changeBoostParent");
		Assert.Equal(before + 1, reports());
		Assert.Equal(AdCounter.Instance.adLimit + 1, AdCounter.Instance.adsWatched);
	}

	/// <summary>
	/// A new game online at this level, with this many credits and the store open.
	/// </summary>
	static string OpenStore(double credits, int level)
	{
		string data = TestGame.NewDataFolder();
		TestGame.Start(data);
		// The connection is awaited before the level and credits are set and the chest screen is
		// opened.
		Until(() => NetworkWatcher.Instance.hasInternet);
		GameManager.Instance.maxBountyLevelReached = level;
		InventoryManager.Instance.totalCredits = credits;
		HostCommands.Execute("InventoryScreen.OnShowChestScreen");
		return data;
	}

	/// <summary>
	/// A new game online at the daily ads' level, their window open.
	/// </summary>
	static string OpenDailyAds()
	{
		string data = TestGame.NewDataFolder();
		TestGame.Start(data);
		Until(() => NetworkWatcher.Instance.hasInternet);
		GameManager.Instance.maxBountyLevelReached = GameManager.Instance.GetFeatureUnlockLevel("dailyAds");
		HostCommands.Execute("click dailyAdsButton");
		return data;
	}
}
