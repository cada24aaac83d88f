// Stand-in for the game's HTTP backend (the real servers are not available here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LitJson;

/// <summary>
/// One guild as the backend keeps it. Power and bonuses start at 0; the boss hunt raises them.
/// </summary>
public class ServerGuild
{
	public string Id;
	public string Name;
	public string Description;
	public bool IsPrivate;
	public int LevelRequirement;
	public string BannerId;
	public string ShieldId;
	public string Language;
	public long Power;
	public int BossHuntsWon;
	public readonly Dictionary<string, double> Bonuses = new Dictionary<string, double> { { "tap_damage", 0.0 }, { "life", 0.0 }, { "minion_damage", 0.0 } };
	public readonly List<ServerMember> Members = new List<ServerMember>();
	public readonly List<ServerMember> Requests = new List<ServerMember>();
	public readonly List<ServerPlayer> Kicked = new List<ServerPlayer>();
	public readonly List<ServerChatEntry> Chat = new List<ServerChatEntry>();
}

/// <summary>
/// A player in a guild, or asking to join one (then in the guild's Requests). Role: "member",
/// "officer" or "leader".
/// </summary>
public class ServerMember
{
	public string Id;
	public ServerPlayer Player;
	public string Role;
}

/// <summary>
/// One entry of a guild's chat. Type "message" (Text), "activity" (Activity: created, joined,
/// left, kicked, promoted, demoted, leader), "tier_change" (Difficulty), and from the boss hunt
/// "hunt_started" (Difficulty), "boss_died" (RewardPercentage, RewardType) or "gift".
/// </summary>
public class ServerChatEntry
{
	public long Id;
	public string Type;
	public string UserID;
	public string UserName;
	public string Text;
	public string Activity;
	public int Difficulty;
	public double RewardPercentage;
	public int RewardType;
	public DateTime At;
}

/// <summary>
/// The guilds area's state: every guild, with its members, join requests and chat.
/// </summary>
public class GuildServerState
{
	public readonly List<ServerGuild> Guilds = new List<ServerGuild>();
	public int NextGuildId = 1;
	public int NextMemberId = 1;
	public long NextChatId = 1;
}

/// <summary>
/// Guilds: current, create, update, find, recommended, join, autojoin, leave, admin
/// (pending, accept, reject, promote, demote, kick), leaderboards and chat. Refusals answer 400
/// (the game reads 401-499 bodies as answers).
/// </summary>
public class GuildEndpoints : IServerArea
{
	public const int MaxMembers = 50;
	const int RecommendedPage = 5;
	const int ChatPage = 20;
	static readonly string[] RoleOrder = { "member", "officer", "leader" };

	private ServerState state;

	private GuildServerState Data
	{
		get { return state.Area<GuildServerState>(); }
	}

	public void Register(ServerRouter router, ServerState state)
	{
		this.state = state;
		router.Get("/guilds/current", true, Current);
		router.Post("/guilds/create", true, Create);
		router.Post("/guilds/update", true, Update);
		router.Get("/guilds/find", true, Find);
		router.Get("/guilds/recommended", true, Recommended);
		router.Post("/guilds/join", true, Join);
		router.Post("/guilds/autojoin", true, AutoJoin);
		router.Post("/guilds/leave", true, Leave);
		router.Get("/guilds/admin/pending", true, Pending);
		router.Post("/guilds/admin/accept", true, r => Admin(r, "accept"));
		router.Post("/guilds/admin/reject", true, r => Admin(r, "reject"));
		router.Post("/guilds/admin/promote", true, r => Admin(r, "promote"));
		router.Post("/guilds/admin/demote", true, r => Admin(r, "demote"));
		router.Post("/guilds/admin/kick", true, r => Admin(r, "kick"));
		router.Get("/guilds/leaderboard/global", true, r => Leaderboard(r, false));
		router.Get("/guilds/leaderboard/local", true, r => Leaderboard(r, true));
		router.Get("/guilds/chat", true, ReadChat);
		router.Post("/guilds/chat/send", true, SendChat);
	}

	#region Lookups

	/// <summary>
	/// The player's membership (not a join request), or null.
	/// </summary>
	public ServerMember MemberOf(ServerPlayer player, out ServerGuild guild)
	{
		foreach (ServerGuild g in Data.Guilds)
		{
			ServerMember m = g.Members.Find(x => x.Player == player);
			if (m != null)
			{
				guild = g;
				return m;
			}
		}
		guild = null;
		return null;
	}

	static int Rank(string role)
	{
		return Array.IndexOf(RoleOrder, role);
	}

	List<ServerGuild> Ranked(string language)
	{
		return Data.Guilds.Where(g => language == null || g.Language == language)
			.OrderByDescending(g => g.Power).ThenByDescending(g => g.Members.Count).ThenBy(g => int.Parse(g.Id, CultureInfo.InvariantCulture)).ToList();
	}

	#endregion

	#region JSON

	JsonData GuildJson(ServerGuild g, ServerPlayer viewer)
	{
		JsonData data = new JsonData();
		data["id"] = g.Id;
		data["name"] = g.Name;
		data["description"] = g.Description;
		data["is_private"] = g.IsPrivate;
		data["level_requirement"] = g.LevelRequirement;
		data["banner_id"] = g.BannerId;
		data["shield_id"] = g.ShieldId;
		data["member_count"] = g.Members.Count;
		data["total_power"] = g.Power;
		data["global_rank"] = Ranked(null).IndexOf(g) + 1;
		data["local_rank"] = Ranked(g.Language).IndexOf(g) + 1;
		data["boss_hunts_won"] = g.BossHuntsWon;
		data["already_applied"] = g.Requests.Exists(x => x.Player == viewer);
		JsonData bonuses = new JsonData();
		foreach (KeyValuePair<string, double> bonus in g.Bonuses)
		{
			bonuses[bonus.Key] = bonus.Value;
		}
		data["bonuses"] = bonuses;
		data["members"] = MembersJson(g.Members);
		return data;
	}

	internal static JsonData MembersJson(List<ServerMember> members)
	{
		JsonData list = new JsonData();
		list.SetJsonType(JsonType.Array);
		foreach (ServerMember m in members)
		{
			JsonData entry = new JsonData();
			entry["id"] = m.Id;
			entry["user_id"] = m.Player.UserID;
			entry["nickname"] = m.Player.Nickname;
			entry["armor_id"] = m.Player.Avatar;
			entry["max_level"] = m.Player.MaxLevel;
			entry["role"] = m.Role;
			list.Add(entry);
		}
		return list;
	}

	JsonData GuildList(IEnumerable<ServerGuild> guilds, ServerPlayer viewer)
	{
		JsonData results = new JsonData();
		results.SetJsonType(JsonType.Array);
		foreach (ServerGuild g in guilds)
		{
			results.Add(GuildJson(g, viewer));
		}
		JsonData data = new JsonData();
		data["count"] = results.Count;
		data["results"] = results;
		return data;
	}

	JsonData Membership(ServerPlayer player)
	{
		ServerGuild guild;
		JsonData data = new JsonData();
		if (MemberOf(player, out guild) != null)
		{
			data["membership_status"] = "active";
			data["guild"] = GuildJson(guild, player);
		}
		else
		{
			data["membership_status"] = Data.Guilds.Exists(g => g.Requests.Exists(x => x.Player == player)) ? "pending" : "none";
		}
		return data;
	}

	static JsonData Ok()
	{
		JsonData data = new JsonData();
		data["ok"] = true;
		return data;
	}

	static JsonData ChatJson(ServerChatEntry e)
	{
		JsonData data = new JsonData();
		data["id"] = e.Id;
		data["type"] = e.Type;
		data["user_id"] = e.UserID;
		data["user_name"] = e.UserName;
		data["sent_at"] = ServerState.FormatTime(e.At);
		if (e.Type == "message")
		{
			data["text"] = e.Text;
		}
		else if (e.Type == "activity")
		{
			data["activity"] = e.Activity;
		}
		else if (e.Type == "tier_change" || e.Type == "hunt_started")
		{
			data["difficulty"] = e.Difficulty;
		}
		else if (e.Type == "boss_died")
		{
			data["reward_percentage"] = e.RewardPercentage;
			data["reward_type"] = e.RewardType;
		}
		return data;
	}

	#endregion

	#region Changes

	ServerChatEntry Post(ServerGuild g, string type, ServerPlayer player)
	{
		ServerChatEntry entry = new ServerChatEntry();
		entry.Id = Data.NextChatId++;
		entry.Type = type;
		entry.UserID = player.UserID;
		entry.UserName = player.Nickname;
		entry.At = state.UtcNow;
		g.Chat.Add(entry);
		return entry;
	}

	void Activity(ServerGuild g, string activity, ServerPlayer player)
	{
		Post(g, "activity", player).Activity = activity;
	}

	ServerMember NewMember(ServerPlayer player, string role)
	{
		ServerMember m = new ServerMember();
		m.Id = "m" + Data.NextMemberId++;
		m.Player = player;
		m.Role = role;
		return m;
	}

	void AddMember(ServerGuild g, ServerPlayer player)
	{
		RemoveFromGuild(player, "left");
		foreach (ServerGuild other in Data.Guilds)
		{
			other.Requests.RemoveAll(x => x.Player == player);
		}
		g.Members.Add(NewMember(player, "member"));
		Activity(g, "joined", player);
	}

	/// <summary>
	/// Takes the player out of their guild (if any). A leader leaving hands the guild to the
	/// highest-ranked oldest member; the last one out closes the guild.
	/// </summary>
	void RemoveFromGuild(ServerPlayer player, string activity)
	{
		ServerGuild g;
		ServerMember m = MemberOf(player, out g);
		if (m == null)
		{
			return;
		}
		g.Members.Remove(m);
		Activity(g, activity, player);
		if (g.Members.Count == 0)
		{
			Data.Guilds.Remove(g);
		}
		else if (m.Role == "leader")
		{
			ServerMember next = g.Members.OrderByDescending(x => Rank(x.Role)).First();
			next.Role = "leader";
			Activity(g, "leader", next.Player);
		}
	}

	static string Field(ServerRequest request, string name)
	{
		return (request.FormField(name) ?? string.Empty).Trim();
	}

	static int IntField(ServerRequest request, string name)
	{
		int value;
		return int.TryParse(request.FormField(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
	}

	static void ApplyFields(ServerGuild g, ServerRequest request)
	{
		g.Description = Field(request, "description");
		g.IsPrivate = string.Equals(request.FormField("is_private"), "True", StringComparison.OrdinalIgnoreCase);
		g.LevelRequirement = Math.Max(0, IntField(request, "level_requirement"));
		g.BannerId = Field(request, "banner_id");
		g.ShieldId = Field(request, "shield_id");
		g.Language = Field(request, "language");
	}

	#endregion

	#region Endpoints

	private ServerResponse Current(ServerRequest request)
	{
		return ServerResponse.Json(Membership(request.Player));
	}

	/// <summary>
	/// The player (leaving their guild, if any) leads a new guild. The name must be new.
	/// </summary>
	private ServerResponse Create(ServerRequest request)
	{
		string name = Field(request, "name");
		if (name.Length == 0)
		{
			return ServerResponse.Error(400, "empty name");
		}
		if (Data.Guilds.Exists(g => string.Equals(g.Name, name, StringComparison.OrdinalIgnoreCase)))
		{
			return ServerResponse.Error(400, "name taken");
		}

		RemoveFromGuild(request.Player, "left");
		ServerGuild guild = new ServerGuild();
		guild.Id = (Data.NextGuildId++).ToString(CultureInfo.InvariantCulture);
		guild.Name = name;
		ApplyFields(guild, request);
		guild.Members.Add(NewMember(request.Player, "leader"));
		Data.Guilds.Add(guild);
		Activity(guild, "created", request.Player);

		JsonData data = new JsonData();
		data["guild"] = GuildJson(guild, request.Player);
		return ServerResponse.Json(data);
	}

	/// <summary>
	/// Officers and the leader edit everything but the name.
	/// </summary>
	private ServerResponse Update(ServerRequest request)
	{
		ServerGuild guild;
		ServerMember me = MemberOf(request.Player, out guild);
		if (me == null || Rank(me.Role) <= Rank("member"))
		{
			return ServerResponse.Error(400, "not allowed");
		}
		ApplyFields(guild, request);
		JsonData data = new JsonData();
		data["guild"] = GuildJson(guild, request.Player);
		return ServerResponse.Json(data);
	}

	private ServerResponse Find(ServerRequest request)
	{
		string query = (request.QueryField("query") ?? string.Empty).Trim();
		IEnumerable<ServerGuild> found = query.Length == 0 ? new ServerGuild[0]
			: Data.Guilds.Where(g => g.Name.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0);
		return ServerResponse.Json(GuildList(found, request.Player));
	}

	/// <summary>
	/// Guilds with room, other than the player's, the fullest first; the cursor is the count
	/// already given.
	/// </summary>
	private ServerResponse Recommended(ServerRequest request)
	{
		int start;
		int.TryParse(request.QueryField("cursor"), NumberStyles.Integer, CultureInfo.InvariantCulture, out start);
		ServerGuild own;
		MemberOf(request.Player, out own);
		List<ServerGuild> open = Data.Guilds.Where(g => g != own && g.Members.Count < MaxMembers)
			.OrderByDescending(g => g.Members.Count).ThenBy(g => int.Parse(g.Id, CultureInfo.InvariantCulture)).ToList();
		List<ServerGuild> page = open.Skip(Math.Max(0, start)).Take(RecommendedPage).ToList();
		JsonData data = GuildList(page, request.Player);
		int next = Math.Max(0, start) + page.Count;
		data["next_cursor"] = next < open.Count ? next.ToString(CultureInfo.InvariantCulture) : null;
		return ServerResponse.Json(data);
	}

	/// <summary>
	/// An open guild takes the player in at once (out of their old guild); a closed one records a
	/// request for its officers.
	/// </summary>
	private ServerResponse Join(ServerRequest request)
	{
		ServerGuild guild = Data.Guilds.Find(g => g.Id == request.FormField("guild_id"));
		if (guild == null)
		{
			return ServerResponse.Error(400, "no such guild");
		}
		if (guild.Members.Exists(x => x.Player == request.Player))
		{
			return ServerResponse.Json(Membership(request.Player));
		}
		if (guild.Members.Count >= MaxMembers)
		{
			return ServerResponse.Error(400, "guild full");
		}

		if (guild.IsPrivate)
		{
			if (!guild.Requests.Exists(x => x.Player == request.Player))
			{
				guild.Requests.Add(NewMember(request.Player, "member"));
			}
			JsonData pending = new JsonData();
			pending["membership_status"] = "pending";
			return ServerResponse.Json(pending);
		}

		AddMember(guild, request.Player);
		return ServerResponse.Json(Membership(request.Player));
	}

	/// <summary>
	/// A player without a guild is placed in the fullest open guild with room that never kicked
	/// them, if there is one. A player with a guild is refused (the game counts an "active"
	/// answer as a new join).
	/// </summary>
	private ServerResponse AutoJoin(ServerRequest request)
	{
		ServerGuild guild;
		if (MemberOf(request.Player, out guild) != null)
		{
			return ServerResponse.Error(400, "already in a guild");
		}
		guild = Data.Guilds.Where(g => !g.IsPrivate && g.Members.Count < MaxMembers && !g.Kicked.Contains(request.Player))
			.OrderByDescending(g => g.Members.Count).FirstOrDefault();
		if (guild != null)
		{
			AddMember(guild, request.Player);
		}
		return ServerResponse.Json(Membership(request.Player));
	}

	private ServerResponse Leave(ServerRequest request)
	{
		ServerGuild guild;
		if (MemberOf(request.Player, out guild) == null)
		{
			return ServerResponse.Error(400, "not in a guild");
		}
		RemoveFromGuild(request.Player, "left");
		return ServerResponse.Json(Ok());
	}

	private ServerResponse Pending(ServerRequest request)
	{
		ServerGuild guild;
		ServerMember me = MemberOf(request.Player, out guild);
		if (me == null || Rank(me.Role) <= Rank("member"))
		{
			return ServerResponse.Error(400, "not allowed");
		}
		JsonData data = new JsonData();
		data["requests"] = MembersJson(guild.Requests);
		return ServerResponse.Json(data);
	}

	/// <summary>
	/// Officers and the leader answer join requests and kick lower ranks; only the leader promotes
	/// a member to officer or demotes an officer.
	/// </summary>
	private ServerResponse Admin(ServerRequest request, string action)
	{
		ServerGuild guild;
		ServerMember me = MemberOf(request.Player, out guild);
		if (me == null || Rank(me.Role) <= Rank("member"))
		{
			return ServerResponse.Error(400, "not allowed");
		}
		string id = request.FormField("member_id");

		if (action == "accept" || action == "reject")
		{
			ServerMember asking = guild.Requests.Find(x => x.Id == id);
			if (asking == null)
			{
				return ServerResponse.Error(400, "no such request");
			}
			guild.Requests.Remove(asking);
			if (action == "accept")
			{
				ServerGuild other;
				if (MemberOf(asking.Player, out other) != null || guild.Members.Count >= MaxMembers)
				{
					return ServerResponse.Error(400, "cannot join");
				}
				AddMember(guild, asking.Player);
			}
			return ServerResponse.Json(Ok());
		}

		ServerMember target = guild.Members.Find(x => x.Id == id);
		if (target == null || target == me)
		{
			return ServerResponse.Error(400, "no such member");
		}
		if (action == "kick" && Rank(me.Role) > Rank(target.Role))
		{
			RemoveFromGuild(target.Player, "kicked");
			guild.Kicked.Add(target.Player);
		}
		else if (action == "promote" && me.Role == "leader" && target.Role == "member")
		{
			target.Role = "officer";
			Activity(guild, "promoted", target.Player);
		}
		else if (action == "demote" && me.Role == "leader" && target.Role == "officer")
		{
			target.Role = "member";
			Activity(guild, "demoted", target.Player);
		}
		else
		{
			return ServerResponse.Error(400, "not allowed");
		}
		return ServerResponse.Json(Ok());
	}

	/// <summary>
	/// Guilds by power (then members). The top 10 when the caller's guild is among them or
	/// unranked; else the top 5 and the 5 around the caller's guild. Local: the guilds of the
	/// caller's guild's language.
	/// </summary>
	private ServerResponse Leaderboard(ServerRequest request, bool local)
	{
		ServerGuild own;
		MemberOf(request.Player, out own);
		List<ServerGuild> ranked = Ranked(local && own != null ? own.Language : null);
		int rank = own == null ? 0 : ranked.IndexOf(own) + 1;

		List<int> shown = new List<int>();
		for (int i = 0; i < ranked.Count && (i < 10 && (rank <= 10) || i < 5); i++)
		{
			shown.Add(i);
		}
		if (rank > 10)
		{
			for (int i = Math.Min(rank + 1, ranked.Count - 1); i >= 0 && shown.Count < 10; i--)
			{
				shown.Insert(5, i);
			}
		}

		JsonData entries = new JsonData();
		entries.SetJsonType(JsonType.Array);
		foreach (int i in shown)
		{
			JsonData entry = new JsonData();
			entry["rank"] = i + 1;
			entry["guild"] = GuildJson(ranked[i], request.Player);
			entries.Add(entry);
		}
		JsonData data = new JsonData();
		data["entries"] = entries;
		data["guild_rank"] = rank;
		return ServerResponse.Json(data);
	}

	/// <summary>
	/// ?after=id: the entries after it (after=0: the latest page); ?before=id: the page before
	/// it. has_more tells whether older entries remain before those given.
	/// </summary>
	private ServerResponse ReadChat(ServerRequest request)
	{
		ServerGuild guild;
		if (MemberOf(request.Player, out guild) == null)
		{
			return ServerResponse.Error(400, "not in a guild");
		}
		long after, before;
		long.TryParse(request.QueryField("after"), NumberStyles.Integer, CultureInfo.InvariantCulture, out after);
		long.TryParse(request.QueryField("before"), NumberStyles.Integer, CultureInfo.InvariantCulture, out before);
		return ServerResponse.Json(ChatPageJson(guild, after, before));
	}

	JsonData ChatPageJson(ServerGuild guild, long after, long before)
	{
		List<ServerChatEntry> entries;
		if (before > 0)
		{
			List<ServerChatEntry> older = guild.Chat.FindAll(e => e.Id < before);
			entries = older.Skip(Math.Max(0, older.Count - ChatPage)).ToList();
		}
		else if (after > 0)
		{
			entries = guild.Chat.FindAll(e => e.Id > after);
		}
		else
		{
			entries = guild.Chat.Skip(Math.Max(0, guild.Chat.Count - ChatPage)).ToList();
		}

		JsonData list = new JsonData();
		list.SetJsonType(JsonType.Array);
		foreach (ServerChatEntry e in entries)
		{
			list.Add(ChatJson(e));
		}
		JsonData data = new JsonData();
		data["messages"] = list;
		data["has_more"] = entries.Count > 0 && guild.Chat[0].Id < entries[0].Id;
		return data;
	}

	/// <summary>
	/// Form text (a message), type=tier_change with difficulty, or type=boss_died with
	/// reward_percentage and reward_type; answers as ?after=after.
	/// </summary>
	private ServerResponse SendChat(ServerRequest request)
	{
		ServerGuild guild;
		if (MemberOf(request.Player, out guild) == null)
		{
			return ServerResponse.Error(400, "not in a guild");
		}
		if (request.FormField("type") == "tier_change")
		{
			Post(guild, "tier_change", request.Player).Difficulty = IntField(request, "difficulty");
		}
		else if (request.FormField("type") == "boss_died")
		{
			ServerChatEntry died = Post(guild, "boss_died", request.Player);
			double.TryParse(request.FormField("reward_percentage"), NumberStyles.Float, CultureInfo.InvariantCulture, out died.RewardPercentage);
			died.RewardType = IntField(request, "reward_type");
		}
		else
		{
			string text = Field(request, "text");
			if (text.Length == 0)
			{
				return ServerResponse.Error(400, "empty message");
			}
			Post(guild, "message", request.Player).Text = text;
		}
		long after;
		long.TryParse(request.FormField("after"), NumberStyles.Integer, CultureInfo.InvariantCulture, out after);
		return ServerResponse.Json(ChatPageJson(guild, Math.Max(after, 0), 0));
	}

	#endregion
}
