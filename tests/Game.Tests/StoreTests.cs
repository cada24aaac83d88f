/*
 * Exercises the store screen through host commands. Every test starts with OpenStore, which boots
 * a fresh game in a new data folder, waits for the network when online, sets the credits and opens
 * the chest screen. Chest tests read the rolled contents from OpenChestScreen's private
 * currentChest before collecting, so totals can be compared with what the chest held. Real-money
 * tests wrap the purchase in Paid, which lets BillingStore pay for one call and one tick and then
 * turns it off in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Logic;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static TestGame;

/// <summary>
/// The store, played through the scene as the host drives it: chests, boosts, real-money packs
/// (through the billing store stand-in, which pays only when a test says so), the monthly card.
/// </summary>
[Collection("Engine")]
public class StoreTests
{
	[Fact]
	public void TheFreeChestOpensOnceAndItsTimerRestarts()
	{
		OpenStore(0);
		BonusManager bonus = BonusManager.Instance;
		// A date one second ago makes the free chest due, and Until waits for the manager to
		// notice.
		bonus.freeChestDate = DateTime.Now.AddSeconds(-1);
		Until(() => bonus.freeChestAvailable);
		double gold = InventoryManager.Instance.totalGold;

		HostCommands.Execute("StoreScreen.OnFreeChestPressed");
		List<BonusObject> items = OpenedChestItems(GameplayScene.Instance.openFreeChestScreen);
		Collect(GameplayScene.Instance.openFreeChestScreen);

		Assert.All(items, item => Assert.True(item.isCollected));
		// The total must grow by at least the sum of the chest's gold items.
		Assert.True(InventoryManager.Instance.totalGold >= gold + items.Where(x => x.bonusType == BonusType.Gold).Sum(x => x.bonusNumber));
		Assert.False(bonus.freeChestAvailable);
		// The next free chest falls four hours after opening, and the one-minute window absorbs
		// the test's own run time.
		Assert.InRange(bonus.freeChestDate, DateTime.Now.AddHours(4).AddMinutes(-1), DateTime.Now.AddHours(4));
		// A second press right away opens nothing.
		HostCommands.Execute("StoreScreen.OnFreeChestPressed");
		Assert.False(GameplayScene.Instance.openFreeChestScreen.gameObject.activeSelf);
	}

	[Fact]
	public void ACreditsChestPurchaseSpendsCreditsAndAddsItsItems()
	{
		OpenStore(1000);
		Assert.Contains("creditsText: 1,000", HostCommands.Execute("show"));
		HostCommands.Execute("StoreScreen.OnMysteryChestPressed");
		HostCommands.Execute("ChestConfirmation.OnYESButton");

		// The chest's cost is taken from the 1000 credits, and the credits label shows the new
		// formatted total.
		Assert.Equal(1000 - StoreManager.Instance.mysteryChestCost, (double)InventoryManager.Instance.totalCredits);
		Assert.Contains("creditsText: " + CommonUtils.FormatNumber(1000 - StoreManager.Instance.mysteryChestCost), HostCommands.Execute("show"));
		OpenChestScreen screen = GameplayScene.Instance.openMysteryChestScreen;
		List<BonusObject> items = OpenedChestItems(screen);
		// Its first slot is equipment, which flies to the inventory (as gems do) before it counts.
		UpgradableObject equipment = (UpgradableObject)InventoryManager.Instance.GetInventoryItem(items[0].inventoryItemId);
		int owned = Owned(equipment);
		Collect(screen);

		// Equipment counts only after its flight, so the test waits for the owned count to rise,
		// and object and gem items are left out of the collected check.
		Until(() => Owned(equipment) > owned);
		Assert.All(items.Where(x => x.bonusType != BonusType.Object && x.bonusType != BonusType.Gem), item => Assert.True(item.isCollected));
		Assert.Equal(0, InventoryManager.Instance.mysteryChestNumber);
	}

	[Fact]
	public void TooFewCreditsRefuseAChest()
	{
		OpenStore(0);
		// The credits are one short of the legendary chest's price.
		InventoryManager.Instance.totalCredits = StoreManager.Instance.legendaryChestCost - 1;
		HostCommands.Execute("StoreScreen.OnLegendaryChestPressed");
		HostCommands.Execute("ChestConfirmation.OnYESButton");

		Assert.True(GameplayScene.Instance.notEnoughCredits.gameObject.activeSelf);
		Assert.False(GameplayScene.Instance.openLegendaryChestScreen.gameObject.activeSelf);
		Assert.Equal(StoreManager.Instance.legendaryChestCost - 1, (double)InventoryManager.Instance.totalCredits);
		Assert.Equal(0, InventoryManager.Instance.legendaryChestNumber);
	}

	[Fact]
	public void ABoostPurchaseActivatesItUntilExpiry_KeptOverARestart()
	{
		string data = OpenStore(1000);
		// Rank 2's boost type is read before buying so that exact bonus can be checked.
		BonusType boost = StoreManager.Instance.GetCurrentBoostAtRank(2).bonusType;
		HostCommands.Execute("StoreScreen.OnBuyBoostPressed 2");
		HostCommands.Execute("BonusConfirmation.OnYESButton");

		Assert.True(BonusManager.Instance.IsTimedBonusActive(boost));
		Assert.Equal(1000 - StoreManager.Instance.GetBoostCostAtRank(2), (double)InventoryManager.Instance.totalCredits);
		// Pausing the engine and starting from the same folder shows the boost was saved.
		Engine.Pause(true);
		TestGame.Start(data);
		Assert.True(BonusManager.Instance.IsTimedBonusActive(boost));

		// Its hour is over.
		BonusManager.Instance.timedBonusExpiryDates[boost] = DateTime.Now.AddSeconds(-1);
		// One tick past the expiry ends the boost and removes its expiry entry.
		Engine.Tick();
		Assert.False(BonusManager.Instance.IsTimedBonusActive(boost));
		Assert.False(BonusManager.Instance.timedBonusExpiryDates.ContainsKey(boost));
	}

	[Fact]
	public void ATimedBoostIsRefusedOffline()
	{
		// Offline, the timed boost is refused with no credits spent, and the window explains that
		// it needs the network.
		OpenStore(1000, false);
		BonusType boost = StoreManager.Instance.GetCurrentBoostAtRank(2).bonusType;
		HostCommands.Execute("StoreScreen.OnBuyBoostPressed 2");
		HostCommands.Execute("BonusConfirmation.OnYESButton");

		Assert.False(BonusManager.Instance.IsTimedBonusActive(boost));
		Assert.Equal(1000, (double)InventoryManager.Instance.totalCredits);
		Assert.Equal(Locale.GetString("FEATURE_LOCKED_NETWORK"), GameplayScene.Instance.confirmationWindow.textContents.text);
	}

	[Fact]
	public void ACreditPackIsRefusedUnpaid_AndGrantsCreditsAndVipPointsWhenPaid()
	{
		OpenStore(0);
		// The products must be loaded before a pack button can start a purchase.
		Until(() => StoreManager.Instance.productsInitialized);
		HostCommands.Execute("click creditpack1");
		// Without Paid the billing store refuses, so no credits arrive and a failure message
		// shows.
		Engine.Tick();
		Assert.Equal(0, (double)InventoryManager.Instance.totalCredits);
		Assert.Equal(Locale.GetString("PURCHASE_FAILED"), GameplayScene.Instance.confirmationWindow.textContents.text);
		HostCommands.Execute("ConfirmationWindow.OnOKButton");

		Paid(() => HostCommands.Execute("click creditpack1"));
		Assert.Equal(StoreManager.Instance.GetCreditsAmountForCreditsPack("creditpack1"), (double)InventoryManager.Instance.totalCredits);
		Assert.Equal(StoreManager.Instance.GetVipPointsAmountForCreditsPack("creditpack1"), VipManager.Instance.currentVipPoints);
		Assert.True(StoreManager.Instance.atLeastOnePurchaseMade);
	}

	[Fact]
	public void TheMonthlyCardsDailyCreditsComeOnceADay()
	{
		OpenStore(0);
		Until(() => StoreManager.Instance.productsInitialized);
		Paid(() => HostCommands.Execute("StoreScreen.OnBuyMonthlyCardPressed"));
		Assert.Equal(30, StoreManager.Instance.DaysLeftFromMonthlyCard);
		int daily = StoreManager.Instance.GetCreditsAmountForCreditsPack("monthlycard");

		// Two claims on the same day pay once, and the next claim date becomes midnight tomorrow.
		HostCommands.Execute("StoreScreen.OnGetDailyCredits");
		HostCommands.Execute("StoreScreen.OnGetDailyCredits");
		Assert.Equal(daily, (double)InventoryManager.Instance.totalCredits);
		Assert.Equal(DateTime.Today.AddDays(1), StoreManager.Instance.freeCreditsDate);

		// The next day.
		StoreManager.Instance.freeCreditsDate = DateTime.Now;
		// Moving the claim date to now makes a new day, and a second day's credits arrive (2 ×
		// daily).
		HostCommands.Execute("StoreScreen.OnGetDailyCredits");
		Assert.Equal(2 * daily, (double)InventoryManager.Instance.totalCredits);
	}

	/// <summary>
	/// A new game, online (the server answered) or not, with this many credits and the store open.
	/// </summary>
	static string OpenStore(double credits, bool online = true)
	{
		string data = TestGame.NewDataFolder();
		TestGame.Start(data, online);
		if (online)
		{
			// Waiting for hasInternet lets purchases that need the network see it.
			Until(() => NetworkWatcher.Instance.hasInternet);
		}
		InventoryManager.Instance.totalCredits = credits;
		HostCommands.Execute("InventoryScreen.OnShowChestScreen");
		return data;
	}

	/// <summary>
	/// The purchase, with the billing store paying, until it answered.
	/// </summary>
	static void Paid(Action purchase)
	{
		// PayForTests is static, so the finally resets it even when the purchase throws, and later
		// purchases stay unpaid.
		BillingStore.PayForTests = true;
		try
		{
			purchase();
			// One tick lets the billing store's answer reach the game.
			Engine.Tick();
		}
		finally
		{
			BillingStore.PayForTests = false;
		}
	}

	static int Owned(UpgradableObject item)
	{
		// A locked item counts 0 and an unlocked one counts 1 plus its level, so any unlock or
		// level-up raises the count: unlocking gives 1, and reaching level 2 gives 3.
		return item.IsUnlocked ? 1 + item.currentLevel : 0;
	}

	static List<BonusObject> OpenedChestItems(OpenChestScreen screen)
	{
		Assert.True(screen.gameObject.activeSelf);
		// currentChest is private and is read by reflection. The list is copied, but the items
		// inside it are the chest's own objects.
		Chest chest = (Chest)typeof(OpenChestScreen).GetField("currentChest", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screen);
		return new List<BonusObject>(chest.chestItems);
	}

	/// <summary>
	/// Taps the open chest screen, after its opening, until it closes.
	/// </summary>
	static void Collect(OpenChestScreen screen)
	{
		// The tap is sent only after the opening finishes, and that single tap must close the
		// screen.
		Until(() => screen.chestOpen);
		HostCommands.Execute("OpenChestScreen.OnTap");
		Assert.False(screen.gameObject.activeSelf);
	}
}
