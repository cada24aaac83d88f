/*
 * Plays the core loop the way the host drives it: intro bubbles, taps on the monster, the boss, a
 * death, gold drops, the alien bonus, an ability and the auto tap boost. Every test boots through
 * TestGame.Start with online set to false. All but the intro test then walk the intro with
 * PlayIntro, so they begin at the first stage with a live monster. The helpers spend time
 * differently: Tap advances 0.1 s per tap, TapUntil taps with no time between taps, and Until
 * ticks frames for a bounded span of game seconds. TapUntil and Until both assert their condition
 * at the end.
 */
using System;
using System.Collections.Generic;
using GameAnalyticsSDK;
using Logic;
using UnityEngine;
using Xunit;

/// <summary>
/// The core loop, played through the scene as the host drives it: the intro, taps, the boss, a
/// death, the drops.
/// </summary>
[Collection("Engine")]
public class StageTests
{
	[Fact]
	public void TheIntroReachesTheNicknameRefusesAnEmptyOneAndFinishes()
	{
		string data = TestGame.NewDataFolder();
		TestGame.Start(data, false);
		Assert.True(GameManager.Instance.StartGameTutorialInProgress);
		Assert.Contains("Monsters are attacking the city!", HostCommands.Execute("show"));

		// Two taps pass the opening bubbles to reach the one that shows a monster.
		Tap(2);
		Assert.Equal("show_monster", GameManager.Instance.startGameTutorial.GetCurrentTutorialMessage());
		// That message stays until enough taps have been made.
		TapUntil(() => GameManager.Instance.startGameTutorial.GetCurrentTutorialMessage() != "show_monster");
		Tap(1);
		Assert.Equal("input_nickname", GameManager.Instance.startGameTutorial.GetCurrentTutorialMessage());

		// The press must reach an active button, and with an empty field the game answers with a
		// prompt and stays on the nickname step.
		Assert.DoesNotContain("no active", HostCommands.Execute("click nicknameButton"));
		Assert.Contains("Please type a name, hero.", HostCommands.Execute("show"));
		Assert.Equal("input_nickname", GameManager.Instance.startGameTutorial.GetCurrentTutorialMessage());

		HostCommands.Execute("type nicknameInput Bob");
		HostCommands.Execute("click nicknameButton");
		// 0.2 s lets the welcome bubble appear.
		Engine.Advance(0.2f);
		Assert.Contains("Welcome, Bob!", HostCommands.Execute("show"));
		Tap(1);
		Engine.Advance(0.2f);
		Assert.False(GameManager.Instance.StartGameTutorialInProgress);

		// Kept: a new start has no intro and the same nickname.
		Engine.Pause(true);
		// Starting again in the same data folder reads the save back: the intro counts as done and
		// the nickname is kept.
		TestGame.Start(data, false);
		Assert.False(GameManager.Instance.StartGameTutorialInProgress);
		Assert.Equal("Bob", GameManager.Instance.nickname);
	}

	[Fact]
	public void AStageIsWonByTaps_TheBossKilledStartsTheNextStage()
	{
		TestGame.Start(null, false);
		PlayIntro();
		int level = GameManager.Instance.BountyLevel;
		// Leaderboard scores are counted beforehand to check that stage completion sends exactly
		// one.
		int scores = GameCenterManager.ScoresSent.Count;

		TapUntil(() => GameManager.Instance.BountyLevel == level + 1);

		Assert.Equal(scores + 1, GameCenterManager.ScoresSent.Count);
		// The bounty number is zero-padded to four digits, so level 1 gives "Bounty 0001".
		Assert.Contains(GameAnalytics.Sent, c => c.ToString() == "NewProgressionEvent(Complete, Stage 1, Bounty " + level.ToString("D4") + ")");
		// The next stage starts at monster index 0 with the boss not yet reached.
		Assert.Equal(0, GameManager.Instance.monsterIndexSinglePlayer);
		Assert.False(GameManager.Instance.bossReached);
		Assert.Contains("label: Level " + (level + 1), HostCommands.Execute("show"));
	}

	[Fact]
	public void TheHerosDeathFailsTheStage_ItStartsAgainWithFullLife()
	{
		TestGame.Start(null, false);
		PlayIntro();
		Level level = GameManager.Instance.currentLevel;

		// With no taps the monsters kill the hero, which must happen within 120 game seconds.
		Until(() => level.levelFailed, 120);
		Assert.Equal(1, GameManager.Instance.LivesLostCount);
		Assert.Contains("Stage failed!", HostCommands.Execute("show"));
		Assert.Contains(GameAnalytics.Sent, c => c.ToString().StartsWith("NewProgressionEvent(Fail, Bounty " + level.location.monsterLevel.ToString("D4")));

		// Within 5 seconds a new Level object replaces the failed one, at the same location and
		// with life refilled.
		Until(() => GameManager.Instance.currentLevel != level, 5);
		Assert.False(GameManager.Instance.currentLevel.levelFailed);
		Assert.Equal(InventoryManager.Instance.totalLife, InventoryManager.Instance.currentLife);
		Assert.Equal(level.location, GameManager.Instance.currentLevel.location);
	}

	[Fact]
	public void AMonsterKillDropsGoldThatReachesTheTotal()
	{
		TestGame.Start(null, false);
		PlayIntro();
		Monster monster = GameManager.Instance.currentLevel.GetCurrentMonster();
		double gold = InventoryManager.Instance.totalGold;
		// The expected drop comes from the monster's type before the kill.
		double drop = GameManager.Instance.GetGoldForMonster(monster.monsterType);
		Assert.True(drop > 0);

		TapUntil(() => !monster.IsAlive);
		// Gold is not added at the kill itself. Two seconds later it has arrived and the HUD shows
		// the formatted total.
		Assert.Equal(gold, (double)InventoryManager.Instance.totalGold);
		Engine.Advance(2f);
		Assert.Equal(gold + drop, (double)InventoryManager.Instance.totalGold);
		Assert.Contains("goldText: " + CommonUtils.FormatNumber(gold + drop), HostCommands.Execute("show"));
	}

	[Fact]
	public void AnAdsChargeOfAStillLockedAbilityPaysThatManyGoldBonuses()
	{
		TestGame.Start(null, false);
		PlayIntro();
		// Raising the highest level reached to the ads unlock level makes the alien's ad roll
		// available.
		GameManager.Instance.maxBountyLevelReached = GameManager.Instance.GetFeatureUnlockLevel("startAds");
		BonusMonster alien = GameManager.Instance.bonusMonster;
		// The alien's roll is an ad, and the roll after the ad an Overdrive charge (Overdrive opens later).
		OnlyChance(alien.GetChances(BonusMonster.ChanceSet.SinglePlayer), "movie");
		OnlyChance(alien.GetChances(BonusMonster.ChanceSet.SinglePlayerAfterAd), "Overdrive");
		double gold = InventoryManager.Instance.totalGold;
		// The expected gold is the Overdrive count from bonusValuesAfterAd times
		// GetGoldBonus(true).
		double drop = alien.bonusValuesAfterAd["Overdrive"] * alien.GetGoldBonus(true);

		// Spawning and hitting the alien in one block triggers its roll at once.
		Engine.Run(() => { alien.Spawn(); alien.Hit(alien.position); });
		Assert.Contains("textTitle: " + CommonUtils.GetBonusObjectDescription(BonusType.GoldBig, drop, null).ToUpper(), HostCommands.Execute("show"));
		HostCommands.Execute("ConfirmationWindow.OnYESButton");
		Engine.Advance(2f);
		Assert.Equal(gold + drop, (double)InventoryManager.Instance.totalGold);
	}

	[Fact]
	public void NukeOpensAtItsLevel_ItHitsTheMonster_ThenItCoolsDown()
	{
		TestGame.Start(null, false);
		PlayIntro();
		int level = GameManager.Instance.GetFeatureUnlockLevel("Nuke");
		// The test starts below Nuke's unlock level, where the ability kills nothing.
		Assert.True(GameManager.Instance.BountyLevel < level);
		Assert.False(Nuked());

		TapUntil(() => GameManager.Instance.BountyLevel == level);
		// At the unlock level the first Nuke kills a fresh monster and an immediate second one
		// does not, which checks the cooldown.
		Assert.True(Nuked());
		Assert.False(Nuked());
	}

	[Fact]
	public void TheAutoTapBoostShootsTheMonsterWithNoTap()
	{
		TestGame.Start(null, false);
		PlayIntro();
		Monster monster = GameManager.Instance.currentLevel.GetCurrentMonster();
		double life = monster.currentLife;
		// One second without the boost measures the monster's baseline loss over time.
		Engine.Advance(1f);
		double lostWithoutBoost = life - monster.currentLife;

		HostCommands.Execute("InventoryManager.ActivateAutoTapBoost 1");
		life = monster.currentLife;
		Engine.Advance(1f);
		// With the boost, one second must cost the monster more than that baseline plus one weapon
		// damage.
		Assert.True(life - monster.currentLife > lostWithoutBoost + InventoryManager.Instance.currentWeapon.Damage);
	}

	/// <summary>
	/// Whether GameplayScene.OnAbility Nuke killed the next monster that comes (a fresh one: at
	/// these levels the blast is more than its life).
	/// </summary>
	static bool Nuked()
	{
		// Waits up to 5 s for a live current monster, since the one before may have just died.
		Until(() => GameManager.Instance.currentLevel.GetCurrentMonster() != null && GameManager.Instance.currentLevel.GetCurrentMonster().IsAlive, 5);
		Monster monster = GameManager.Instance.currentLevel.GetCurrentMonster();
		HostCommands.Execute("GameplayScene.OnAbility Nuke");
		// The result is read right after the command, so only damage dealt by the command itself
		// counts.
		return !monster.IsAlive;
	}

	/// <summary>
	/// Through the intro to the first stage after it.
	/// </summary>
	static void PlayIntro()
	{
		Tap(2);
		TapUntil(() => GameManager.Instance.startGameTutorial.GetCurrentTutorialMessage() != "show_monster");
		Tap(1);
		HostCommands.Execute("type nicknameInput Hero");
		HostCommands.Execute("click nicknameButton");
		Engine.Advance(0.2f);
		Tap(1);
		// Returns once the intro is over and the first stage has a live monster, waiting at most 5
		// s.
		Until(() => !GameManager.Instance.StartGameTutorialInProgress && GameManager.Instance.currentLevel != null && GameManager.Instance.currentLevel.GetCurrentMonster() != null && GameManager.Instance.currentLevel.GetCurrentMonster().IsAlive, 5);
	}

	static void OnlyChance(Dictionary<string, double> chances, string bonus)
	{
		// The keys are copied before the loop that writes the values. For example, {movie: 0.3,
		// gold: 0.7} with "movie" becomes {movie: 1, gold: 0}.
		foreach (string key in new List<string>(chances.Keys))
		{
			chances[key] = key == bonus ? 1 : 0;
		}
	}

	static void Tap(int count)
	{
		// The bubble takes a tap once its clip is over.
		Engine.Advance(0.1f);
		for (int i = 0; i < count; i++)
		{
			HostCommands.Execute("GameplayScene.OnTap");
			Engine.Advance(0.1f);
		}
	}

	static void TapUntil(Func<bool> condition)
	{
		// The 2000-tap cap ends a condition that never comes true, and the assert below then
		// fails.
		for (int i = 0; i < 2000 && !condition(); i++)
		{
			HostCommands.Execute("GameplayScene.OnTap");
		}
		Assert.True(condition());
	}

	static void Until(Func<bool> condition, float seconds)
	{
		// Ticks at most seconds divided by Engine.FrameStep frames, stopping early once the
		// condition holds.
		for (float t = 0; t < seconds && !condition(); t += Engine.FrameStep)
		{
			Engine.Tick();
		}
		Assert.True(condition());
	}
}
