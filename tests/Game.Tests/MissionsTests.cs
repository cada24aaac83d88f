/*
 * Plays missions, the retention screen and the daily fugitive through the scene, each test
 * starting from a folder that SavedGame prepares. SavedGame starts a game in a new data folder,
 * clears the start tutorial, sets the current and highest levels and saves, so a later
 * TestGame.Start on that folder resumes there. TapUntil sends taps until a condition holds, and
 * Until from TestGame waits for the network watcher before any fugitive or retention step. The
 * tests read mission states, credits and the text dump that the show command returns.
 */
using System;
using System.Diagnostics;
using Logic;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>
/// Missions, the retention screen and the daily fugitive, played through the scene as the host
/// drives it.
/// </summary>
public class MissionsTests
{
	[Fact]
	public void AMissionCompletesAtItsLevel_ItsRewardIsPaidOnce()
	{
		// Starting at level 2 with level 2 reached leaves the level 3 mission pending, one level
		// away.
		TestGame.Start(SavedGame(2, 2), false);
		Mission mission = MissionManager.Instance.currentMission;
		Assert.Equal(3, mission.unlockLevel);
		Assert.Equal(Mission.State.Pending, mission.state);

		// Taps kill monsters until the completion screen appears, which must happen on reaching
		// level 3.
		TapUntil(() => MissionCompleteScreen.Instance != null);
		Assert.Equal(3, GameManager.Instance.BountyLevel);
		Assert.Equal(Mission.State.Completed, mission.state);
		Assert.Contains("completedRequirement: (REACH LEVEL 3)", HostCommands.Execute("show"));
		double credits = InventoryManager.Instance.totalCredits;

		// Claiming through the screen closes it, marks the mission claimed and pays rewardAmount
		// once; calling ClaimReward again must leave the credits unchanged.
		HostCommands.Execute("MissionCompleteScreen.OnCompleted");
		Assert.Null(MissionCompleteScreen.Instance);
		Assert.Equal(Mission.State.Claimed, mission.state);
		Assert.Equal(credits + mission.rewardAmount, (double)InventoryManager.Instance.totalCredits);

		mission.ClaimReward();
		Assert.Equal(credits + mission.rewardAmount, (double)InventoryManager.Instance.totalCredits);
	}

	[Fact]
	public void TheLastMissionReachedIsTheOneTheCompletionScreenShows()
	{
		// At level 39 the last mission in the list is current; going up one level completes it,
		// the screen shows its requirement and it becomes previousMission.
		TestGame.Start(SavedGame(39, 39), false);
		Mission last = MissionManager.Instance.missions[MissionManager.Instance.missions.Count - 1];
		Assert.Equal(last, MissionManager.Instance.currentMission);

		HostCommands.Execute("GameManager.GoToNextLevel");
		Assert.NotNull(MissionCompleteScreen.Instance);
		Assert.Contains("completedRequirement: (" + last.GetRequirement() + ")", HostCommands.Execute("show"));
		Assert.Equal(last, MissionManager.Instance.previousMission);
	}

	[Fact]
	public void TheFugitivesKillPaysTheDaysReward_TheNextFightWaitsForTheServersNextDay()
	{
		// Unlocked at the fugitive mission's level (10); fought at bounty level 1.
		string data = SavedGame(1, 10);
		TestGame.Start(data);
		Assert.Equal(10, MissionManager.Instance.missions.Find(x => x.rewardStr == "Fugitive").unlockLevel);
		Assert.True(GameManager.Instance.IsFeatureUnlocked("fugitive"));
		// The fugitive's days follow server time, so the test waits for a connection before
		// reading today's fugitive.
		Until(() => NetworkWatcher.Instance.hasInternet);
		Fugitive fugitive = FugitiveManager.Instance.GetCurrent();
		Assert.Equal(BonusType.Credits, fugitive.rewardType);
		double credits = InventoryManager.Instance.totalCredits;

		HostCommands.Execute("click retentionButton");
		HostCommands.Execute("click fugitiveButton");
		Assert.Contains("actionLabel: FIGHT", HostCommands.Execute("show"));
		// Fighting closes the retention screen and switches to the special event mode against the
		// fugitive's monster.
		HostCommands.Execute("FugitiveEntryView.OnAction");
		Assert.Null(RetentionScreen.Instance);
		Assert.Equal(GameMode.SpecialEvent, GameManager.Instance.currentGameMode);
		Assert.Equal(fugitive.monsterID, GameManager.Instance.currentLevel.GetCurrentMonster().monsterID);

		// The fight is over when the mode falls back to single player; the day's credits must then
		// be paid, the day counter moved to 2 and the next date set to the start of the next
		// server day, in local time.
		TapUntil(() => GameManager.Instance.currentGameMode == GameMode.SinglePlayer);
		Assert.Equal(credits + fugitive.rewardCount, (double)InventoryManager.Instance.totalCredits);
		Assert.Equal(2, FugitiveManager.Instance.currentDay);
		Assert.Equal(NetworkWatcher.Instance.ServerTime.Date.AddDays(1).ToLocalTime(), FugitiveManager.Instance.nextEventDate);
		Assert.False(FugitiveManager.Instance.CanPlay());

		// The same day: refused.
		HostCommands.Execute("GameManager.PlaySpecialEvent");
		// The command must not leave single player; a short advance then lets the list build
		// before the dump shows the action button disabled.
		Assert.Equal(GameMode.SinglePlayer, GameManager.Instance.currentGameMode);
		HostCommands.Execute("click retentionButton");
		HostCommands.Execute("click fugitiveButton");
		Engine.Advance(0.1f);
		Assert.Contains("actionBtn [button disabled]", HostCommands.Execute("show"));

		// Kept by the save.
		Engine.Pause(true);
		// A start from the same folder must bring back day 2 and a next date still ahead of now.
		TestGame.Start(data, false);
		Assert.Equal(2, FugitiveManager.Instance.currentDay);
		Assert.True(FugitiveManager.Instance.nextEventDate > DateTime.Now);
	}

	[Fact]
	public void TheDailyListsFightButtonStartsTheFugitiveFight()
	{
		TestGame.Start(SavedGame(1, 10));
		Until(() => NetworkWatcher.Instance.hasInternet);
		HostCommands.Execute("click retentionButton");
		HostCommands.Execute("click fugitiveButton");
		// The list's own action button must respond to a plain click and start the special event.
		Assert.Equal("", HostCommands.Execute("click actionBtn"));
		Assert.Equal(GameMode.SpecialEvent, GameManager.Instance.currentGameMode);
	}

	[Fact]
	public void AfterAClaimTheDailyListKeepsTheClaimedDay()
	{
		TestGame.Start(SavedGame(1, 10));
		Until(() => NetworkWatcher.Instance.hasInternet);
		// Today's fugitive is marked killed without a fight, so the list opens after a claim.
		Engine.Run(() => FugitiveManager.Instance.OnTodaysFugitiveKilled());
		HostCommands.Execute("click retentionButton");
		HostCommands.Execute("click fugitiveButton");
		string shown = HostCommands.Execute("show");
		// The list must hold 28 entries, counted by how often the clone name appears in the dump,
		// with the first, day 1, marked claimed.
		Assert.Equal(28, shown.Split("FugitiveEntry(Clone)").Length - 1);
		Assert.Contains("dayLabel: DAY 1", shown);
		Assert.True(RetentionScreen.Instance.fugitiveContainer.GetChild(0).GetComponent<FugitiveEntryView>().claimed.activeInHierarchy);
	}

	[Fact]
	public void TheFugitiveTabOpensWithTodaysAndTheLastDayLeftOut()
	{
		TestGame.Start(SavedGame(1, 10));
		Until(() => NetworkWatcher.Instance.hasInternet);
		// Days whose reward rows could not be read are left out of the list.
		FugitiveManager.Instance.entries[0] = null;
		FugitiveManager.Instance.entries[27] = null;
		HostCommands.Execute("click retentionButton");
		Assert.Equal("", HostCommands.Execute("click fugitiveButton"));
		// With entries 0 and 27 nulled, 26 of the 28 must remain, and opening the tab must still
		// give an empty reply.
		Assert.Equal(26, HostCommands.Execute("show").Split("FugitiveEntry(Clone)").Length - 1);
	}

	[Fact]
	public void TheRetentionScreenClosesOffline_AndDoesNotOpen()
	{
		TestGame.Start(SavedGame(1, 1));
		Until(() => NetworkWatcher.Instance.hasInternet);
		HostCommands.Execute("click retentionButton");
		Assert.NotNull(RetentionScreen.Instance);

		// Pointing the server address at a port that does not answer cuts the connection;
		// advancing 30 seconds lets the watcher check again.
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:9");
		Engine.Advance(30);
		Until(() => !NetworkWatcher.Instance.hasInternet);
		// One tick after the loss the open screen must be closed and the connection message shown.
		Engine.Tick();
		Assert.Null(RetentionScreen.Instance);
		Assert.Contains("This feature needs an internet connection.", HostCommands.Execute("show"));

		// After the message is dismissed, the button must refuse to open the screen and show the
		// message again.
		HostCommands.Execute("ConfirmationWindow.OnOKButton");
		HostCommands.Execute("click retentionButton");
		Assert.Null(RetentionScreen.Instance);
		Assert.Contains("This feature needs an internet connection.", HostCommands.Execute("show"));
	}

	/// <summary>
	/// A data folder holding a game saved past the intro, at the given levels.
	/// </summary>
	static string SavedGame(int level, int maxLevel)
	{
		string data = TestGame.NewDataFolder();
		TestGame.Start(data, false);
		GameManager.Instance.startGameTutorial = null;
		GameManager.Instance.BountyLevel = level;
		GameManager.Instance.maxBountyLevelReached = maxLevel;
		// This save is what later starts on the folder resume from.
		GameStateManager.Instance.SaveToFile(false);
		return data;
	}

	static void TapUntil(Func<bool> condition)
	{
		// 3000 taps bound the loop, and the final assert fails the test instead of hanging when
		// the condition never turns true.
		for (int i = 0; i < 3000 && !condition(); i++)
		{
			HostCommands.Execute("GameplayScene.OnTap");
		}
		Assert.True(condition());
	}
}
