/*
 * Drives progression features through host commands and checks the singletons' state afterwards:
 * skill points and their paid reset, blessing rolls on a weapon, evolving, the stage reset and the
 * profile. Each test begins with StartAtLevel, which boots through TestGame.Start, accepts consent
 * and jumps into single play at a chosen level. The test then sets InventoryManager or GameManager
 * fields directly to arrange credits, shards or points. Run sends its commands in order and fails
 * at the first answer that contains "error", so a step the scene could not carry out stops the
 * test there.
 */
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Progress as the player reaches it: skill points and their reset, blessings, evolving, the
/// stage reset, the profile.
/// </summary>
public class ProgressTests
{
	/// <summary>
	/// Resolved on every read rather than stored, because the blessing test restarts the game
	/// midway and then reads the inventory of the new game.
	/// </summary>
	static InventoryManager Inventory
	{
		get { return InventoryManager.Instance; }
	}

	static GameManager Game
	{
		get { return GameManager.Instance; }
	}

	/// <summary>
	/// A game past the intro at the given level (the highest reached too), consent given.
	/// </summary>
	static void StartAtLevel(int level, string dataFolder = null)
	{
		// Null lets TestGame.Start make a fresh data folder, while an existing folder resumes the
		// save kept in it.
		TestGame.Start(dataFolder);
		HostCommands.Execute("GDPRScreen.OnAccept");
		// Clearing startGameTutorial skips the intro. Both the current and the highest level get
		// the same value, so a test at level 25 also counts as having reached 25.
		Engine.Run(() =>
		{
			Game.startGameTutorial = null;
			Game.BountyLevel = level;
			Game.maxBountyLevelReached = level;
			Game.currentSinglePlayerLocation = null;
			Game.PlaySinglePlayer();
		});
		// Half a second of game time lets the started stage settle before the test acts.
		HostCommands.Execute("wait 0.5");
	}

	/// <summary>
	/// The window of this type shown under the UI root (GetComponent would make one on a
	/// placeholder).
	/// </summary>
	static T Shown<T>() where T : Component
	{
		Transform root = GameplayScene.Instance.uiRoot;
		// Searches every component on each direct child of the UI root for a T and takes the first
		// one whose object is active. First throws when none is shown, which fails the test, and
		// windows nested deeper than one level are not searched.
		return Enumerable.Range(0, root.childCount).SelectMany(i => root.GetChild(i).gameObject.GetComponents<Component>().OfType<T>()).First(window => window.gameObject.activeSelf);
	}

	static void Run(params string[] commands)
	{
		foreach (string command in commands)
		{
			// The assert throws at the first command whose answer mentions an error, so the
			// commands after it never run.
			Assert.DoesNotContain("error", HostCommands.Execute(command));
		}
	}

	[Fact]
	public void ASkillPointRaisesItsBranchAndDamage_RefusedOnAFullBranch()
	{
		StartAtLevel(5);
		// With 20 points to spend, one click should leave 19.
		Inventory.skillPoints = 20;
		double damage = Inventory.currentWeapon.Damage;

		Run("click skillsButton", "SkillsScreen.OnAddAttackPoint", "wait 0.5");
		Assert.Equal(1, Inventory.skillPointsAssigned[(int)SkillType.Attack]);
		Assert.Equal(19, Inventory.skillPoints);
		// One attack point multiplies weapon damage by 1.05, compared to 6 decimals: a damage of
		// 100 becomes 105.
		Assert.Equal(damage * 1.05, Inventory.currentWeapon.Damage, 6);
		// The unlock popup is found by its instantiated clone name under the inventory screen.
		SkillUnlockWindow unlocked = InventoryScreen.Instance.transform.Find("SkillUnlock(Clone)").GetComponent<SkillUnlockWindow>();
		Assert.Equal("ATTACK", unlocked.skillName.text);
		// Once its opening clip is over, a tap closes the popup.
		Run("SkillUnlockWindow.OnTap");
		Assert.False(unlocked.gameObject.activeSelf);

		// The tree entry's tap buys the points it misses.
		Run("click tapDamageValue", "click unlockForPointsBtn");
		// The branch went from 1 to 10 and the pool from 19 to 10, so the tree entry's buy spent
		// nine points in one tap.
		Assert.Equal(10, Inventory.skillPointsAssigned[(int)SkillType.Attack]);
		Assert.Equal(10, Inventory.skillPoints);

		// At 50 the attack branch counts as full: that click is refused while the defense click
		// still adds a point, and the confirmation window carries the full-branch title.
		Inventory.skillPointsAssigned[(int)SkillType.Attack] = 50;
		Run("SkillsScreen.OnAddAttackPoint", "SkillsScreen.OnAddDefensePoint");
		Assert.Equal(50, Inventory.skillPointsAssigned[(int)SkillType.Attack]);
		Assert.Equal(1, Inventory.skillPointsAssigned[(int)SkillType.Defense]);
		Assert.Equal(Locale.GetString("SKILL_BRANCH_FULL"), GameplayScene.Instance.confirmationWindow.textTitle.text);

		// Not during a boss hunt fight.
		Engine.Run(() =>
		{
			// The mode is switched only around the direct call and set back inside the same block.
			Game.currentGameMode = GameMode.BossChallenge;
			InventoryScreen.Instance.skillsScreen.OnAddDefensePoint();
			Game.currentGameMode = GameMode.SinglePlayer;
		});
		// Defense stays at 1 because the add was refused during the boss challenge.
		Assert.Equal(1, Inventory.skillPointsAssigned[(int)SkillType.Defense]);
	}

	[Fact]
	public void TheResetCostsCreditsAndRefundsThePoints_WithoutEnoughCreditsTheStoreOpens()
	{
		StartAtLevel(5);
		// Five points are spread over two branches, with 30 credits to pay for the reset.
		Inventory.skillPointsAssigned[(int)SkillType.Attack] = 3;
		Inventory.skillPointsAssigned[(int)SkillType.AutoAttack] = 2;
		Inventory.totalCredits = 30;

		Run("click skillsButton", "SkillsScreen.OnResetSkillPoints", "wait 0.5", "RecoverSkillPointsConfirmation.OnYESButton", "wait 0.5");
		// All five points return to the pool and the reset costs 25 credits (30 → 5).
		Assert.Equal(5, Inventory.skillPoints);
		Assert.Equal(0, Inventory.skillPointsAssigned.Sum());
		Assert.Equal(5.0, (double)Inventory.totalCredits);

		// Two more points with only 5 credits left: the reset is refused, the points stay assigned
		// and the credits are untouched.
		Inventory.skillPointsAssigned[(int)SkillType.Defense] = 2;
		Run("SkillsScreen.OnResetSkillPoints", "wait 0.5", "RecoverSkillPointsConfirmation.OnYESButton", "wait 0.5");
		Assert.Equal(2, Inventory.skillPointsAssigned.Sum());
		Assert.Equal(5.0, (double)Inventory.totalCredits);
		Assert.True(GameplayScene.Instance.notEnoughCredits.gameObject.activeSelf);
		// Accepting the not-enough-credits window opens the store screen inside the inventory
		// screen.
		Run("ConfirmationWindow.OnYESButton", "wait 0.5");
		Assert.True(InventoryScreen.Instance.storeScreen.gameObject.activeInHierarchy);
	}

	[Fact]
	public void ABlessingRollGivesABlessingThatChangesTheItemsValue_KeptAcrossARestart()
	{
		// A named folder is used so the save can be read back after the restart at the end.
		string folder = TestGame.NewDataFolder();
		StartAtLevel(25, folder);
		// 260 shards and one catalyst of the first kind cover one common roll and one epic roll.
		Inventory.TotalShards = 260;
		Inventory.totalCatalysts[0] = 1;
		Weapon weapon = Inventory.currentWeapon;
		double damage = weapon.Damage;

		// The equipped weapon's upgrade cost label opens its details window, and the blessing
		// panel's button there opens the roll screen.
		Run("click weaponsButton", "click \"" + weapon.ItemId + "/upgradeCostLabel\"", "wait 0.5", "click blessingPanel/Button", "BlessingScreen.OnCommonRoll");
		// The common roll cost 50 shards (260 → 210).
		Assert.Equal(210.0, Inventory.TotalShards);
		Assert.Equal(BlessingData.Type.Uncommon, weapon.blessing.type);
		// The only blessing of stage 1 raises tap damage by 10%.
		Assert.Equal(damage * 1.1, weapon.Damage, 6);

		// With offering 1 selected, the epic roll takes 200 shards (210 → 10) and the one
		// catalyst.
		Run("BlessingScreen.OnSelectOffering 1", "BlessingScreen.OnEpicRoll");
		Assert.Equal(10.0, Inventory.TotalShards);
		Assert.Equal(0, Inventory.totalCatalysts[0]);
		Assert.NotEqual(BlessingData.Type.Uncommon, weapon.blessing.type);
		// The new blessing gives at least 25% more damage, and the 1e-9 margin absorbs rounding in
		// the product.
		Assert.True(weapon.Damage >= damage * 1.25 - 1e-9);
		Run("BlessingScreen.OnCloseButton");
		// After the roll screen closes, the details window's blessing panel must show the new
		// rarity's label.
		Assert.Equal(Blessing.GetRarityString(weapon.blessing.type), GameplayScene.Instance.objectDetailsWindow.blessingPanel.rarity.text);

		BlessingData.Type type = weapon.blessing.type;
		// The save is written explicitly before restarting from the same folder, so the blessing
		// read back comes from disk.
		Engine.Run(() => GameStateManager.Instance.SaveToFile());
		TestGame.Start(folder);
		Assert.Equal(type, Inventory.currentWeapon.blessing.type);
	}

	[Fact]
	public void AnUnblessedItemsPanelShowsNoBlessing()
	{
		StartAtLevel(25);
		Inventory.TotalShards = 50;
		// Unlocks all items, blesses the equipped weapon with one common roll and closes its
		// details window with a tap.
		Run("CheatsWindow_v2.OnUnlockItems", "click weaponsButton", "click \"" + Inventory.currentWeapon.ItemId + "/upgradeCostLabel\"", "wait 0.5", "click blessingPanel/Button", "BlessingScreen.OnCommonRoll", "BlessingScreen.OnCloseButton", "ObjectDetails.OnTap");
		// Another weapon's details must show no rarity line carried over from the blessed one.
		Run("click \"Fire Weapon 1/upgradeCostLabel\"", "wait 0.5");
		Assert.DoesNotContain("rarity:", HostCommands.Execute("show"));
	}

	[Fact]
	public void ASecondEvolutionInTheSameSessionRaisesTheStageAgain()
	{
		StartAtLevel(10);
		// One evolution opens the evolve window, presses its button and confirms.
		string[] evolve = { "click evolveButton", "click evolveWindow/evolveButton", "wait 0.5", "EvolveConfirmationWindow.OnYESButton", "wait 0.5" };
		Run(evolve);
		// Evolving sends the bounty back to level 1, so it is raised to 10 again before the second
		// evolution.
		Game.BountyLevel = 10;
		Run(evolve);
		// The stage goes up by one per evolution: 1 → 2 → 3.
		Assert.Equal(3, Game.evolutionStage);
	}

	[Fact]
	public void EvolvingRaisesTheEvolutionStageAndGrantsItsChests()
	{
		StartAtLevel(9);
		Run("click evolveButton");
		// At level 9 the evolve button in the window cannot be used.
		Assert.False(GameplayScene.Instance.evolveWindow.evolveButton.interactable);
		Run("click evolveWindow/backButton");

		// One level more, to 10, makes evolving possible.
		Engine.Run(() => Game.GoToNextLevel());
		double life = Inventory.currentArmor.Life;
		Run("click evolveButton", "click evolveWindow/evolveButton", "wait 0.5", "EvolveConfirmationWindow.OnYESButton", "wait 0.5");
		Assert.Equal(2, Game.evolutionStage);
		Assert.Equal(1, Game.BountyLevel);
		Assert.Equal(1, Inventory.doublePowerCount);
		// Evolving also doubles the armor's life, grants one double power and two arena gold
		// chests, and restarts the bounty at 1.
		Assert.Equal(life * 2, Inventory.currentArmor.Life, 6);
		Assert.Equal(2, Inventory.arenaGoldChestNumber);

		Run("click openChestsButton");
		// Taps through the chest screen until it closes, with at most ten taps of one second each.
		for (int i = 0; i < 10 && GameplayScene.Instance.openArenaGoldChestScreen.gameObject.activeSelf; i++)
		{
			Run("OpenChestScreen.OnTap", "wait 1");
		}
		Assert.Equal(0, Inventory.arenaGoldChestNumber);
		// The stage 2 blessing is announced, then the bounty starts again.
		Assert.Contains("minion damage", Shown<AllBlessingsPopup>().container.GetChild(0).GetComponent<BlessingDescription>().effect.text);
		Run("AllBlessingsPopup.OnCloseButton", "click continueButton", "wait 0.5");
		// The continue button restarts the bounty at monster level 1.
		Assert.Equal(1, Game.currentLevel.location.monsterLevel);
	}

	[Fact]
	public void TheTierTableClosedByTheBackKeyWhileItOpensOpensAgain()
	{
		StartAtLevel(10);
		Run("click evolveButton", "click evolveWindow/evolveButton", "wait 0.5");
		EvolveRewardsWindow table = GameplayScene.Instance.evolveDetailsWindow;
		// The back key goes down in the frame that would end the show clip.
		Engine.Run(() => table.Show());
		Engine.PressKey(KeyCode.Escape);
		Engine.Tick();
		Assert.False(table.Visible);

		// A second Show after such a close must make the table visible again.
		Engine.Run(() => table.Show());
		Assert.True(table.Visible);
	}

	[Fact]
	public void TheStageResetChargesCredits()
	{
		StartAtLevel(7);
		// One reset costs 50 credits (60 → 10), which leaves too little for a second one.
		Inventory.totalCredits = 60;
		Run("click evolveButton", "click resetStageButton", "wait 0.5", "click buttonYES", "wait 0.5");
		Assert.Equal(10.0, (double)Inventory.totalCredits);
		Assert.Equal(1, Game.stageResetCount);
		Assert.Equal(1, Game.BountyLevel);
		Assert.Equal(1, Game.currentLevel.location.monsterLevel);

		// Moving up to level 2 lets a refused second reset show as BountyLevel staying at 2 with
		// the count still 1.
		Engine.Run(() => Game.GoToNextLevel());
		Run("click evolveButton", "click resetStageButton", "wait 0.5", "click buttonYES", "wait 0.5");
		Assert.Equal(2, Game.BountyLevel);
		Assert.Equal(1, Game.stageResetCount);
		Assert.True(GameplayScene.Instance.notEnoughCredits.gameObject.activeSelf);
	}

	[Fact]
	public void TheProfileChangeReachesTheServer_AnEmptyNicknameIsRefused()
	{
		StartAtLevel(5);
		Game.nickname = "Hero";
		// Allows up to 1000 ticks with 5 ms sleeps, about five seconds, for the login to finish
		// against the server, which answers in real time.
		for (int i = 0; i < 1000 && !LoginManager.Instance.isAuthenticated; i++)
		{
			Engine.Tick();
			Thread.Sleep(5);
		}
		Assert.True(LoginManager.Instance.isAuthenticated);

		// Opens the profile picker from the stats view and submits an empty nickname, which is
		// refused, and the field goes back to the current name.
		Run("click weaponsButton", "click statsButton", "click avatarButton", "wait 0.5", "type nicknameField \"\"", "ProfileImagePicker.OnNicknameEdited");
		Assert.Equal("Hero", Shown<ProfileImagePicker>().nicknameField.text);
		// A valid nickname, a portrait's button and closing the picker together commit the new
		// profile.
		Run("type nicknameField Zed", "ProfileImagePicker.OnNicknameEdited", "click \"ProfileAvatar(Clone)/button\"", "ProfileImagePicker.OnCloseButtonPressed");
		Assert.Equal("Zed", Game.nickname);
		Assert.False(string.IsNullOrEmpty(Game.avatarId));

		ServerPlayer player = null;
		// Polls the server's player record, found by this client's token, under the state's lock
		// until the new nickname arrives or 1000 rounds pass.
		for (int i = 0; i < 1000 && (player == null || player.Nickname != "Zed"); i++)
		{
			Engine.Tick();
			Thread.Sleep(5);
			lock (TestGame.Server.State)
			{
				player = TestGame.Server.State.FindByToken(LoginManager.Instance.token);
			}
		}
		Assert.Equal("Zed", player.Nickname);
		Assert.Equal(Game.avatarId, player.Avatar);
	}

	[Fact]
	public void PortraitsOfACategoryAreListed_AnUnknownOneFallsBackToTheDefault()
	{
		StartAtLevel(5);
		ProfileAvatarManager avatars = GraphicsManager.Instance.avatars;
		// The legendary chest category must list at least one portrait once the game has booted.
		Assert.NotEmpty(avatars.GetAvatarsForCategory(ProfileAvatar.Category.LegendaryChest, false));

		// Before the armor portraits are loaded, the default one is not there either.
		Assert.Equal(ProfileAvatarManager.defaultAvatar, new ProfileAvatarManager().GetAvatar("nobody").id);
	}
}
