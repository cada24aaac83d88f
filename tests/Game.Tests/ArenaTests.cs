/*
 * Checks the arena tournament and the league event end to end, driving the game through
 * HostCommands and Engine frames against the test server held in TestGame.Server. Each test builds
 * on StartAtArena, which starts a game, logs in and opens the arena window, and most also use
 * PlayAStage, which clears one tournament stage for a score of 1. A second player is played by
 * Login and Post, which call the server's HTTP endpoints directly with a bearer token. Waits go
 * through Until, which ticks frames until a condition holds, and ServerScore reads the server's
 * own state under a lock. Restarts reuse the same data folder to check what the game kept.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The arena tournament and the league events as a player meets them; another player posts its
/// scores as a plain HTTP client of the server.
/// </summary>
public class ArenaTests
{
	/// <summary>
	/// One client is shared by every test for the second player's calls; each call blocks on Result
	/// or Send, so it is over before the test goes on.
	/// </summary>
	static readonly HttpClient http = new HttpClient();

	/// <summary>
	/// Each test starts with no tournament and no league event on the server.
	/// </summary>
	public ArenaTests()
	{
		// The server state is static and shared by all tests, and xUnit makes a new instance for
		// each test, so this reset runs before every test, under the same lock that ServerScore
		// takes.
		lock (TestGame.Server.State)
		{
			ArenaState arena = TestGame.Server.State.Area<ArenaState>();
			arena.Tournaments.Clear();
			arena.Events.Clear();
			arena.ScoreGrace = TimeSpan.Zero;
		}
	}

	[Fact]
	public void ATournamentStagesKillsPostAScoreAndGiveARank_AHigherScoreOfAnotherPlayerPassesIt()
	{
		string data = TestGame.NewDataFolder();
		StartAtArena(data);
		Assert.Contains("Play to join the tournament.", HostCommands.Execute("show"));

		PlayAStage();
		Assert.Equal(GameMode.Tournament, GameManager.Instance.currentGameMode);
		Tournament tournament = MultiplayerManager.Instance.currentTournament;
		// Waits for the server to hold a score of 1 under this player's id; ServerScore gives -1
		// until that entry exists.
		Until(() => ServerScore(tournament.tournamentID, MultiplayerManager.Instance.userID) == 1);
		Assert.Equal(1, tournament.currentRank);
		Assert.Contains("Score 1 - Rank 1", HostCommands.Execute("show"));

		// Bob, a new player, posts 5 against Hero's 1, so after the arena button is clicked again
		// the wait is for Hero to drop to rank 2.
		Post(Login("Bob"), "/arena/score", "tournament_id=" + tournament.tournamentID + "&score=5");
		HostCommands.Execute("click arenaButton");
		Until(() => tournament.currentRank == 2);
		// A tenth of a simulated second of frames lets the window show the new ranking before it
		// is read.
		Engine.Advance(0.1f);
		string shown = HostCommands.Execute("show");
		Assert.Contains("scoreLabel: Score: 1", shown);
		Assert.Contains("rankLabel: Rank 2", shown);
		Assert.Contains("Entry: 1. Bob 5", shown);
		Assert.Contains("OwnEntry: 2. Hero 1", shown);

		// A restart keeps the joined tournament and its score.
		Engine.Pause(true);
		TestGame.Start(data);
		Until(() => MultiplayerManager.Instance.currentTournament != null && MultiplayerManager.Instance.currentTournament.TournamentJoined);
		Assert.Equal(1, MultiplayerManager.Instance.currentTournament.currentScore);
	}

	[Fact]
	public void TheTournamentAndTheLeagueAreOpenOnADeviceWithABuddhistCalendar()
	{
		// The Thai culture uses the Buddhist calendar, whose years run 543 ahead of the Gregorian
		// ones; the tournament must still be Active and the league's end still in the future.
		TestGame.InCulture("th-TH", () => StartAtArena(TestGame.NewDataFolder()));
		Assert.Equal(TournamentStatus.Active, MultiplayerManager.Instance.currentTournament.status);
		Assert.True(GameEventsManager.Instance.currentEvent.endDate > DateTime.Now);
	}

	[Fact]
	public void AClosedTournamentsRewardIsCollectedOnceForItsRank()
	{
		string data = TestGame.NewDataFolder();
		StartAtArena(data);
		PlayAStage();
		Tournament tournament = MultiplayerManager.Instance.currentTournament;
		// Bob posts 0, so Hero's 1 leads the tournament alone.
		Post(Login("Bob"), "/arena/score", "tournament_id=" + tournament.tournamentID + "&score=0");
		Until(() => ServerScore(tournament.tournamentID, MultiplayerManager.Instance.userID) == 1);

		// Ends the tournament on the server; then the arena button is clicked and the wait is for
		// the reward to become pending.
		http.PostAsync(TestGame.Server.Url + "/arena/end", new StringContent("")).Result.EnsureSuccessStatusCode();
		HostCommands.Execute("click arenaButton");
		Until(() => MultiplayerManager.Instance.IsRewardPending());
		Engine.Advance(0.1f);
		Assert.Equal(GameMode.SinglePlayer, GameManager.Instance.currentGameMode);
		// Once closed, the game is back in single-player mode and the rank reads 0, while the
		// result line still shows rank 1.
		Assert.Equal(0, tournament.currentRank);
		Assert.Contains("You finished: Rank 1 - sole winner", HostCommands.Execute("show"));

		// The sole winner's tier: credits, shards, arena points, a gold arena chest and the arena's
		// first exclusive item.
		InventoryManager inventory = InventoryManager.Instance;
		double credits = inventory.totalCredits;
		// The collect button is clicked and the collect method is also called directly; credits
		// still rise by 200 in all, so the reward counts once.
		HostCommands.Execute("click collectButton");
		HostCommands.Execute("MultiplayerManager.CollectTournamentReward");
		Assert.Equal(credits + 200, (double)inventory.totalCredits);
		Assert.Equal(50.0, (double)inventory.TotalShards);
		Assert.Equal(30L, MultiplayerManager.Instance.arenaPoints);
		Assert.Equal(1L, (long)inventory.arenaGoldChestNumber);
		Assert.True(inventory.GetInventoryItem("Fire Weapon 1").IsUnlocked);
		Assert.Equal(1, MultiplayerManager.Instance.arenaTiers[0].nbWins);

		// Not again after a restart: the next tournament is the current one.
		Engine.Pause(true);
		TestGame.Start(data);
		// After the restart the game must move on to a tournament with another id; the closed
		// one's reward must not be pending again, and credits and arena points stay at what the
		// first collection gave.
		Until(() => MultiplayerManager.Instance.currentTournament != null && MultiplayerManager.Instance.currentTournament.tournamentID != tournament.tournamentID);
		Assert.False(MultiplayerManager.Instance.IsRewardPending());
		Assert.Equal(credits + 200, (double)InventoryManager.Instance.totalCredits);
		Assert.Equal(30L, MultiplayerManager.Instance.arenaPoints);
	}

	[Fact]
	public void TheLeagueEventViewShowsTheServersState_ActiveWaitingAndThePreviousTopList()
	{
		string data = TestGame.NewDataFolder();
		StartAtArena(data);
		PlayAStage();
		// forceRefresh is set before every frame of this wait, so the event keeps being fetched
		// until its player score reads 1.
		Until(() => GameEventsManager.Instance.currentEvent != null && GameEventsManager.Instance.currentEvent.GetPlayerScore() == 1, () => GameEventsManager.Instance.forceRefresh = true);

		HostCommands.Execute("click eventsButton");
		Until(() => HostCommands.Execute("show").Contains("Entry: 1. Hero 1"));
		string shown = HostCommands.Execute("show");
		Assert.Contains("title: Space League", shown);
		Assert.Contains("League ends in", shown);
		// With Hero the only player, the score line shows rank 1 in the Purple tier.
		Assert.Contains("scoreLabel: Score: 1 - Rank 1 - Purple (Rank 1)", shown);
		Assert.Contains("badgeName: Ranks 2-3", shown);

		// Over, and the next one announced: the wait, the previous top list, and the rank-1 tier's
		// rewards with its medal.
		double credits = InventoryManager.Instance.totalCredits;
		// Ends the league with the next one due in 3600 seconds; as a little time passes before
		// the view is read, the countdown shows 00:59 and some seconds.
		http.PostAsync(TestGame.Server.Url + "/events/end", new StringContent("wait=3600", Encoding.UTF8, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();
		Until(() => HostCommands.Execute("show").Contains("playerResult"));
		shown = HostCommands.Execute("show");
		Assert.Contains("Next league starts in 00:59:", shown);
		Assert.Contains("eventName: Space League", shown);
		Assert.Contains("playerResult: You finished <color=yellow>1</color> of <color=yellow>1</color>", shown);
		Assert.Contains("UserName: Hero", shown);
		Assert.DoesNotContain("League ends in", shown);
		// The rank-1 tier's 500 credits and one Purple medal are given when the end is seen, with
		// no collect step.
		Assert.Equal(credits + 500, (double)InventoryManager.Instance.totalCredits);
		Assert.Equal(1, InventoryManager.Instance.medals[EventBadge.Purple]);

		// Given once: kept over a restart, not given again.
		Engine.Pause(true);
		TestGame.Start(data);
		// Waits for the previous event to be loaded after the restart, then a second of frames,
		// before checking that the medal and credits were not given again.
		Until(() => GameEventsManager.Instance.previousEvent != null);
		Engine.Advance(1f);
		Assert.Equal(1, InventoryManager.Instance.medals[EventBadge.Purple]);
		Assert.Equal(credits + 500, (double)InventoryManager.Instance.totalCredits);
	}

	[Fact]
	public void SkillPointsLeaveTheArenaMonstersLifeAsItIsWithout()
	{
		StartAtArena(TestGame.NewDataFolder());
		// The arena monster's life is taken before the skill point is spent and compared, to six
		// decimal places, after the tournament stage has started.
		double life = MultiplayerManager.Instance.calculateBaseLifeForArena();
		InventoryManager.Instance.skillPoints = 1;
		HostCommands.Execute("click skillsButton");
		HostCommands.Execute("SkillsScreen.OnAddAttackPoint");
		Assert.Equal(1, InventoryManager.Instance.skillPointsAssigned[(int)SkillType.Attack]);

		HostCommands.Execute("click arenaButton");
		HostCommands.Execute("click playButton");
		Assert.Equal(GameMode.Tournament, GameManager.Instance.currentGameMode);
		Assert.Equal(life, MultiplayerManager.Instance.GetArenaMonsterLife(), 6);
	}

	/// <summary>
	/// A new game past the intro, at a level that opens the arena and the events, logged in, with
	/// the tournament fetched; the arena window open.
	/// </summary>
	static void StartAtArena(string data)
	{
		// Uses the given data folder, so a later restart on the same folder reloads what this run
		// saved.
		TestGame.Start(data);
		Until(() => LoginManager.Instance.isAuthenticated);
		Engine.Run(() =>
		{
			GameManager.Instance.startGameTutorial = null;
			GameManager.Instance.nickname = "Hero";
			// The highest bounty level is set to the level that unlocks events; the nickname Hero
			// sent with the profile is the name the ranking checks look for.
			GameManager.Instance.maxBountyLevelReached = GameManager.Instance.GetFeatureUnlockLevel("events");
			LoginManager.Instance.RequestUpdateProfile();
		});
		// Waits until a tournament can be played and a league event is loaded before opening the
		// arena window.
		Until(() => MultiplayerManager.Instance.CanPlayTournament() && GameEventsManager.Instance.currentEvent != null);
		HostCommands.Execute("click arenaButton");
	}

	/// <summary>
	/// The arena window's play button, then taps until the tournament stage is cleared.
	/// </summary>
	static void PlayAStage()
	{
		HostCommands.Execute("click playButton");
		Tournament tournament = MultiplayerManager.Instance.currentTournament;
		// At most 3000 taps, stopping as soon as the score leaves 0; the stage must end with a
		// score of exactly 1.
		for (int i = 0; i < 3000 && tournament.currentScore == 0; i++)
		{
			HostCommands.Execute("GameplayScene.OnTap");
		}
		Assert.Equal(1, tournament.currentScore);
	}

	static string Login(string nickname)
	{
		// A random GUID in N format (32 hex digits) is the device id, so each call logs in a new
		// player; the token field of the JSON answer is returned.
		string answer = http.PostAsync(TestGame.Server.Url + "/login", Form("device_id=" + Guid.NewGuid().ToString("N") + "&nickname=" + nickname)).Result.Content.ReadAsStringAsync().Result;
		return (string)LitJson.JsonMapper.ToObject(answer)["token"];
	}

	static void Post(string token, string path, string form)
	{
		HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, TestGame.Server.Url + path);
		message.Content = Form(form);
		message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
		// Sent synchronously; EnsureSuccessStatusCode throws on any non-2xx answer and so fails
		// the test.
		http.Send(message).EnsureSuccessStatusCode();
	}

	static StringContent Form(string form)
	{
		return new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded");
	}

	static int ServerScore(string tournamentID, string userID)
	{
		lock (TestGame.Server.State)
		{
			ServerTournament tournament = TestGame.Server.State.Area<ArenaState>().Tournaments.Find(x => x.ID == tournamentID);
			ServerEntry entry;
			// Gives -1 when the tournament is not on the server or this user has no entry in it,
			// so a wait for a real score keeps going.
			return tournament != null && tournament.Entries.TryGetValue(userID, out entry) ? entry.Score : -1;
		}
	}

	static void Until(Func<bool> done, Action meanwhile = null)
	{
		// Up to 1000 rounds, each running meanwhile, one engine frame and a 5 ms sleep; the
		// condition is then asserted, so running out of rounds fails the test at that assertion.
		for (int i = 0; i < 1000 && !done(); i++)
		{
			if (meanwhile != null)
			{
				meanwhile();
			}
			Engine.Tick();
			Thread.Sleep(5);
		}
		Assert.True(done());
	}
}
