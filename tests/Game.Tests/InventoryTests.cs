/*
 * Drives the inventory screen through host commands and checks the state each tap leaves in
 * InventoryManager.Instance, which the Inventory shortcut reads. Most tests begin with
 * StartWithTabs, which starts a game, raises the highest level reached to 10, accepts the consent
 * screen and returns the screen singleton. The tests then click buttons and list entries by name,
 * collect items by id, and compare levels, gold, credits, energy and gem stacks against the
 * numbers they set before the first click. Drag replays a begin, move and end pointer sequence on
 * a gem cell and, by default, waits a second for what the drop starts.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// The inventory as the player reaches it from the tab bar: tabs, the item panel and its
/// upgrades, equipping, gems and fusing, artefacts.
/// </summary>
public class InventoryTests
{
	/// <summary>
	/// The getter reads the singleton on every access, so it follows whichever manager the latest
	/// game start created, including after the restart in the last test.
	/// </summary>
	static InventoryManager Inventory
	{
		get { return InventoryManager.Instance; }
	}

	/// <summary>
	/// A new game past the level that opens the tabs (and fusing), consent given.
	/// </summary>
	static InventoryScreen StartWithTabs()
	{
		TestGame.Start();
		// Level 10 is set after the start; the tab and fusing tests click tabs right after this
		// returns and rely on it.
		GameManager.Instance.maxBountyLevelReached = 10;
		HostCommands.Execute("GDPRScreen.OnAccept");
		return InventoryScreen.Instance;
	}

	static string[] EntryNames(InventoryScrollView list)
	{
		// Entries are sorted by sibling index, so the names come out in the order the list shows
		// them, not the order GetInventoryEntries returns them.
		return list.GetInventoryEntries().OrderBy(entry => entry.transform.GetSiblingIndex()).Select(entry => entry.name).ToArray();
	}

	/// <summary>
	/// A drag of the gem of a cell to a point, as the touch sends it to the cell, and a second for
	/// what it starts (unless settle is false).
	/// </summary>
	static void Drag(GemCell from, Vector3 to, bool settle = true)
	{
		// The whole gesture runs in one Engine.Run call, so begin, drag and end reach the cell
		// with no frame between them; the touch starts at the cell's own position and is moved to
		// the target before OnDrag and OnEndDrag see it.
		Engine.Run(() =>
		{
			PointerEventData touch = new PointerEventData(EventSystem.current) { position = from.transform.position };
			from.OnBeginDrag(touch);
			touch.position = to;
			from.OnDrag(touch);
			from.OnEndDrag(touch);
		});
		// With settle false the drop's follow-up is still running when Drag returns, which lets a
		// test tap a tab in the middle of it.
		if (settle)
		{
			HostCommands.Execute("wait 1");
		}
	}

	[Fact]
	public void TabsListTheUnlockedItemsFirst_ReTappingTheOpenTabCloses()
	{
		InventoryScreen screen = StartWithTabs();
		HostCommands.Execute("InventoryManager.collectInventoryObject \"Fire Weapon 1\"");

		// The test demands an empty reply from each click it checks.
		Assert.Equal("", HostCommands.Execute("click weaponsButton"));
		Assert.True(screen.Visible && screen.weaponScrollView.gameObject.activeInHierarchy);
		// Collecting Fire Weapon 1 gives two unlocked weapons; the first two entries, compared as
		// a sorted pair, must be exactly those two whatever order the list puts them in, while the
		// list still holds all ten weapons.
		Assert.Equal(new[] { "Fire Weapon 1", "Generic Weapon 1" }, EntryNames(screen.weaponScrollView).Take(2).OrderBy(x => x).ToArray());
		Assert.Equal(10, screen.weaponScrollView.GetInventoryEntries().Length);

		HostCommands.Execute("click artefactsButton");
		Assert.False(screen.weaponScrollView.gameObject.activeInHierarchy);
		Assert.Equal(Inventory.artefacts.Count, screen.artefactsScrollView.GetInventoryEntries().Length);
		// Sorting is pressed once on the artefacts tab and once on the armours tab; after those
		// two presses the label must read SORTED BY: COST.
		HostCommands.Execute("click sortingButton");
		HostCommands.Execute("click armorsButton");
		HostCommands.Execute("click sortingButton");
		Assert.Equal("SORTED BY: COST", screen.sortingButtonLabel.text);

		// Tapping the armours tab while it is already open closes the whole screen, not just its
		// list.
		HostCommands.Execute("click armorsButton");
		Assert.False(screen.Visible);
	}

	[Fact]
	public void AnUpgradeSpendsGoldOrADuplicateAndRaisesTheLevelAndDamage()
	{
		StartWithTabs();
		Weapon weapon = Inventory.currentWeapon;
		double damage = weapon.Damage;
		// Worked example: 100 gold covers one upgrade that costs 10, so gold must drop to 90 while
		// level 1 becomes 2.
		Inventory.totalGold = 100;

		HostCommands.Execute("click weaponsButton");
		HostCommands.Execute("click \"Generic Weapon 1/upgradeCostLabel\"");
		Assert.Equal("", HostCommands.Execute("click objectDetailsWindow/upgradeButton"));

		Assert.Equal(2, weapon.currentLevel);
		Assert.Equal(90, Inventory.totalGold, 6);
		Assert.True(weapon.Damage > damage);
		// The one skill point counts whether it is still waiting on the weapon or already
		// collected into the inventory.
		Assert.Equal(1, weapon.skillPointsToCollect + Inventory.skillPoints);

		// Collecting a copy of the equipped weapon raises it from 2 to 3 without touching the
		// gold.
		HostCommands.Execute("InventoryManager.collectInventoryObject \"Generic Weapon 1\"");
		Assert.Equal(3, weapon.currentLevel);
		Assert.Equal(90, Inventory.totalGold, 6);
	}

	[Fact]
	public void ShortGoldIsBoughtWithCredits_ShortCreditsOpenTheStore()
	{
		InventoryScreen screen = StartWithTabs();
		Weapon weapon = Inventory.currentWeapon;
		// 4 gold is short of the upgrade, so the upgrade button must offer to buy the gap with
		// credits, priced at 1 credit.
		Inventory.totalGold = 4;
		Inventory.totalCredits = 10;
		HostCommands.Execute("click weaponsButton");
		HostCommands.Execute("click \"Generic Weapon 1/upgradeCostLabel\"");

		HostCommands.Execute("click objectDetailsWindow/upgradeButton");
		Assert.Equal("1", GameplayScene.Instance.updateWithCredits.costCredits.text);
		// Paying the gap spends all 4 gold and 1 of the 10 credits.
		HostCommands.Execute("UpdateWithCredits.OnYESButton");
		Assert.Equal(2, weapon.currentLevel);
		Assert.Equal(0, Inventory.totalGold, 6);
		Assert.Equal(9, Inventory.totalCredits, 6);

		// With no credits the second attempt changes nothing; the confirmation that follows must
		// open the store and close the details window. The half-second waits sit between a window
		// opening and its button being pressed.
		Inventory.totalCredits = 0;
		HostCommands.Execute("wait 0.5");
		HostCommands.Execute("click objectDetailsWindow/upgradeButton");
		HostCommands.Execute("UpdateWithCredits.OnYESButton");
		Assert.Equal(2, weapon.currentLevel);
		Assert.Equal(0, Inventory.totalCredits, 6);
		HostCommands.Execute("wait 0.5");
		HostCommands.Execute("ConfirmationWindow.OnYESButton");
		HostCommands.Execute("wait 0.5");
		Assert.True(screen.storeScreen.gameObject.activeInHierarchy);
		Assert.False(GameplayScene.Instance.objectDetailsWindow.gameObject.activeInHierarchy);
	}

	[Fact]
	public void EquippingSetsTheCurrentItem_TheHeroShootsWithTheNewWeapon()
	{
		StartWithTabs();
		HostCommands.Execute("InventoryManager.collectInventoryObject \"Fire Weapon 1\"");
		HostCommands.Execute("InventoryManager.collectInventoryObject \"Bio Robot 1\"");
		Pet pet = GameManager.Instance.pet;

		HostCommands.Execute("click weaponsButton");
		HostCommands.Execute("click \"Fire Weapon 1\"");
		HostCommands.Execute("click robotsButton");
		HostCommands.Execute("click \"Bio Robot 1\"");
		// Water Armor 1 is not collected in this test, and the click on it must leave the armour
		// on Generic Armor 1.
		HostCommands.Execute("click \"Water Armor 1\"");

		Assert.Equal("Fire Weapon 1", Inventory.currentWeapon.ItemId);
		// The hero's tap damage must equal the newly equipped weapon's damage, and the fire weapon
		// must hit harder than the generic one.
		Assert.Equal(Inventory.currentWeapon.Damage, GameManager.Instance.hero.GetTapDamage());
		Assert.True(Inventory.currentWeapon.Damage > ((Weapon)Inventory.weapons.Find(x => x.ItemId == "Generic Weapon 1")).Damage);
		Assert.Equal("Bio Robot 1", Inventory.currentRobot.ItemId);
		// Equipping a robot must replace the pet object itself, not only its data.
		Assert.NotSame(pet, GameManager.Instance.pet);
		Assert.Equal("Generic Armor 1", Inventory.currentArmor.ItemId);
	}

	[Fact]
	public void GemsGoOnItemSlots_ThreeFuseIntoOneOfTheNextLevel()
	{
		InventoryScreen screen = StartWithTabs();
		// The counts below assume the power stack holds 5 after these collects: one goes on a slot
		// (4 left), then three fill the fuse slots (1 left).
		for (int i = 0; i < 5; i++)
		{
			HostCommands.Execute("InventoryManager.collectInventoryObject 0:1");
		}
		Gem gem = Inventory.GetGem(GemType.Power, 1);
		Weapon weapon = Inventory.currentWeapon;
		double damage = weapon.Damage;
		HostCommands.Execute("click weaponsButton");
		HostCommands.Execute("click gemsButton");
		GemCell stack = screen.gemsWindow.GetGemCell(GemType.Power, 0);
		// The slot is found by path under the equipped weapon's list entry, so the weapons tab
		// must be open before this lookup.
		Transform slot = screen.weaponScrollView.GetInventoryEntries().First(entry => entry.name == weapon.ItemId).transform.Find("gemSlotsParent/GemSlot0");

		Drag(stack, slot.position);
		Assert.Same(gem, weapon.gems[0]);
		Assert.True(weapon.Damage > damage);
		Assert.Equal(4, gem.stackSize);

		// One drag to the first fuse cell must fill all three fuse slots with the same gem.
		Drag(stack, screen.gemsWindow.fuseCells[0].transform.position);
		Assert.Equal(new[] { gem, gem, gem }, Inventory.gemsForFuse);
		Assert.Equal(1, gem.stackSize);
		HostCommands.Execute("click fuseButton");
		HostCommands.Execute("wait 1");

		// Fusing yields one level 2 gem, leaves the level 1 stack at 1 with its one equipped gem
		// still counted, and empties the fuse array back to three nulls.
		Assert.Equal(1, Inventory.GetGem(GemType.Power, 2).stackSize);
		Assert.Equal(1, gem.stackSize);
		Assert.Equal(1, gem.equippedGemsNumber);
		Assert.Equal(new Gem[3], Inventory.gemsForFuse);
	}

	[Fact]
	public void ATabTappedWhileTheFuseSlotsFillLeavesTheDroppedGemPlaced_DragsWorkAgain()
	{
		InventoryScreen screen = StartWithTabs();
		Gem gem = Inventory.GetGem(GemType.Power, 1);
		// A stack of exactly one makes the drop take the last gem.
		gem.stackSize = 1;
		HostCommands.Execute("click weaponsButton");
		HostCommands.Execute("click gemsButton");
		GemCell stack = screen.gemsWindow.GetGemCell(GemType.Power, 0);

		// The last gem of the stack goes into a fuse slot; the other tab is tapped at once.
		Drag(stack, screen.gemsWindow.fuseCells[0].transform.position, false);
		// The tab is tapped before the drop settles; after a second the gem must still sit in the
		// first fuse slot and the stack must read 0.
		HostCommands.Execute("click armorsButton");
		HostCommands.Execute("wait 1");
		Assert.Same(gem, Inventory.gemsForFuse[0]);
		Assert.Equal(0, gem.stackSize);

		// The stack is refilled by hand so a second drag, to an item slot this time, has a gem to
		// move; it must land, showing drags still work after the interruption.
		gem.stackSize = 1;
		HostCommands.Execute("click weaponsButton");
		HostCommands.Execute("click gemsButton");
		Transform slot = screen.weaponScrollView.GetInventoryEntries().First(entry => entry.name == Inventory.currentWeapon.ItemId).transform.Find("gemSlotsParent/GemSlot0");
		Drag(stack, slot.position);
		Assert.Same(gem, Inventory.currentWeapon.gems[0]);
	}

	[Fact]
	public void QuickFuseMergesTheStackThreeByThree()
	{
		InventoryScreen screen = StartWithTabs();
		// Worked example: 7 gems fused three by three make 2 of level 2 and leave 1 of level 1.
		Inventory.GetGem(GemType.Special, 1).stackSize = 7;
		HostCommands.Execute("click weaponsButton");
		HostCommands.Execute("click gemsButton");
		HostCommands.Execute("click \"Gem 1:1\"");
		Assert.Equal("", HostCommands.Execute("click quickFuseButton"));

		Assert.Equal(1, Inventory.GetGem(GemType.Special, 1).stackSize);
		Assert.Equal(2, Inventory.GetGem(GemType.Special, 2).stackSize);
	}

	[Fact]
	public void AnArtefactUpgradeSpendsEnergyAndRaisesItsBonus()
	{
		StartWithTabs();
		HostCommands.Execute("InventoryManager.collectInventoryObject damage_artefact");
		Artefact artefact = Inventory.artefactsDictionary["damage_artefact"];
		double damage = Inventory.currentWeapon.Damage;
		// 25 energy pays one upgrade costing 10 (25 to 15); the second click must be refused,
		// leaving level 2 and 15 energy.
		Inventory.TotalEnergy = 25;

		HostCommands.Execute("click artefactsButton");
		HostCommands.Execute("click damage_artefact");
		HostCommands.Execute("click artefactDetailsWindow/upgradeButton");
		Assert.Equal(2, artefact.level);
		Assert.Equal(15, Inventory.TotalEnergy, 6);
		// The artefact's bonus must show up in the equipped weapon's damage.
		Assert.True(Inventory.currentWeapon.Damage > damage);

		HostCommands.Execute("click artefactDetailsWindow/upgradeButton");
		Assert.Equal(2, artefact.level);
		Assert.Equal(15, Inventory.TotalEnergy, 6);
	}

	[Fact]
	public void TheArtefactTutorialsShortPointerEndsIt_AlsoAfterAHeldPointer()
	{
		Pointer pointer = StartWithTabs().tutorialPointer;
		// With the start tutorial cleared, collecting an artefact must make the artefacts tutorial
		// the current one.
		GameManager.Instance.startGameTutorial = null;
		HostCommands.Execute("InventoryManager.collectInventoryObject damage_artefact");
		// The gem tutorials hold the pointer still.
		Engine.Run(() => pointer.ShowWithMessage("TUT_BLUE_GEMS", true));
		HostCommands.Execute("wait 0.5");
		// The pointer was shown with the hold flag first; the artefacts tutorial must still take
		// over, then end when its tab is tapped, with the pointer hidden.
		Assert.Equal("artefacts", TutorialManager.Instance.GetCurrentTutorial());

		HostCommands.Execute("click artefactsButton");
		HostCommands.Execute("wait 0.5");
		Assert.False(TutorialManager.Instance.TutorialPending("artefacts"));
		Assert.False(pointer.Visible);
	}

	[Fact]
	public void LockedOrCappedItemsAreNotUpgraded()
	{
		StartWithTabs();
		Inventory.totalGold = 1000000;
		// Fire Weapon 1 is not collected in this test, so Upgrade must leave it at level 1 even
		// with a million gold.
		UpgradableObject locked = (UpgradableObject)Inventory.GetInventoryItem("Fire Weapon 1");
		locked.Upgrade();
		Assert.Equal(1, locked.currentLevel);

		Weapon weapon = Inventory.currentWeapon;
		weapon.currentLevel = weapon.maxLevel;
		weapon.valueCached = false;
		weapon.duplicates = 2;
		// Checked at its max level, the weapon must answer false, drop its 2 spare duplicates to 0
		// and spend no gold.
		Assert.False(weapon.IsUpgradePossible());
		Assert.Equal(0, weapon.duplicates);
		Assert.Equal(1000000, Inventory.totalGold, 6);
	}

	[Fact]
	public void ChallengeModeHasItsOwnItemsAndGems_LeavingItGivesTheNormalOnesBack()
	{
		StartWithTabs();
		HostCommands.Execute("InventoryManager.collectInventoryObject \"Fire Weapon 1\"");
		Weapon normal = Inventory.currentWeapon;
		Gem gem = Inventory.GetGem(GemType.Power, 1);
		// Equipping by hand and lowering the stack leaves one gem on the slot and none in the
		// stack.
		gem.stackSize = 1;
		normal.EquipGemInSlot(gem, 0);
		gem.stackSize--;

		// Turning challenge mode on must empty the normal weapon's slot and return the gem to its
		// stack.
		ChallengeManager.Instance.challengeModeOn = true;
		Assert.Null(normal.gems[0]);
		Assert.Equal(1, gem.stackSize);
		// The item set while in challenge mode is what currentItemChallengeMode must remember
		// after leaving.
		Inventory.SetCurrentObject((UpgradableObject)Inventory.GetInventoryItem("Fire Weapon 1"));

		// Backing out ends challenge mode and must restore the normal weapon, its gem on the slot
		// and the empty stack.
		HostCommands.Execute("InventoryScreen.OnBackButton");
		Assert.False(ChallengeManager.Instance.challengeModeOn);
		Assert.Same(normal, Inventory.currentWeapon);
		Assert.Same(gem, normal.gems[0]);
		Assert.Equal(0, gem.stackSize);
		Assert.Equal("Fire Weapon 1", Inventory.currentItemChallengeMode[ItemType.Weapon]);
	}

	[Fact]
	public void ChallengeModeKeepsTheStoredLevelsAndDuplicates()
	{
		StartWithTabs();
		Cheats.Instance.localChallengeTier = 2;
		// The challenge model is reset after each tier change so the new tier takes effect.
		ChallengeManager.Instance.ResetCurrentChallengeModel();
		Weapon weapon = Inventory.currentWeapon;
		weapon.currentLevel = 5;
		UpgradableObject armor = Inventory.currentArmor;
		armor.currentLevel = 5;
		armor.duplicates = 1;
		ChallengeManager.Instance.challengeModeOn = true;

		// A tier 1 duplicate in a tier 2 challenge raises the stored level by one.
		HostCommands.Execute("InventoryManager.collectInventoryObject \"Generic Weapon 1\"");
		// Worked example: stored level 5 plus one duplicate gives a real level of 6.
		Assert.Equal(6, weapon.GetRealCurrentLevel());

		// A challenge tier item counts as capped, but its duplicate below the real cap is kept.
		Cheats.Instance.localChallengeTier = 1;
		ChallengeManager.Instance.ResetCurrentChallengeModel();
		// The return value is ignored; only the armour's duplicate count matters, and it must stay
		// 1.
		armor.IsUpgradePossible();
		Assert.Equal(1, armor.duplicates);
	}

	[Fact]
	public void AMultiplyingPerkShowsItsWholePercent()
	{
		StartWithTabs();
		// 0.29 times 100 is not exactly 29 in double arithmetic, so the string must read +29%
		// rather than a cut-down 28.
		PerkInstance perk = new PerkInstance { skill = Inventory.currentWeapon.perks[0].skill, skillValue = 0.29 };
		Assert.Equal("+29%", perk.PerkInstanceValueString());
	}

	[Fact]
	public void NewUpgradesMarkTheirTab_TheFuseSlotsAreKept()
	{
		InventoryScreen screen = StartWithTabs();
		HostCommands.Execute("wait 0.5");
		Inventory.totalGold = 100;
		HostCommands.Execute("wait 0.5");
		// 100 gold makes one upgrade affordable; after the waits the first tab's badge must be
		// shown with the count 1.
		Assert.True(screen.notificationNew[0].activeInHierarchy);
		Assert.Equal("1", screen.notificationNumber[0].text);

		// A fuse slot filled by hand must survive a save and a start from the same folder, coming
		// back as the manager's own level 3 power gem.
		Inventory.gemsForFuse[0] = Inventory.GetGem(GemType.Power, 3);
		GameStateManager.Instance.SaveToFile();
		TestGame.Start(System.IO.Path.GetDirectoryName(GameStateManager.SaveFilePath));
		Assert.Same(Inventory.GetGem(GemType.Power, 3), Inventory.gemsForFuse[0]);
	}
}
