/*
 * Checks booting and persistence. One test boots a fresh game and waits for the login. The other
 * two change state in a data folder, pause the engine and start again from that folder to read the
 * state back.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The start: the scene boots as the host builds it, and a save is read back at the next start.
/// </summary>
[Collection("Engine")]
public class StartTests
{
	[Fact]
	public void TheSceneBootsWithNoErrorAndShowsTheFirstScreen()
	{
		TestGame.Start();
		// TestGame.Until ticks in real time for up to 15 seconds while the login reaches the
		// server.
		TestGame.Until(() => LoginManager.Instance.isAuthenticated);
		Assert.True(NetworkWatcher.Instance.hasInternet);
		Assert.Empty(Engine.Errors);
		string screen = HostCommands.Execute("show");
		Assert.Contains("goldText: 0", screen);
		Assert.Contains("label: Level 1", screen);
	}

	[Fact]
	public void WhatIsSavedComesBackAtTheNextStart()
	{
		string data = TestGame.NewDataFolder();
		TestGame.Start(data);
		GameManager.Instance.BountyLevel = 4;
		GameManager.Instance.maxBountyLevelReached = 4;
		GameManager.Instance.nickname = "Keeper";
		InventoryManager.Instance.totalGold = 1234;
		Engine.Pause(true);

		TestGame.Start(data);
		Assert.Equal(4, GameManager.Instance.BountyLevel);
		Assert.Equal("Keeper", GameManager.Instance.nickname);
		Assert.Equal(1234, (double)InventoryManager.Instance.totalGold);
		Assert.Contains("label: Level 4", HostCommands.Execute("show"));
	}

	[Fact]
	public void TheLanguageLegendaryItemsAndUnlockedPortraitsComeBackAtTheNextStart()
	{
		string data = TestGame.NewDataFolder();
		TestGame.Start(data);
		try
		{
			HostCommands.Execute("click settingsButton");
			HostCommands.Execute("SettingsWindow.OnLanguageButton");
			HostCommands.Execute("CheatsWindow_v2.OnSetAllLegendary");
			HostCommands.Execute("CheatsWindow_v2.UnlockRandomAvatar");
			Engine.Pause(true);
			// A new process starts in the first language.
			Locale.SetLocale("en_US");

			TestGame.Start(data);
			// The saved language, not the one just reset, names the level label.
			Assert.Contains("label: Nivel 1", HostCommands.Execute("show"));
			Assert.True(InventoryManager.Instance.currentWeapon.isLegendary);
			Assert.Contains(GraphicsManager.Instance.avatars.GetAllAvatars(), x => x.unlocked && x.category != ProfileAvatar.Category.Armor);
		}
		finally
		{
			// Restored even when an assert fails, so the following tests run in English.
			Locale.SetLocale("en_US");
		}
	}
}
