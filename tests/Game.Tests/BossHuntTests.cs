/*
 * Plays the guild boss hunt and guild gifts through the game's managers and screens, while a
 * second guild member, Mate, calls the same server endpoints over HTTP. StartInAGuild sets up
 * every test: a fresh game with guilds unlocked, a guild created by the player and joined by the
 * mate, and the guild window open on its battle tab. Refreshed waits while asking the guild and
 * the hunt to refresh each frame, and FightAndKill plays a boss fight to its end by tapping. The
 * Until used here is TestGame's, brought in by the static using. Some tests change the server
 * state directly under its lock or restart the game on the same data path.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

/// <summary>
/// The guild boss hunt and gifts as a player meets them, with a guild mate as a plain HTTP client
/// of the server.
/// </summary>
public class BossHuntTests
{
	/// <summary>
	/// Another player, logged in on its own, calling the endpoints as the game does.
	/// </summary>
	sealed class Mate : RemotePlayer
	{
		public Mate(string nickname) : base(nickname)
		{
		}

		/// <summary>
		/// A fight bought and its boss killed: the hunt as the server answers.
		/// </summary>
		public JsonData Kill()
		{
			// Each kill first buys a fight for the mate; the kill's answer is the hunt as the
			// server holds it, with fields such as lives_left.
			Call("POST", "/profile/boss_hunt/buy_fight", "");
			return Call("POST", "/guilds/boss_hunt/kill", "");
		}
	}

	/// <summary>
	/// Each test starts with no guild on the server.
	/// </summary>
	public BossHuntTests()
	{
		// Clears the guilds so each test's new guild is the only one; the server state is shared
		// by all tests and changed under its lock.
		lock (TestGame.Server.State)
		{
			TestGame.Server.State.Area<GuildServerState>().Guilds.Clear();
		}
	}

	/// <summary>
	/// A new game with guilds unlocked, leading a new guild that a mate joined, on the guild
	/// window's battle tab with the hunt shown.
	/// </summary>
	static Mate StartInAGuild(string name)
	{
		// Starts with no data folder argument; the restart test later reuses this run's
		// Engine.PersistentDataPath.
		TestGame.Start();
		GameManager.Instance.startGameTutorial = null;
		// The highest bounty level is set to the level that unlocks guilds, and the wait below is
		// for guilds to report unlocked.
		GameManager.Instance.maxBountyLevelReached = GameManager.Instance.GetFeatureUnlockLevel("guilds");
		GuildManager guilds = GuildManager.Instance;
		Until(() => guilds.unlocked);
		Refreshed(() => guilds.IsReady());
		// The guild is made by the game's own coroutine with fixed banner and shield ids; the name
		// comes from the test, and the cup test finds its guild on the server by that name.
		guilds.StartCoroutine(guilds.CreateGuild(new GuildData { name = name, description = "", bannerId = "ABYSS", shieldId = "BIO" }, null));
		Until(() => guilds.activeGuild != null);
		Mate mate = new Mate("Mate" + name);
		// The mate joins by the new guild's id, and the guild is refreshed until both members are
		// seen.
		mate.Call("POST", "/guilds/join", "guild_id=" + guilds.activeGuild.id);
		Refreshed(() => guilds.activeGuild.members.Count == 2);
		GuildScreen.Spawn(guilds.activeGuild, "battle");
		Until(() => ChallengeManager.Instance.currentBossHunt != null);
		// One more frame after the hunt is known, before the tests read the tab.
		Engine.Tick();
		return mate;
	}

	/// <summary>
	/// Frames with the guild and its hunt refreshed (as their polls do) until the condition holds.
	/// </summary>
	static void Refreshed(Func<bool> condition)
	{
		Until(() =>
		{
			// Both refreshes are asked before the condition is checked, on every frame of the
			// wait.
			GuildManager.Instance.RefreshGuild();
			GuildManager.Instance.RefreshBossHunt(true);
			return condition();
		});
	}

	static ChallengeScreen Tab()
	{
		return GuildScreen.GetSubScreen<ChallengeScreen>();
	}

	/// <summary>
	/// The fight button of the battle tab, then taps at the boss until the fight is over.
	/// </summary>
	static void FightAndKill()
	{
		// Press returns whether the button reacted; the fight must start, then taps go on until
		// the guild window is back, which marks the fight's end.
		Assert.True(Tab().fightButton.Press());
		Until(() => GameManager.Instance.currentGameMode == GameMode.BossChallenge && GameManager.Instance.currentLevel != null);
		Until(() =>
		{
			HostCommands.Execute("GameplayScene.OnTap");
			return GuildScreen.Instance != null;
		});
	}

	[Fact]
	public void AFreeFightThenAPaidOne_TheCreditsGoOnceTheServerAgrees()
	{
		StartInAGuild("HUNTERS");
		// 40 credits: the first fight is free and the next costs 50, so 40 is too little for it.
		InventoryManager.Instance.totalCredits = 40;
		FightAndKill();
		// After the first kill two of the three lives are left, and the next fight costs 50.
		Until(() => ChallengeManager.Instance.currentBossHunt.livesLeft == 2);
		Assert.Equal(50, ChallengeManager.Instance.currentBossHunt.timer.GetFightCost());

		Tab().fightButton.Press();
		Assert.True(GameplayScene.Instance.notEnoughCredits.gameObject.activeSelf);
		Assert.Equal(GameMode.SinglePlayer, GameManager.Instance.currentGameMode);

		// With 120 credits nothing is taken at the press; only once the mode is BossChallenge are
		// 50 gone, 120 - 50 = 70.
		InventoryManager.Instance.totalCredits = 120;
		Tab().fightButton.Press();
		Assert.Equal(120.0, (double)InventoryManager.Instance.totalCredits);
		Until(() => GameManager.Instance.currentGameMode == GameMode.BossChallenge);
		Assert.Equal(70.0, (double)InventoryManager.Instance.totalCredits);
		Assert.True(ChallengeManager.Instance.challengeModeOn);
		Assert.Equal(1, ChallengeManager.Instance.currentBossHunt.timer.fightsBought);

		// Bailing out: back to the bounty, out of challenge mode.
		GuildScreen.Spawn(GuildManager.Instance.activeGuild, "battle");
		Engine.Tick();
		Tab().bailButton.Press();
		Assert.Equal(GameMode.SinglePlayer, GameManager.Instance.currentGameMode);
		Assert.Null(ChallengeManager.Instance.activeChallenge);
		Assert.False(ChallengeManager.Instance.challengeModeOn);
		Assert.Null(GuildScreen.Instance);
	}

	/// <summary>
	/// A fight started, then the guild left from its window while the fight goes on.
	/// </summary>
	static void FightThenLeave(string guild)
	{
		StartInAGuild(guild);
		Assert.True(Tab().fightButton.Press());
		Until(() => GameManager.Instance.currentGameMode == GameMode.BossChallenge && GameManager.Instance.currentLevel != null);
		bool left = false;
		// LeaveGuild runs as a coroutine and calls back when done, while the fight keeps running.
		GuildManager.Instance.StartCoroutine(GuildManager.Instance.LeaveGuild(() => left = true));
		Until(() => left);
	}

	[Fact]
	public void AFightLostAfterLeavingTheGuildIsStillReported()
	{
		FightThenLeave("DESERTERS");
		// A tiny life left makes the level fail soon; the loss must go through without any logged
		// error although the guild is gone.
		InventoryManager.Instance.currentLife = 0.001;
		Until(() => GameManager.Instance.currentLevel.levelFailed);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ABossKilledAfterLeavingTheGuildLeadsBackToTheStage()
	{
		FightThenLeave("RUNAWAYS");
		// Taps go on until the game is back in single-player mode, with no error logged on the
		// way.
		Until(() =>
		{
			HostCommands.Execute("GameplayScene.OnTap");
			return GameManager.Instance.currentGameMode == GameMode.SinglePlayer;
		});
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AKillTakesALife_TheLastOneWinsTheHunt()
	{
		Mate mate = StartInAGuild("SLAYERS");
		// The hunt starts with three lives: the mate's first kill leaves 2, the second 1, and the
		// player's fight takes the last.
		Assert.Equal(2, (int)mate.Kill()["lives_left"]);
		mate.Kill();
		Refreshed(() => ChallengeManager.Instance.currentBossHunt.livesLeft == 1);
		Engine.Tick();
		string id = ChallengeManager.Instance.currentBossHunt.bossHuntID;

		FightAndKill();
		// The last life taken wins the hunt with 0 lives left; the bonus type it gives is read for
		// the checks below.
		Until(() => ChallengeManager.Instance.currentBossHunt.status == BossHuntStatus.Won && ChallengeManager.Instance.currentBossHunt.livesLeft == 0);
		ItemType bonus = ChallengeManager.Instance.currentBossHunt.rewardType;
		Until(() => GuildManager.Instance.activeGuild.chat.elements.Exists(x => x is ChatBossHuntEvent));
		ChatBossHuntEvent died = (ChatBossHuntEvent)GuildManager.Instance.activeGuild.chat.elements.Find(x => x is ChatBossHuntEvent);
		// The chat event records a 2.0 reward percentage for that bonus type, which becomes the
		// guild's bonus once bossHuntsWon is 1.
		Assert.Equal(2.0, died.rewardPercentage);
		Assert.Equal(bonus, died.rewardType);
		Refreshed(() => ChallengeManager.Instance.previousBossHunt != null);
		// The won hunt moves to previousBossHunt and a new one is Upcoming.
		Assert.Equal(id, ChallengeManager.Instance.previousBossHunt.bossHuntID);
		Assert.Equal(BossHuntStatus.Upcoming, ChallengeManager.Instance.currentBossHunt.status);
		Refreshed(() => GuildManager.Instance.activeGuild.bossHuntsWon == 1);
		Assert.Equal(2.0, GuildManager.Instance.GetCurrentGuildBonus(bonus));
	}

	[Fact]
	public void TheLeaderChangesTheDifficulty_TheGuildHearsOfIt()
	{
		Mate mate = StartInAGuild("CLIMBERS");
		// The leader's press raises the hunt to tier 2 with 6 lives and a chat notice, while the
		// mate's request to change difficulty is answered with an error key.
		Tab().harderButton.Press();
		Until(() => ChallengeManager.Instance.currentBossHunt.tier == 2);
		Assert.Equal(6, ChallengeManager.Instance.currentBossHunt.totalLives);
		Until(() => GuildManager.Instance.activeGuild.chat.elements.Exists(x => x is ChatBossHuntTierChange));
		Assert.True(mate.Call("POST", "/guilds/boss_hunt/difficulty", "difficulty=1").Keys.Contains("error"));
	}

	[Fact]
	public void AHuntRewardIsTakenFromTheChatOnce_EvenAfterARestart()
	{
		Mate mate = StartInAGuild("WINNERS");
		string data = Engine.PersistentDataPath;
		// Three mate kills win the hunt and leave the player one pending reward.
		for (int i = 0; i < 3; i++)
		{
			mate.Kill();
		}
		Refreshed(() => GuildManager.Instance.activeGuild.pendingRewards.Count == 1);
		Engine.Pause(true);
		// Restart on the same data path, then the guild window is opened on its chat tab.
		TestGame.Start(data);
		GuildManager guilds = GuildManager.Instance;
		Until(() => guilds.unlocked);
		Refreshed(() => guilds.activeGuild != null);
		GuildScreen.Spawn(guilds.activeGuild, "chat");
		Engine.Tick();

		ChatScreen chat = GuildScreen.GetSubScreen<ChatScreen>();
		Button take = chat.msgContainer.Find("BHReward/SeeButton").GetComponent<Button>();
		// The pinned reward line must read the localized text with the arguments 1 and 50.
		Assert.Equal(Locale.GetString("GUILD_MESSAGE_BH_PINNED", 1, 50), chat.msgContainer.Find("BHReward/Label").GetComponent<Text>().text);
		// The first press gives 50 shards and one catalyst of the first kind; after a second
		// press, a refresh and a second of frames, shards are still 50 and no reward is pending.
		take.Press();
		Assert.Equal(50.0, InventoryManager.Instance.TotalShards);
		Assert.Equal(1, InventoryManager.Instance.totalCatalysts[0]);
		take.Press();
		Refreshed(() => true);
		Engine.Advance(1f);
		Assert.Empty(guilds.activeGuild.pendingRewards);
		Assert.Equal(50.0, InventoryManager.Instance.TotalShards);
	}

	[Fact]
	public void AGiftPastTheBudgetIsRefused_AMatesGiftIsOpenedOnce()
	{
		Mate mate = StartInAGuild("GIVERS");
		GuildManager guilds = GuildManager.Instance;
		GuildScreen.Instance.OnCloseButton();
		InventoryManager.Instance.totalCredits = 500;
		// Opens the chest screen from the inventory; half a second of frames lets it appear.
		HostCommands.Execute("InventoryScreen.OnShowChestScreen");
		Engine.Advance(0.5f);

		// With 500 credits this gift is refused with the budget message and nothing is charged.
		HostCommands.Execute("click gift_credits");
		Assert.Equal(Locale.GetString("GUILD_GIFTS_BUDGET"), GameplayScene.Instance.confirmationWindow.textContents.text);
		Assert.Equal(500.0, (double)InventoryManager.Instance.totalCredits);

		// The mate's gift gives 20 credits for a price of 100; the item JSON is URL-escaped into
		// the form.
		mate.Call("POST", "/guilds/gifts/create", "item=" + Uri.EscapeDataString("{\"type\":\"credits\",\"number\":20,\"price\":100}"));
		Refreshed(() => guilds.activeGuild.pendingGifts.Count == 1);
		Engine.Advance(0.5f);
		HostCommands.Execute("click pendingButton");
		HostCommands.Execute("click Open");
		// Opening it adds its 20 credits: 500 + 20 = 520.
		Until(() => InventoryManager.Instance.totalCredits == 520);
		Refreshed(() => guilds.activeGuild.pendingGifts.Count == 0);

		// A gift made on another device (not among this one's) is charged when its receipt comes.
		bool sent = false;
		guilds.StartCoroutine(guilds.CreateGift(JsonMapper.ToObject("{\"type\":\"credits\",\"number\":20,\"price\":100}"), ok => sent = ok));
		Until(() => sent);
		// Clearing the local list of issued gifts makes this gift look made on another device; its
		// receipt then charges the price of 100, 520 - 100 = 420, and a second fetch charges
		// nothing more.
		guilds.issuedGifts.Clear();
		guilds.StartCoroutine(guilds.GetGuildGiftReceipts());
		Until(() => InventoryManager.Instance.totalCredits == 420);
		guilds.StartCoroutine(guilds.GetGuildGiftReceipts());
		Engine.Advance(0.5f);
		Assert.Equal(420.0, (double)InventoryManager.Instance.totalCredits);
	}

	[Fact]
	public void AGiftReceiptKeepsItsDateOnAFrenchDevice()
	{
		StartInAGuild("DATES");
		GuildManager guilds = GuildManager.Instance;
		bool sent = false;
		guilds.StartCoroutine(guilds.CreateGift(JsonMapper.ToObject("{\"type\":\"credits\",\"number\":20,\"price\":100}"), ok => sent = ok));
		Until(() => sent);
		lock (TestGame.Server.State)
		{
			// Backdates the last gift on the server by three days.
			TestGame.Server.State.Area<BossHuntServerState>().Gifts.Last().At = DateTime.UtcNow.AddDays(-3);
		}
		guilds.issuedGifts.Clear();
		// The receipts are fetched under the French culture; the issued date must still come out
		// more than two days old.
		TestGame.InCulture("fr-FR", () =>
		{
			guilds.StartCoroutine(guilds.GetGuildGiftReceipts());
			Until(() => guilds.issuedGifts.Count == 1);
		});
		Assert.True(guilds.issuedGifts[0].issued < DateTime.Now.AddDays(-2));
	}

	[Fact]
	public void PausingBeforeTheNextHuntRemindsOfIt()
	{
		Mate mate = StartInAGuild("SLEEPERS");
		for (int i = 0; i < 3; i++)
		{
			mate.Kill();
		}
		// Three kills win the hunt, so the next one is Upcoming.
		Refreshed(() => ChallengeManager.Instance.currentBossHunt.status == BossHuntStatus.Upcoming);
		Engine.Pause(true);
		// Pausing must schedule a reminder with id guilds_next_fight firing within 5 seconds of
		// the next hunt's start; resuming must remove every guilds_ notification.
		NotificationManager.Scheduled reminder = NotificationManager.Pending.Find(x => x.Id == "guilds_next_fight");
		Assert.True(Math.Abs((reminder.FireTime - ChallengeManager.Instance.currentBossHunt.startTime).TotalSeconds) < 5);
		Engine.Pause(false);
		Assert.DoesNotContain(NotificationManager.Pending, x => x.Id.StartsWith("guilds_"));
	}

	[Fact]
	public void TheCupTiersReachedShowUnlocked_TheOthersLocked()
	{
		StartInAGuild("CUPS");
		lock (TestGame.Server.State)
		{
			BossHuntServerState hunts = TestGame.Server.State.Area<BossHuntServerState>();
			// Sets this guild's cups to 7 directly on the server, finding the guild by name.
			hunts.Current.First(x => x.Key.Name == "CUPS").Value.Cups = 7;
		}
		Refreshed(() => ChallengeManager.Instance.currentBossHunt.currentCups == 7);
		Engine.Tick();
		Tab().cupRewardsButton.Press();
		CupRewardsInfo info = GameplayScene.Instance.uiRoot.Find("CupRewardsInfo(Clone)").GetComponent<CupRewardsInfo>();
		// With 7 cups the first tier shows unlocked and the second locked.
		Assert.True(info.unlockedMarkers[0].activeSelf);
		Assert.True(info.lockedMarkers[1].activeSelf);
		Assert.False(info.unlockedMarkers[1].activeSelf);
	}
}
