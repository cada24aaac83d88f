/*
 * Drives settings, cloud save, consent and reminders through HostCommands, the command strings a
 * player's taps produce, and checks the resulting manager fields, labels, audio sources and
 * pending notifications. Cloud tests first point FirebaseStorage.LocalRoot at a fresh folder and
 * sign out of both Firebase and Facebook, then use Until to tick frames while uploads and logins
 * finish. TurnCloudOn works on whichever scene was started last, so it must follow a
 * TestGame.Start. Locale and Engine.Version are global, so the tests that change them put them
 * back in finally blocks.
 */
using System;
using System.IO;
using Facebook.Unity;
using Firebase.Auth;
using Firebase.Storage;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Settings, cloud save, GDPR consent and reminders, as the player reaches them from the HUD.
/// </summary>
public class CloudTests
{
	/// <summary>
	/// Ids of the reminders the game can schedule; after notifications are switched off, none of
	/// these may remain pending.
	/// </summary>
	static readonly string[] Reminders = { "specialEvent", "freeChest", "freeCredits", "tournament", "idleGold2d", "idleGold7d" };

	[Fact]
	public void SettingsSoundMusicAndLanguageChangeTheirManagersAndLabels()
	{
		GameplayScene scene = TestGame.Start();
		Assert.Equal("", HostCommands.Execute("click settingsButton"));
		Text soundLabel = scene.settingsWindow.soundStatus.GetComponent<Text>();
		Assert.Equal("High", soundLabel.text);

		// The sound button cycles the volume: from the opening label High, one press gives volume
		// 0 and Off, and a second press gives Low.
		HostCommands.Execute("SettingsWindow.OnSoundButton");
		Assert.Equal(0, GameManager.Instance.soundVolume);
		Assert.Equal("Off", soundLabel.text);
		HostCommands.Execute("SettingsWindow.OnSoundButton");
		Assert.Equal("Low", soundLabel.text);
		// The press also plays the tap clip, which the SFX AudioSource reports as lastPlayedClip.
		Assert.Equal("interface_tap", GameObject.Find("AudioSourceSFX").GetComponent<AudioSource>().lastPlayedClip.name);

		AudioSource music = GameObject.Find("AudioSourceMusic").GetComponent<AudioSource>();
		Assert.True(music.isPlaying);
		HostCommands.Execute("SettingsWindow.OnMusicButton");
		Assert.Equal(0, GameManager.Instance.musicVolume);
		Assert.False(music.isPlaying);
		HostCommands.Execute("SettingsWindow.OnMusicButton");
		Assert.True(music.isPlaying);

		try
		{
			// One press moves to the next locale, so the sound label, still Low, is expected in
			// that locale's text.
			HostCommands.Execute("SettingsWindow.OnLanguageButton");
			Assert.Equal("Bajo", soundLabel.text);
		}
		finally
		{
			// The locale outlives this test, so the finally block steps through locales until
			// en_US is current again, even if the assertion failed.
			while (Locale.GetCurrentLocale() != "en_US")
			{
				Locale.SetNextLocale();
			}
		}
	}

	[Fact]
	public void TheAlienAdsButtonShowsItsSetting()
	{
		GameplayScene scene = TestGame.Start();
		// Forced off before the window opens, so the first label and the direction of the toggle
		// are known.
		GameManager.Instance.alienAdsEnabled = false;
		HostCommands.Execute("click settingsButton");
		Text adsLabel = scene.settingsWindow.alienAdsStatus.GetComponent<Text>();
		Assert.Equal("Off", adsLabel.text);

		HostCommands.Execute("SettingsWindow.OnAlienAdsButton");
		Assert.True(GameManager.Instance.alienAdsEnabled);
		Assert.Equal("On", adsLabel.text);
	}

	[Fact]
	public void NotificationsOffCancelsEveryReminder_OnSchedulesThemAgain()
	{
		GameplayScene scene = TestGame.Start();
		// Future dates for the special event and the free chest give those two reminders something
		// to schedule.
		FugitiveManager.Instance.nextEventDate = DateTime.Now.AddHours(1);
		BonusManager.Instance.freeChestDate = DateTime.Now.AddHours(2);
		HostCommands.Execute("click settingsButton");

		// This first press turns notifications on, and the freeChest and specialEvent reminders
		// are pending straight away.
		HostCommands.Execute("SettingsWindow.OnNotificationsButton");
		Assert.True(NotificationsManager.Instance.ApplicationNotificationsEnabled);
		Assert.Contains(NotificationManager.Pending, n => n.Id == "freeChest");
		Assert.Contains(NotificationManager.Pending, n => n.Id == "specialEvent");
		// The idle-gold reminder is checked only after Engine.Pause(true), the app-pause point at
		// which this test expects it to be scheduled.
		Engine.Pause(true);
		Assert.Contains(NotificationManager.Pending, n => n.Id == "idleGold7d");

		// The second press turns notifications off and clears every id in Reminders; the third
		// turns them on again and the chest reminder returns.
		HostCommands.Execute("SettingsWindow.OnNotificationsButton");
		Assert.Equal("Off", scene.settingsWindow.notificationsStatus.GetComponent<Text>().text);
		Assert.DoesNotContain(NotificationManager.Pending, n => Array.IndexOf(Reminders, n.Id) >= 0);

		HostCommands.Execute("SettingsWindow.OnNotificationsButton");
		Assert.Contains(NotificationManager.Pending, n => n.Id == "freeChest");
	}

	[Fact]
	public void GdprScreenShowsTheTextsOnFirstStart_AcceptedItIsNotShownAgain()
	{
		// A fresh data folder holds no stored consent, so the consent screen appears on the first
		// start.
		string data = TestGame.NewDataFolder();
		TestGame.Start(data);
		Assert.NotNull(GDPRScreen.Instance);

		HostCommands.Execute("GDPRScreen.OnViewPrivacyPolicy");
		Assert.Contains("PRIVACY POLICY", HostCommands.Execute("show"));
		HostCommands.Execute("GDPRScreen.OnCloseText");
		HostCommands.Execute("GDPRScreen.OnAccept");
		// Half a second lets the screen finish closing before Instance is expected to be null.
		Engine.Advance(0.5f);
		Assert.Null(GDPRScreen.Instance);

		// Starting again on the same folder reads the stored acceptance, so the screen is not
		// shown.
		TestGame.Start(data);
		Assert.True(GameStateManager.Instance.gdprAccepted);
		Assert.Null(GDPRScreen.Instance);
	}

	[Fact]
	public void CloudUploadThenTakingItOnAnotherDeviceRestoresTheState()
	{
		NewCloudAccount();
		TestGame.Start();
		InventoryManager.Instance.totalGold = 12345;
		TurnCloudOn();
		// The upload has landed once a gdata file exists under local-user in the local storage
		// root.
		Until(() => File.Exists(Path.Combine(FirebaseStorage.LocalRoot, "local-user", "gdata")));

		// A second start plays the other device: turning cloud on there finds the uploaded save
		// and opens the choice window.
		GameplayScene other = TestGame.Start();
		TurnCloudOn();
		Until(() => other.cloudSaveWindow.gameObject.activeInHierarchy);
		// A few frames for the window to fill in both device labels before they are read.
		Engine.Advance(0.2f);
		string shown = HostCommands.Execute("show");
		Assert.Contains("remoteSaveDevice", shown);
		Assert.Contains("localSaveDevice", shown);

		// Choosing with true asks for confirmation first; YES then loads the save, and the gold
		// from the first device comes back.
		HostCommands.Execute("CloudSaveWindow.OnButtonClick true");
		Assert.Contains("Keep the save from", HostCommands.Execute("show"));
		HostCommands.Execute("ConfirmationWindow.OnYESButton");
		Until(() => InventoryManager.Instance.totalGold == 12345);
		Assert.True(CloudSaveManager.Instance.Enabled);
	}

	[Fact]
	public void ARemoteSaveOfANewerVersionIsRefused()
	{
		NewCloudAccount();
		try
		{
			TestGame.Start();
			// The first device uploads while reporting version 9.0.0; the version then drops back,
			// so the second device is older than that save.
			Engine.Version = "9.0.0";
			InventoryManager.Instance.totalGold = 777;
			TurnCloudOn();
			Until(() => File.Exists(Path.Combine(FirebaseStorage.LocalRoot, "local-user", "gdata")));

			Engine.Version = "1.0.0";
			GameplayScene other = TestGame.Start();
			TurnCloudOn();
			Until(() => other.cloudSaveWindow.gameObject.activeInHierarchy);
			Engine.Advance(0.2f);
			// Taking that save brings the newer-save refusal; after closing it the local gold
			// stays, and cloud save ends both disabled and logged out.
			Assert.Contains("Newer save in older version", HostCommands.Execute("CloudSaveWindow.OnButtonClick true"));
			Assert.Equal("", HostCommands.Execute("OldVersionPopup.OnClose"));
			Engine.Advance(0.5f);
			Assert.NotEqual(777, InventoryManager.Instance.totalGold);
			Assert.False(CloudSaveManager.Instance.Enabled);
			Assert.False(CloudSaveManager.Instance.IsLoggedIn);
		}
		finally
		{
			Engine.Version = "1.0.0";
		}
	}

	// A new, empty cloud storage and no account signed in.
	static void NewCloudAccount()
	{
		// Each account gets its own storage folder, so a gdata file left by an earlier test cannot
		// satisfy a later wait.
		FirebaseStorage.LocalRoot = TestGame.NewDataFolder();
		FirebaseAuth.DefaultInstance.SignOut();
		FB.LogOut();
	}

	static void TurnCloudOn()
	{
		HostCommands.Execute("click settingsButton");
		HostCommands.Execute("SettingsWindow.OnCloudSaveButton");
		// Opens settings, presses the cloud save button, confirms with true, then waits for the
		// login to complete.
		HostCommands.Execute("CloudSaveWindow.OnButtonClick true");
		Assert.True(CloudSaveManager.Instance.Enabled);
		Until(() => CloudSaveManager.Instance.IsLoggedIn);
	}

	static void Until(Func<bool> condition)
	{
		// Ticks at most 150 frames; the condition is checked once more afterwards, so a timeout
		// ends in a failed assertion rather than a hang.
		for (int i = 0; i < 150 && !condition(); i++)
		{
			Engine.Tick();
		}
		Assert.True(condition());
	}
}
