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

/// <summary>
/// The guild boss hunt and gifts as a player meets them, with a guild mate as a plain HTTP client
/// of the server.
/// </summary>
public class BossHuntTests
{
	/// <summary>
	/// Another player, logged in on its own, calling the endpoints as the game does.
	/// </summary>
	sealed class Mate
	{
		static readonly HttpClient http = new HttpClient();
		readonly string token;

		public Mate(string nickname)
		{
			token = (string)Call("POST", "/login", "device_id=" + Guid.NewGuid().ToString("N") + "&nickname=" + nickname)["token"];
		}

		public JsonData Call(string method, string path, string form = null)
		{
			HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), TestGame.Server.Url + path);
			if (form != null)
			{
				message.Content = new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded");
			}
			message.Headers.Authorization = token == null ? null : new AuthenticationHeaderValue("Bearer", token);
			return JsonMapper.ToObject(http.Send(message).Content.ReadAsStringAsync().Result);
		}

		/// <summary>
		/// A fight bought and its boss killed: the hunt as the server answers.
		/// </summary>
		public JsonData Kill()
		{
			Call("POST", "/profile/boss_hunt/buy_fight", "");
			return Call("POST", "/guilds/boss_hunt/kill", "");
		}
	}

	/// <summary>
	/// A new game with guilds unlocked, leading a new guild that a mate joined, on the guild
	/// window's battle tab with the hunt shown.
	/// </summary>
	static Mate StartInAGuild(string name)
	{
		TestGame.Start();
		GameManager.Instance.startGameTutorial = null;
		GameManager.Instance.maxBountyLevelReached = GameManager.Instance.GetFeatureUnlockLevel("guilds");
		GuildManager guilds = GuildManager.Instance;
		Until(() => guilds.unlocked);
		Refreshed(() => guilds.IsReady());
		guilds.StartCoroutine(guilds.CreateGuild(new GuildData { name = name, description = "", bannerId = "ABYSS", shieldId = "BIO" }, null));
		Until(() => guilds.activeGuild != null);
		Mate mate = new Mate("Mate" + name);
		mate.Call("POST", "/guilds/join", "guild_id=" + guilds.activeGuild.id);
		Refreshed(() => guilds.activeGuild.members.Count == 2);
		GuildScreen.Spawn(guilds.activeGuild, "battle");
		Until(() => ChallengeManager.Instance.currentBossHunt != null);
		Engine.Tick();
		return mate;
	}

	/// <summary>
	/// Frames until the condition holds (the server answers in real time).
	/// </summary>
	static void Until(Func<bool> condition)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!condition())
		{
			Assert.True(clock.ElapsedMilliseconds < 15000, "timed out");
			Engine.Tick();
			System.Threading.Thread.Sleep(1);
		}
	}

	/// <summary>
	/// Frames with the guild and its hunt refreshed (as their polls do) until the condition holds.
	/// </summary>
	static void Refreshed(Func<bool> condition)
	{
		Until(() =>
		{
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
		Assert.True(Tab().fightButton.Press());
		Until(() => GameManager.Instance.currentGameMode == GameMode.BossChallenge && GameManager.Instance.currentLevel != null);
		int n = 0;
		Until(() =>
		{
			string o = HostCommands.Execute("GameplayScene.OnTap");
			if (n++ % 50 == 0) { Level l = GameManager.Instance.currentLevel; Monster m = l != null ? l.GetCurrentMonster() : null; Console.WriteLine(o + " mode " + GameManager.Instance.currentGameMode + " monster " + (m == null ? "null" : m.monsterID + " " + m.currentLife + "/" + m.totalLife + " " + m.monsterType) + " hero " + InventoryManager.Instance.currentLife + " failed " + (l != null && l.levelFailed) + " fulfilled " + (l != null && l.levelObjectiveFulfilled)); }
			return GuildScreen.Instance != null;
		});
	}

	[Fact]
	public void AFreeFightThenAPaidOne_TheCreditsGoOnceTheServerAgrees()
	{
		StartInAGuild("HUNTERS");
		InventoryManager.Instance.totalCredits = 40;
		FightAndKill();
		Until(() => ChallengeManager.Instance.currentBossHunt.livesLeft == 2);
		Assert.Equal(50, ChallengeManager.Instance.currentBossHunt.timer.GetFightCost());

		Tab().fightButton.Press();
		Assert.True(GameplayScene.Instance.notEnoughCredits.gameObject.activeSelf);
		Assert.Equal(GameMode.BossChallenge, GameManager.Instance.currentGameMode);
		Assert.Null(GameManager.Instance.currentLevel);

		InventoryManager.Instance.totalCredits = 120;
		Tab().fightButton.Press();
		Assert.Equal(120.0, (double)InventoryManager.Instance.totalCredits);
		Until(() => GameManager.Instance.currentLevel != null);
		Assert.Equal(70.0, (double)InventoryManager.Instance.totalCredits);
		Assert.Equal(GameMode.BossChallenge, GameManager.Instance.currentGameMode);
		Assert.Equal(1, ChallengeManager.Instance.currentBossHunt.timer.fightsBought);
	}
}
