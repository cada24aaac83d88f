// Stand-in for the game's HTTP backend (the real servers are not available here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LitJson;

/// <summary>
/// One boss hunt of a guild. Status "upcoming" (before Start), "active", "won" (its lives are
/// gone) or "lost" (End came first). Taken counts the lives gone, by kills and by cup tiers.
/// </summary>
public class ServerHunt
{
	public string Id;
	public int Tier;
	public string Status;
	public DateTime Start;
	public DateTime End;
	public int Taken;
	public int Cups;
	public string RewardType;
	public readonly Dictionary<ServerPlayer, int> Kills = new Dictionary<ServerPlayer, int>();
	public readonly Dictionary<ServerPlayer, int> CupsBy = new Dictionary<ServerPlayer, int>();

	public int TotalLives
	{
		get { return BossHuntEndpoints.LivesPerTier * Tier; }
	}

	public int LivesLeft
	{
		get { return Math.Max(0, TotalLives - Taken); }
	}
}

/// <summary>
/// A player's fights in one hunt: the next free fight, and the fights bought and ads watched.
/// </summary>
public class ServerFightTimer
{
	public string HuntId;
	public DateTime NextFight;
	public int FightsBought;
	public int AdsWatched;
}

/// <summary>
/// A won hunt's reward to a member, until the member claims it.
/// </summary>
public class ServerHuntReward
{
	public string HuntId;
	public int Tier;
	public int Shards;
	public int OfferingTier;
}

/// <summary>
/// A gift a member bought for the guild: each other member at that time opens it once.
/// </summary>
public class ServerGift
{
	public int Id;
	public ServerGuild Guild;
	public ServerPlayer Giver;
	public JsonData Item;
	public DateTime At;
	public readonly List<ServerPlayer> Receivers = new List<ServerPlayer>();
	public readonly List<ServerPlayer> Opened = new List<ServerPlayer>();
}

/// <summary>
/// The boss hunt area's state: each guild's current and previous hunt and chosen difficulty, the
/// players' fight timers and unclaimed rewards, and the gifts.
/// </summary>
public class BossHuntServerState
{
	public readonly Dictionary<ServerGuild, ServerHunt> Current = new Dictionary<ServerGuild, ServerHunt>();
	public readonly Dictionary<ServerGuild, ServerHunt> Previous = new Dictionary<ServerGuild, ServerHunt>();
	public readonly Dictionary<ServerGuild, int> Difficulty = new Dictionary<ServerGuild, int>();
	public readonly Dictionary<ServerPlayer, ServerFightTimer> Timers = new Dictionary<ServerPlayer, ServerFightTimer>();
	public readonly Dictionary<ServerPlayer, List<ServerHuntReward>> Rewards = new Dictionary<ServerPlayer, List<ServerHuntReward>>();
	public readonly List<ServerGift> Gifts = new List<ServerGift>();
	public int NextHuntId = 1;
	public int NextGiftId = 1;
}

/// <summary>
/// Guild boss hunts and gifts. A guild's hunts follow each other: active for HuntLength, the next
/// one upcoming for RestLength after the end. A hunt of difficulty (tier) t has LivesPerTier * t
/// lives; a kill takes one and earns t cups; the hunt is won when its lives are gone (the guild
/// gains the hunt's bonus, power and a win; each member a reward to claim). Each cup tier reached
/// takes its lives (never the last one) and shortens every member's wait between free fights.
///   GET /guilds/boss_hunt - {previous: hunt or null, current: hunt}, a hunt being {id, tier,
///       status, start_time, end_time, lives_left, total_lives, reward_type, reward_percentage,
///       cups, cup_rewards: [{cups, hours, lives}], contributions: [member + cups], my_kills,
///       timer}, timer = {next_fight_at, ads_watched, can_watch_ads, fights_bought} (the caller's).
///   POST /guilds/boss_hunt/kill - the caller's boss kill, with a fight available: the hunt.
///   POST /guilds/boss_hunt/difficulty (difficulty 1..MaxTier) - the leader's: the current hunt
///       and the next ones take that tier (lives taken stay taken): the hunt.
///   GET /guilds/boss_hunt/rewards - [{tier, shards}].
///   POST /profile/boss_hunt/buy_fight, /profile/boss_hunt/watch_ad - a fight now (the client
///       pays), or an ad that brings the next free fight nearer: the timer.
///   POST /profile/blessing_rewards/claim - {rewards: [{hunt_id, tier, shards, offerings}]}, each
///       given once.
///   POST /guilds/gifts/create (item: JSON with a price) - {ok, receipt: {id, item, gifted_at}};
///   GET /guilds/gifts - {gifts: [{id, from, item, gifted_at}]} not opened yet by the caller;
///   POST /guilds/gifts/spend (id) - {ok}; GET /guilds/gifts/receipts - {receipts: [...]} (the
///   caller's gifts). Times "yyyy_MM_dd_HH_mm_ss" UTC; gifted_at as HTTP dates.
/// Refusals answer 400 (the game reads 401-499 bodies as answers).
/// </summary>
public class BossHuntEndpoints : IServerArea
{
	public const int LivesPerTier = 3;
	public const int MaxTier = 5;
	public const int MaxAds = 3;
	public static readonly TimeSpan HuntLength = TimeSpan.FromHours(24);
	public static readonly TimeSpan RestLength = TimeSpan.FromMinutes(5);
	public static readonly TimeSpan FightCooldown = TimeSpan.FromHours(8);
	static readonly string[] RewardTypes = { "tap_damage", "life", "minion_damage" };
	// Cups to reach a tier, hours it takes off the wait between fights, lives it takes (negative).
	static readonly int[] TierCups = { 5, 10, 20, 30, 45, 60 };
	static readonly double[] TierHours = { -0.5, -0.5, -1, -1, -1, -2 };
	static readonly int[] TierLives = { 0, -1, 0, -1, -1, -2 };
	// Credits of a bought fight by fights already bought, as the game's defaults.
	static readonly int[] FightCosts = { 50, 100, 200, 300, 500 };

	private ServerState state;

	private BossHuntServerState Data
	{
		get { return state.Area<BossHuntServerState>(); }
	}

	public void Register(ServerRouter router, ServerState state)
	{
		this.state = state;
		router.Get("/guilds/boss_hunt", true, GetHunts);
		router.Post("/guilds/boss_hunt/kill", true, Kill);
		router.Post("/guilds/boss_hunt/difficulty", true, ChangeDifficulty);
		router.Get("/guilds/boss_hunt/rewards", true, RewardTiers);
		router.Post("/profile/boss_hunt/buy_fight", true, r => FightTimer(r, false));
		router.Post("/profile/boss_hunt/watch_ad", true, r => FightTimer(r, true));
		router.Post("/profile/blessing_rewards/claim", true, Claim);
		router.Post("/guilds/gifts/create", true, CreateGift);
		router.Get("/guilds/gifts", true, Gifts);
		router.Post("/guilds/gifts/spend", true, SpendGift);
		router.Get("/guilds/gifts/receipts", true, Receipts);
	}

	#region Hunts

	ServerGuild GuildOf(ServerPlayer player, out ServerMember member)
	{
		member = null;
		foreach (ServerGuild g in state.Area<GuildServerState>().Guilds)
		{
			member = g.Members.Find(x => x.Player == player);
			if (member != null)
			{
				return g;
			}
		}
		return null;
	}

	/// <summary>
	/// The guild's current hunt, brought up to now: the first one starts at once; an upcoming one
	/// starts at its time; an active one past its end is lost and the next one comes.
	/// </summary>
	ServerHunt CurrentHunt(ServerGuild guild)
	{
		DateTime now = state.UtcNow;
		ServerHunt hunt;
		if (!Data.Current.TryGetValue(guild, out hunt))
		{
			hunt = NewHunt(guild, now);
		}
		if (hunt.Status == "upcoming" && now >= hunt.Start)
		{
			hunt.Status = "active";
			Announce(guild, "hunt_started", null).Difficulty = hunt.Tier;
		}
		if (hunt.Status == "active" && now >= hunt.End)
		{
			hunt.Status = "lost";
			EndHunt(guild, hunt);
			hunt = Data.Current[guild];
		}
		return hunt;
	}

	ServerHunt NewHunt(ServerGuild guild, DateTime start)
	{
		int difficulty;
		ServerHunt hunt = new ServerHunt();
		hunt.Id = (Data.NextHuntId++).ToString(CultureInfo.InvariantCulture);
		hunt.Tier = Data.Difficulty.TryGetValue(guild, out difficulty) ? difficulty : 1;
		hunt.Start = start;
		hunt.End = start + HuntLength;
		hunt.Status = start > state.UtcNow ? "upcoming" : "active";
		hunt.RewardType = RewardTypes[(int.Parse(hunt.Id, CultureInfo.InvariantCulture) - 1) % RewardTypes.Length];
		Data.Current[guild] = hunt;
		if (hunt.Status == "active")
		{
			Announce(guild, "hunt_started", null).Difficulty = hunt.Tier;
		}
		return hunt;
	}

	/// <summary>
	/// The hunt becomes the previous one; the next one comes after the rest.
	/// </summary>
	void EndHunt(ServerGuild guild, ServerHunt hunt)
	{
		Data.Previous[guild] = hunt;
		NewHunt(guild, (hunt.Status == "won" ? state.UtcNow : hunt.End) + RestLength);
	}

	static double RewardPercentage(int tier)
	{
		return 2 * tier;
	}

	static int RewardShards(int tier)
	{
		return 50 * tier;
	}

	/// <summary>
	/// The won hunt's bonus, power and win go to the guild; a reward to claim to each member.
	/// </summary>
	void Win(ServerGuild guild, ServerHunt hunt)
	{
		hunt.Status = "won";
		hunt.End = state.UtcNow;
		guild.BossHuntsWon++;
		guild.Power += 100 * hunt.Tier;
		guild.Bonuses[hunt.RewardType] += RewardPercentage(hunt.Tier);
		foreach (ServerMember m in guild.Members)
		{
			ServerHuntReward reward = new ServerHuntReward();
			reward.HuntId = hunt.Id;
			reward.Tier = hunt.Tier;
			reward.Shards = RewardShards(hunt.Tier);
			reward.OfferingTier = hunt.Tier;
			RewardsOf(m.Player).Add(reward);
		}
		EndHunt(guild, hunt);
	}

	List<ServerHuntReward> RewardsOf(ServerPlayer player)
	{
		List<ServerHuntReward> rewards;
		if (!Data.Rewards.TryGetValue(player, out rewards))
		{
			rewards = new List<ServerHuntReward>();
			Data.Rewards[player] = rewards;
		}
		return rewards;
	}

	/// <summary>
	/// The player's timer for this hunt (a new hunt starts a new one: a free fight at its start);
	/// kept when the hunt is the current one.
	/// </summary>
	ServerFightTimer TimerOf(ServerPlayer player, ServerHunt hunt, bool keep = true)
	{
		ServerFightTimer timer;
		if (!Data.Timers.TryGetValue(player, out timer) || timer.HuntId != hunt.Id)
		{
			timer = new ServerFightTimer();
			timer.HuntId = hunt.Id;
			timer.NextFight = hunt.Start;
			if (keep)
			{
				Data.Timers[player] = timer;
			}
		}
		return timer;
	}

	static int TiersReached(ServerHunt hunt)
	{
		return TierCups.Count(c => hunt.Cups >= c);
	}

	static int FightCost(ServerFightTimer timer)
	{
		return FightCosts[Math.Min(timer.FightsBought, FightCosts.Length - 1)];
	}

	/// <summary>
	/// A chat entry of the guild from no one in particular (or from the player).
	/// </summary>
	ServerChatEntry Announce(ServerGuild guild, string type, ServerPlayer player)
	{
		ServerChatEntry entry = new ServerChatEntry();
		entry.Id = state.Area<GuildServerState>().NextChatId++;
		entry.Type = type;
		entry.UserID = player == null ? string.Empty : player.UserID;
		entry.UserName = player == null ? string.Empty : player.Nickname;
		entry.At = state.UtcNow;
		guild.Chat.Add(entry);
		return entry;
	}

	JsonData TimerJson(ServerFightTimer timer)
	{
		JsonData data = new JsonData();
		data["next_fight_at"] = ServerState.FormatTime(timer.NextFight);
		data["ads_watched"] = timer.AdsWatched;
		data["can_watch_ads"] = timer.AdsWatched < MaxAds && timer.NextFight > state.UtcNow;
		data["fights_bought"] = timer.FightsBought;
		return data;
	}

	JsonData HuntJson(ServerGuild guild, ServerHunt hunt, ServerPlayer viewer)
	{
		JsonData data = new JsonData();
		data["id"] = hunt.Id;
		data["tier"] = hunt.Tier;
		data["status"] = hunt.Status;
		data["start_time"] = ServerState.FormatTime(hunt.Start);
		data["end_time"] = ServerState.FormatTime(hunt.End);
		data["lives_left"] = hunt.LivesLeft;
		data["total_lives"] = hunt.TotalLives;
		data["reward_type"] = hunt.RewardType;
		data["reward_percentage"] = RewardPercentage(hunt.Tier);
		data["cups"] = hunt.Cups;
		JsonData tiers = new JsonData();
		tiers.SetJsonType(JsonType.Array);
		for (int i = 0; i < TierCups.Length; i++)
		{
			JsonData tier = new JsonData();
			tier["cups"] = TierCups[i];
			tier["hours"] = TierHours[i];
			tier["lives"] = TierLives[i];
			tiers.Add(tier);
		}
		data["cup_rewards"] = tiers;
		List<ServerMember> contributors = guild.Members.Where(m => hunt.CupsBy.ContainsKey(m.Player)).OrderByDescending(m => hunt.CupsBy[m.Player]).ToList();
		JsonData contributions = GuildEndpoints.MembersJson(contributors);
		for (int i = 0; i < contributors.Count; i++)
		{
			contributions[i]["cups"] = hunt.CupsBy[contributors[i].Player];
		}
		data["contributions"] = contributions;
		int kills;
		data["my_kills"] = hunt.Kills.TryGetValue(viewer, out kills) ? kills : 0;
		ServerHunt current;
		data["timer"] = TimerJson(TimerOf(viewer, hunt, Data.Current.TryGetValue(guild, out current) && current == hunt));
		return data;
	}

	private ServerResponse GetHunts(ServerRequest request)
	{
		ServerMember me;
		ServerGuild guild = GuildOf(request.Player, out me);
		if (guild == null)
		{
			return ServerResponse.Error(400, "not in a guild");
		}
		ServerHunt current = CurrentHunt(guild);
		ServerHunt previous;
		JsonData data = new JsonData();
		data["previous"] = Data.Previous.TryGetValue(guild, out previous) ? HuntJson(guild, previous, request.Player) : null;
		data["current"] = HuntJson(guild, current, request.Player);
		return ServerResponse.Json(data);
	}

	/// <summary>
	/// Takes a life of the active hunt, with a fight available to the player (its wait is over or
	/// the fight was bought); the next free fight comes after the cooldown.
	/// </summary>
	private ServerResponse Kill(ServerRequest request)
	{
		ServerMember me;
		ServerGuild guild = GuildOf(request.Player, out me);
		if (guild == null)
		{
			return ServerResponse.Error(400, "not in a guild");
		}
		ServerHunt hunt = CurrentHunt(guild);
		ServerFightTimer timer = TimerOf(request.Player, hunt);
		DateTime now = state.UtcNow;
		if (hunt.Status != "active" || timer.NextFight > now)
		{
			return ServerResponse.Error(400, "no fight");
		}

		int kills, cups, reached = TiersReached(hunt);
		hunt.Taken++;
		hunt.Kills[request.Player] = (hunt.Kills.TryGetValue(request.Player, out kills) ? kills : 0) + 1;
		hunt.CupsBy[request.Player] = (hunt.CupsBy.TryGetValue(request.Player, out cups) ? cups : 0) + hunt.Tier;
		hunt.Cups += hunt.Tier;
		for (int i = reached; i < TiersReached(hunt) && hunt.LivesLeft > 1; i++)
		{
			hunt.Taken += Math.Min(-TierLives[i], hunt.LivesLeft - 1);
		}
		double hours = FightCooldown.TotalHours;
		for (int i = 0; i < TiersReached(hunt); i++)
		{
			hours += TierHours[i];
		}
		timer.NextFight = now.AddHours(Math.Max(0, hours));

		JsonData data = HuntJson(guild, hunt, request.Player);
		if (hunt.LivesLeft == 0)
		{
			Win(guild, hunt);
			data["status"] = hunt.Status;
			data["end_time"] = ServerState.FormatTime(hunt.End);
		}
		return ServerResponse.Json(data);
	}

	private ServerResponse ChangeDifficulty(ServerRequest request)
	{
		ServerMember me;
		ServerGuild guild = GuildOf(request.Player, out me);
		int difficulty;
		if (guild == null || me.Role != "leader")
		{
			return ServerResponse.Error(400, "not allowed");
		}
		if (!int.TryParse(request.FormField("difficulty"), NumberStyles.Integer, CultureInfo.InvariantCulture, out difficulty) || difficulty < 1 || difficulty > MaxTier)
		{
			return ServerResponse.Error(400, "bad difficulty");
		}
		Data.Difficulty[guild] = difficulty;
		ServerHunt hunt = CurrentHunt(guild);
		hunt.Tier = difficulty;
		hunt.Taken = Math.Min(hunt.Taken, hunt.TotalLives - 1);
		return ServerResponse.Json(HuntJson(guild, hunt, request.Player));
	}

	private ServerResponse RewardTiers(ServerRequest request)
	{
		JsonData list = new JsonData();
		list.SetJsonType(JsonType.Array);
		for (int tier = 1; tier <= MaxTier; tier++)
		{
			JsonData entry = new JsonData();
			entry["tier"] = tier;
			entry["shards"] = RewardShards(tier);
			list.Add(entry);
		}
		return ServerResponse.Json(list);
	}

	/// <summary>
	/// A bought fight is available at once and makes the next one dearer; an ad (a few a hunt)
	/// brings the next free fight nearer by 180000 seconds over the price of a fight.
	/// </summary>
	private ServerResponse FightTimer(ServerRequest request, bool ad)
	{
		ServerMember me;
		ServerGuild guild = GuildOf(request.Player, out me);
		if (guild == null)
		{
			return ServerResponse.Error(400, "not in a guild");
		}
		ServerHunt hunt = CurrentHunt(guild);
		ServerFightTimer timer = TimerOf(request.Player, hunt);
		DateTime now = state.UtcNow;
		if (hunt.Status != "active" || timer.NextFight <= now || (ad && timer.AdsWatched >= MaxAds))
		{
			return ServerResponse.Error(400, "no fight to buy");
		}
		if (ad)
		{
			timer.NextFight = timer.NextFight.AddSeconds(-180000 / FightCost(timer));
			timer.AdsWatched++;
		}
		else
		{
			timer.NextFight = now;
			timer.FightsBought++;
		}
		return ServerResponse.Json(TimerJson(timer));
	}

	private ServerResponse Claim(ServerRequest request)
	{
		JsonData list = new JsonData();
		list.SetJsonType(JsonType.Array);
		List<ServerHuntReward> rewards = RewardsOf(request.Player);
		foreach (ServerHuntReward r in rewards)
		{
			JsonData entry = new JsonData();
			entry["hunt_id"] = r.HuntId;
			entry["tier"] = r.Tier;
			entry["shards"] = r.Shards;
			JsonData offerings = new JsonData();
			offerings.SetJsonType(JsonType.Array);
			for (int tier = 1; tier <= MaxTier; tier++)
			{
				offerings.Add(tier == r.OfferingTier ? 1 : 0);
			}
			entry["offerings"] = offerings;
			list.Add(entry);
		}
		rewards.Clear();
		JsonData data = new JsonData();
		data["rewards"] = list;
		return ServerResponse.Json(data);
	}

	#endregion

	#region Gifts

	static JsonData Failed()
	{
		JsonData data = new JsonData();
		data["ok"] = false;
		return data;
	}

	static JsonData GiftJson(ServerGift gift)
	{
		JsonData data = new JsonData();
		data["id"] = gift.Id;
		data["from"] = gift.Giver.Nickname;
		data["item"] = gift.Item;
		data["gifted_at"] = gift.At.ToString("ddd, dd MMM yyyy HH:mm:ss 'GMT'", CultureInfo.InvariantCulture);
		return data;
	}

	/// <summary>
	/// A member's gift (the item with its price, paid by the member's game) for each other
	/// member; announced in the chat.
	/// </summary>
	private ServerResponse CreateGift(ServerRequest request)
	{
		ServerMember me;
		ServerGuild guild = GuildOf(request.Player, out me);
		JsonData item;
		try
		{
			item = JsonMapper.ToObject(request.FormField("item") ?? string.Empty);
		}
		catch (JsonException)
		{
			item = null;
		}
		if (guild == null || item == null || !item.IsObject || !item.Keys.Contains("price") || !(item["price"].IsInt || item["price"].IsDouble))
		{
			return ServerResponse.Json(400, Failed());
		}

		ServerGift gift = new ServerGift();
		gift.Id = Data.NextGiftId++;
		gift.Guild = guild;
		gift.Giver = request.Player;
		gift.Item = item;
		gift.At = state.UtcNow;
		gift.Receivers.AddRange(guild.Members.Where(m => m.Player != request.Player).Select(m => m.Player));
		Data.Gifts.Add(gift);
		Announce(guild, "gift", request.Player);

		JsonData data = new JsonData();
		data["ok"] = true;
		data["receipt"] = GiftJson(gift);
		return ServerResponse.Json(data);
	}

	private ServerResponse Gifts(ServerRequest request)
	{
		ServerMember me;
		ServerGuild guild = GuildOf(request.Player, out me);
		JsonData list = new JsonData();
		list.SetJsonType(JsonType.Array);
		foreach (ServerGift gift in Data.Gifts.Where(g => g.Guild == guild && g.Receivers.Contains(request.Player) && !g.Opened.Contains(request.Player)))
		{
			list.Add(GiftJson(gift));
		}
		JsonData data = new JsonData();
		data["gifts"] = list;
		return ServerResponse.Json(data);
	}

	private ServerResponse SpendGift(ServerRequest request)
	{
		int id;
		int.TryParse(request.FormField("id"), NumberStyles.Integer, CultureInfo.InvariantCulture, out id);
		ServerGift gift = Data.Gifts.Find(g => g.Id == id);
		if (gift == null || !gift.Receivers.Contains(request.Player) || gift.Opened.Contains(request.Player))
		{
			return ServerResponse.Json(400, Failed());
		}
		gift.Opened.Add(request.Player);
		JsonData data = new JsonData();
		data["ok"] = true;
		return ServerResponse.Json(data);
	}

	private ServerResponse Receipts(ServerRequest request)
	{
		JsonData list = new JsonData();
		list.SetJsonType(JsonType.Array);
		foreach (ServerGift gift in Data.Gifts.Where(g => g.Giver == request.Player))
		{
			list.Add(GiftJson(gift));
		}
		JsonData data = new JsonData();
		data["receipts"] = list;
		return ServerResponse.Json(data);
	}

	#endregion
}
