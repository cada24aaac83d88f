/*
 * Plays the guild features end to end: the game runs in the engine against the test server, while
 * each OtherPlayer logs in on its own and calls the same HTTP endpoints to create, join, accept,
 * kick and chat. The constructor empties the server's guild list, and StartUnlocked then starts a
 * game, raises the highest level reached to the guild unlock level and waits for the first guild
 * reply. There are three ways to wait: Until ticks frames, Refreshed also forces a guild refresh
 * on each of them, and Settle ticks for half a second of wall time when a refusal leaves nothing
 * to wait for. Shown and Children find UI components, so the tests press the same buttons a player
 * would.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

/// <summary>
/// Guilds as a player meets them, with the other players as plain HTTP clients of the server.
/// </summary>
public class GuildsTests
{
	/// <summary>
	/// Another player: a login of its own, then the guild endpoints as the game calls them.
	/// </summary>
	sealed class OtherPlayer : RemotePlayer
	{
		public OtherPlayer(string nickname) : base(nickname)
		{
		}

		/// <summary>
		/// Returns the new guild's id from the create reply; closed is sent as is_private in the
		/// bool's text form, True or False.
		/// </summary>
		public string CreateGuild(string name, bool closed = false)
		{
			return (string)Call("POST", "/guilds/create", "name=" + name + "&is_private=" + closed)["guild"]["id"];
		}

		/// <summary>
		/// The caller's current guild, as /guilds/current returns it.
		/// </summary>
		public JsonData Guild()
		{
			return Call("GET", "/guilds/current")["guild"];
		}
	}

	/// <summary>
	/// Each test starts with no guild on the server.
	/// </summary>
	public GuildsTests()
	{
		// Cleared under the State lock, the same object the tests lock before they change server
		// data.
		lock (TestGame.Server.State)
		{
			TestGame.Server.State.Area<GuildServerState>().Guilds.Clear();
		}
	}

	/// <summary>
	/// A new game with guilds unlocked, logged in, its first guild request answered (it auto-joins
	/// the fullest open guild, if any).
	/// </summary>
	static GuildManager StartUnlocked()
	{
		TestGame.Start();
		// Setting the highest level reached to the unlock level lets GuildManager turn unlocked on
		// during a later frame.
		GameManager.Instance.maxBountyLevelReached = GameManager.Instance.GetFeatureUnlockLevel("guilds");
		GuildManager guilds = GuildManager.Instance;
		Until(() => guilds.unlocked);
		// IsReady waits on a server reply, so the guild is refreshed on each frame until that
		// reply has been handled.
		Refreshed(() => guilds.IsReady());
		return guilds;
	}

	/// <summary>
	/// Frames with the guild refreshed (as its minute poll does) until the condition holds.
	/// </summary>
	static void Refreshed(Func<bool> condition)
	{
		Until(() =>
		{
			// A refresh is requested before every check, so a change made on the server is fetched
			// without waiting for the regular poll.
			GuildManager.Instance.RefreshGuild();
			return condition();
		});
	}

	/// <summary>
	/// Frames for a while, for a request whose refusal shows nothing.
	/// </summary>
	static void Settle()
	{
		// Uses wall-clock time rather than a frame count, because the server answers in real time;
		// the 1 ms sleep spaces out the ticks.
		Stopwatch clock = Stopwatch.StartNew();
		while (clock.ElapsedMilliseconds < 500)
		{
			Engine.Tick();
			System.Threading.Thread.Sleep(1);
		}
	}

	/// <summary>
	/// The components of that type on the children of the parent.
	/// </summary>
	static List<T> Children<T>(Transform parent) where T : Component
	{
		List<T> found = new List<T>();
		foreach (Transform child in parent)
		{
			// Searches direct children only, adding every component of type T found on each of
			// them.
			found.AddRange(child.gameObject.GetComponents<T>());
		}
		return found;
	}

	/// <summary>
	/// The first shown component of that type under the UI root.
	/// </summary>
	static T Shown<T>(Transform parent = null) where T : Component
	{
		// Searches depth-first in child order and skips inactive subtrees; a child's own component
		// wins over its descendants, and null means nothing shown matched.
		foreach (Transform child in parent ?? GameplayScene.Instance.uiRoot)
		{
			if (!child.gameObject.activeInHierarchy)
			{
				continue;
			}
			T found = child.gameObject.GetComponents<T>().Length > 0 ? child.gameObject.GetComponents<T>()[0] : Shown<T>(child);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	[Fact]
	public void CreatingAGuildChargesTheCreditsOnceTheServerAgrees()
	{
		GuildManager guilds = StartUnlocked();
		// A rival takes the name ALPHA first, so the game's later attempt with that name is
		// refused by the server.
		new OtherPlayer("Rival").CreateGuild("ALPHA");
		// 249 credits is one short: the later drop from 300 to 50 shows that creating a guild
		// costs 250.
		InventoryManager.Instance.totalCredits = 249;
		GameplayScene.Instance.OnGuildButton();
		Shown<GuildPreScreen>().OnCreateGuild();
		CreateGuildScreen create = Shown<CreateGuildScreen>();

		// An empty name is turned down locally with the no-name message.
		create.OnAction();
		Assert.Equal(Locale.GetString("GUILD_ERROR_NO_NAME"), GameplayScene.Instance.confirmationWindow.textContents.text);

		create.guildName.text = "BETA";
		create.OnAction();
		Assert.True(GameplayScene.Instance.notEnoughCredits.gameObject.activeSelf);

		InventoryManager.Instance.totalCredits = 300;
		create.guildName.text = "ALPHA";
		// The server refuses ALPHA and nothing is shown, so Settle waits, and the unchanged 300
		// shows that credits are charged only once the server agrees.
		create.OnAction();
		Settle();
		Assert.Null(guilds.activeGuild);
		Assert.Equal(300.0, (double)InventoryManager.Instance.totalCredits);

		create.guildName.text = "BETA";
		create.OnAction();
		Until(() => GuildScreen.Instance != null);
		Assert.Equal(50.0, (double)InventoryManager.Instance.totalCredits);
		Assert.Equal(GuildMember.Role.Leader, guilds.activeGuild.localPlayer.role);
	}

	[Fact]
	public void APrivateGuildCreatedOnTheScreenTakesJoinRequests()
	{
		GuildManager guilds = StartUnlocked();
		InventoryManager.Instance.totalCredits = 250;
		GameplayScene.Instance.OnGuildButton();
		Shown<GuildPreScreen>().OnCreateGuild();
		// The name is typed through host commands, and the Close click makes the guild private, as
		// the pending join status below confirms.
		HostCommands.Execute("type guildName gate");
		HostCommands.Execute("click Close");
		HostCommands.Execute("CreateGuildScreen.OnAction");
		Until(() => guilds.activeGuild != null);

		OtherPlayer asking = new OtherPlayer("Knocker");
		Assert.Equal("pending", (string)asking.Call("POST", "/guilds/join", "guild_id=" + guilds.activeGuild.id)["membership_status"]);
	}

	[Fact]
	public void APlayerFindsAGuildByNameAndJoinsItTwiceADayAtMost()
	{
		GuildManager guilds = StartUnlocked();
		string[] names = { "GAMMA", "DELTA", "EPSILON" };
		foreach (string name in names)
		{
			new OtherPlayer("Leader" + name).CreateGuild(name);
		}

		foreach (string name in names)
		{
			FindGuild find = FindGuild.Spawn();
			// Lower-case search text is still expected to find the upper-case guild name.
			find.guildName.text = name.ToLower();
			find.OnSearchGuild();
			Until(() => Shown<GuildThumbSmall>(find.container) != null);
			// Clicks the first entry in the result list.
			HostCommands.Execute("click container/entryPrefab(Clone)");
			Shown<GuildInfoPanel>().OnTryJoin();
			// The third join is expected to be refused, so no guild screen opens for EPSILON and
			// the confirmation shows the join-limit message with the arguments 2 and 24.0.
			if (name != "EPSILON")
			{
				Until(() => GuildScreen.Instance != null && GuildScreen.Instance.guild.name == name);
				GuildScreen.Instance.OnCloseButton();
			}
		}

		Assert.Equal(Locale.GetString("JOIN_GUILD_MULTIPLE", 2, 24.0), GameplayScene.Instance.confirmationWindow.textContents.text);
		// Joining DELTA moved the player out of GAMMA, and DELTA now holds its leader plus this
		// player, 2 members.
		Assert.Equal("DELTA", guilds.activeGuild.name);
		Assert.Equal(2, guilds.activeGuild.memberCount);
	}

	[Fact]
	public void AJoinRequestToAClosedGuildWaitsForItsLeader()
	{
		GuildManager guilds = StartUnlocked();
		OtherPlayer leader = new OtherPlayer("Gatekeeper");
		leader.CreateGuild("CLOSED", true);
		FindGuild find = FindGuild.Spawn();
		find.guildName.text = "closed";
		find.OnSearchGuild();
		Until(() => Shown<GuildThumbSmall>(find.container) != null);
		HostCommands.Execute("click container/entryPrefab(Clone)");
		Shown<GuildInfoPanel>().OnTryJoin();
		// The request-sent message shows that the join is waiting and not yet done.
		Until(() => GameplayScene.Instance.confirmationWindow.textContents.text == Locale.GetString("GUILD_MESSAGE_REQUEST_CONTENT"));

		// The leader accepts the first pending request by its id, then refreshes continue until
		// the game sees the membership.
		JsonData request = leader.Call("GET", "/guilds/admin/pending")["requests"][0];
		leader.Call("POST", "/guilds/admin/accept", "member_id=" + request["id"]);
		Refreshed(() => guilds.activeGuild != null);
		Assert.Equal("CLOSED", guilds.activeGuild.name);
	}

	[Fact]
	public void TheLeaderOfAClosedGuildAcceptsAJoinRequest()
	{
		GuildManager guilds = StartUnlocked();
		// Created directly through the manager's coroutine, skipping the screens, with isPrivate
		// set to true.
		GuildManager.Instance.StartCoroutine(guilds.CreateGuild(new GuildData { name = "GATE", description = "", isPrivate = true, bannerId = "ABYSS", shieldId = "BIO" }, null));
		Until(() => guilds.activeGuild != null);
		OtherPlayer asking = new OtherPlayer("Knocker");
		Assert.Equal("pending", (string)asking.Call("POST", "/guilds/join", "guild_id=" + guilds.activeGuild.id)["membership_status"]);

		GuildScreen.Spawn(guilds.activeGuild, "members");
		// Waits until the pending list has loaded before the pending-requests popup is opened.
		Until(() => guilds.activeGuild.pendingRequests.Count == 1);
		HostCommands.Execute("click pendingRequestsButton");
		GuildPendingJoinRequests popup = Shown<GuildPendingJoinRequests>();
		// Presses Accept on the first row; success needs two members and an empty pending list,
		// and the asker's own view must name GATE.
		popup.container.GetChild(0).Find("Accept").GetComponent<Button>().Press();
		Refreshed(() => guilds.activeGuild.members.Count == 2 && guilds.activeGuild.pendingRequests.Count == 0);
		Assert.Equal("GATE", (string)asking.Guild()["name"]);
	}

	[Fact]
	public void AMembersHighestLevelReachesTheGuild()
	{
		GuildManager guilds = StartUnlocked();
		GuildManager.Instance.StartCoroutine(guilds.CreateGuild(new GuildData { name = "LEVELS", description = "", bannerId = "ABYSS", shieldId = "BIO" }, null));
		Until(() => guilds.activeGuild != null);

		GameManager.Instance.nickname = "Climber";
		// The profile update carries the highest level reached; refreshing until the local
		// member's maxLevel matches shows that the level reached the guild.
		LoginManager.Instance.RequestUpdateProfile();
		Refreshed(() => guilds.activeGuild.localPlayer.maxLevel == GameManager.Instance.maxBountyLevelReached);
	}

	[Fact]
	public void TheGuildsBonusesReachTheItems()
	{
		GuildManager guilds = StartUnlocked();
		GuildManager.Instance.StartCoroutine(guilds.CreateGuild(new GuildData { name = "STRONG", description = "", bannerId = "ABYSS", shieldId = "BIO" }, null));
		Until(() => guilds.activeGuild != null);
		lock (TestGame.Server.State)
		{
			// Sets a bonus directly on the server's only guild; Guilds[0] is this test's guild
			// because the constructor cleared the list.
			TestGame.Server.State.Area<GuildServerState>().Guilds[0].Bonuses["tap_damage"] = 12.5;
		}

		// A tap_damage bonus of 12.5 is expected on weapons only: the current weapon reports 12.5
		// and armor reports 0.
		Refreshed(() => guilds.GetCurrentGuildBonus(ItemType.Weapon) > 0);
		Assert.Equal(12.5, InventoryManager.Instance.currentWeapon.GetGuildBonus());
		Assert.Equal(0.0, guilds.GetCurrentGuildBonus(ItemType.Armor));
	}

	[Fact]
	public void TwoPlayersReadEachOthersChatMessages()
	{
		// The other player's open guild exists before the game starts, so the start auto-joins it
		// and the first-time guild popup appears.
		OtherPlayer other = new OtherPlayer("Chatty");
		other.CreateGuild("TALKERS");
		GuildManager guilds = StartUnlocked();
		Until(() => Shown<FirstTimeGuild>() != null);
		Shown<FirstTimeGuild>().OnGoToGuilds();
		ChatScreen chat = GuildScreen.GetSubScreen<ChatScreen>();

		chat.messageInput.text = "hello from the game";
		chat.OnSendMessage();
		Until(() => guilds.activeGuild.chat.elements.Exists(x => x is ChatMessage));
		JsonData seen = other.Call("GET", "/guilds/chat")["messages"];
		// Other entries (a hunt that started) may follow the message.
		bool found = false;
		for (int i = 0; i < seen.Count; i++)
		{
			// Every entry is scanned, and entries without a text key are skipped.
			found |= seen[i].Keys.Contains("text") && (string)seen[i]["text"] == "hello from the game";
		}
		Assert.True(found);

		// Form encoding turns the + into a space, so the game should show hi there.
		other.Call("POST", "/guilds/chat/send", "text=hi+there");
		Until(() => Children<ChatMessageView>(chat.msgContainer).Exists(x => x.message.text == "hi there"));
		ChatMessageView last = Children<ChatMessageView>(chat.msgContainer).Find(x => x.message.text == "hi there");
		// The other player created the guild, so its messages carry the leader role.
		Assert.Equal("Chatty", last.nickname.text);
		Assert.Equal(Locale.GetString("GUILD_ROLE_LEADER"), last.role.text);
	}

	[Fact]
	public void ThePlayersOwnMessagesTakeTheNewNickname()
	{
		GuildManager guilds = StartUnlocked();
		GuildManager.Instance.StartCoroutine(guilds.CreateGuild(new GuildData { name = "NAMES", description = "", bannerId = "ABYSS", shieldId = "BIO" }, null));
		Until(() => guilds.activeGuild != null);
		GuildScreen.Spawn(guilds.activeGuild, "chat");
		ChatScreen chat = GuildScreen.GetSubScreen<ChatScreen>();
		chat.messageInput.text = "mine";
		chat.OnSendMessage();
		// One view for the player's single message before the rename.
		Until(() => Children<ChatMessageView>(chat.msgContainer).Count == 1);

		GameManager.Instance.nickname = "Renamed";
		LoginManager.Instance.RequestUpdateProfile();
		// The view that already exists takes the new nickname after the profile update, without a
		// new message being sent.
		Until(() => Children<ChatMessageView>(chat.msgContainer)[0].nickname.text == "Renamed");
	}

	[Fact]
	public void ALeaderPromotesThenKicksAnotherPlayer()
	{
		GuildManager guilds = StartUnlocked();
		GuildManager.Instance.StartCoroutine(guilds.CreateGuild(new GuildData { name = "BOSSES", description = "", bannerId = "ABYSS", shieldId = "BIO" }, null));
		Until(() => guilds.activeGuild != null);
		OtherPlayer other = new OtherPlayer("Recruit");
		other.Call("POST", "/guilds/join", "guild_id=" + guilds.activeGuild.id);
		Refreshed(() => guilds.activeGuild.members.Count == 2);
		GuildScreen.Spawn(guilds.activeGuild, "members");
		MembersScreen members = GuildScreen.GetSubScreen<MembersScreen>();

		// Thumbs are found by nickname, while the role checks read the second member at index 1.
		Children<GuildMemberThumb>(members.container).Find(x => x.nickname.text == "Recruit").promoteButton.Press();
		Until(() => (string)other.Guild()["members"][1]["role"] == "officer");
		Refreshed(() => guilds.activeGuild.members[1].role == GuildMember.Role.Officer);
		// One frame for the members view to redraw before the kick button is looked up again.
		Engine.Tick();
		Children<GuildMemberThumb>(members.container).Find(x => x.nickname.text == "Recruit").kickButton.Press();
		// The kick is done once the other player's membership status on the server reads none.
		Until(() => other.Call("GET", "/guilds/current")["membership_status"].ToString() == "none");
	}

	[Fact]
	public void AKickedPlayerIsToldAndMayJoinAnotherGuild()
	{
		OtherPlayer leader = new OtherPlayer("Strict");
		leader.CreateGuild("STRICT");
		GuildManager guilds = StartUnlocked();
		// STRICT was the only open guild at start, so the game auto-joined it.
		Assert.Equal("STRICT", guilds.activeGuild.name);
		string me = guilds.activeGuild.localPlayer.id;
		// A second open guild for the auto-join after the kick.
		new OtherPlayer("Open").CreateGuild("WELCOME");

		leader.Call("POST", "/guilds/admin/kick", "member_id=" + me);
		Refreshed(() => guilds.activeGuild == null);
		GuildKickedPopup kicked = Shown<GuildKickedPopup>();
		// The kicked popup names the guild that was left.
		Assert.Equal(Locale.GetString("GUILD_MESSAGE_KICKED_CONTENT", "STRICT"), kicked.textContents.text);

		kicked.OnAutoJoin();
		Until(() => guilds.activeGuild != null);
		Assert.Equal("WELCOME", guilds.activeGuild.name);
	}

	[Fact]
	public void APlayerLeavesFromTheMembersTab()
	{
		OtherPlayer leader = new OtherPlayer("Stayer");
		leader.CreateGuild("HOME");
		GuildManager guilds = StartUnlocked();
		GuildScreen.Spawn(guilds.activeGuild, "members");

		GuildScreen.GetSubScreen<MembersScreen>().OnLeaveGuild();
		// One frame for the confirmation window to open before YES is pressed.
		Engine.Tick();
		GameplayScene.Instance.confirmationWindow.OnYESButton();
		Until(() => guilds.activeGuild == null && GuildScreen.Instance == null);
		// Only the leader remains on the server.
		Assert.Equal(1, (int)leader.Guild()["member_count"]);
	}

	[Fact]
	public void TheInfoTabHandsBackToThePreviousTab()
	{
		GuildManager guilds = StartUnlocked();
		GuildManager.Instance.StartCoroutine(guilds.CreateGuild(new GuildData { name = "TABS", description = "", bannerId = "ABYSS", shieldId = "BIO" }, null));
		Until(() => guilds.activeGuild != null);
		GameplayScene.Instance.OnGuildButton();

		// Opening info and then chat shows that the chat tab is reached again from info.
		HostCommands.Execute("click infoButton");
		HostCommands.Execute("click chatButton");
		Assert.NotNull(GuildScreen.GetSubScreen<ChatScreen>());
	}

	[Fact]
	public void TheGuildWindowClosesWithoutInternet()
	{
		GuildManager guilds = StartUnlocked();
		GuildManager.Instance.StartCoroutine(guilds.CreateGuild(new GuildData { name = "OFFLINE", description = "", bannerId = "ABYSS", shieldId = "BIO" }, null));
		Until(() => guilds.activeGuild != null);
		GameplayScene.Instance.OnGuildButton();
		Assert.NotNull(GuildScreen.Instance);

		// Points the server URL at port 9 on localhost, where the test expects no answer, then
		// advances 30 seconds so the next poll fails.
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:9");
		Engine.Advance(30f);
		Until(() => GuildScreen.Instance == null);
		Assert.Equal(Locale.GetString("FEATURE_LOCKED_NETWORK"), GameplayScene.Instance.confirmationWindow.textContents.text);
	}
}
