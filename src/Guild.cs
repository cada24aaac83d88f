using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// A guild as the server describes it, with its members, bonuses, pending items and chat.
/// </summary>
public class Guild
{
	public enum Privacy
	{
		Open,
		Closed,
		Private = Closed
	}

	public enum LeaderboardType
	{
		Global,
		Local
	}

	public static int maxMemberCount = 50;

	public string id;
	public string name;
	public string description;
	public string bannerId;
	public string shieldId;
	public Privacy privacy;
	public int levelRequirement;
	public int memberCount;
	public long totalPower;
	public int localRank;
	public int globalRank;
	public int bossHuntsWon;
	public bool alreadyApplied;

	public List<GuildMember> members = new List<GuildMember>();
	public GuildMember localPlayer;
	public Dictionary<ItemType, double> guildBonuses = new Dictionary<ItemType, double>();

	public List<BossHuntReward> pendingRewards = new List<BossHuntReward>();
	public List<GuildMember> pendingRequests = new List<GuildMember>();
	public List<JsonData> pendingGifts = new List<JsonData>();

	public ChatChannel chat;

	// Plain delegate fields: GuildManager invokes them from outside.
	public Action onPendingRequestChanged;
	public Action onBossHuntRewardsChanged;
	public Action onGiftsChanged;

	/// <summary>
	/// Reads the server's guild object (GameServer's GuildEndpoints). Updating a guild in place
	/// keeps its chat, pending lists and callbacks; members and bonuses are replaced.
	/// </summary>
	public void FromJSON(JsonData data)
	{
		id = (string)data["id"];
		name = (string)data["name"];
		description = (string)data["description"];
		bannerId = (string)data["banner_id"];
		shieldId = (string)data["shield_id"];
		privacy = (bool)data["is_private"] ? Privacy.Closed : Privacy.Open;
		levelRequirement = (int)data["level_requirement"];
		memberCount = (int)data["member_count"];
		totalPower = (long)Number(data["total_power"]);
		localRank = (int)data["local_rank"];
		globalRank = (int)data["global_rank"];
		bossHuntsWon = (int)data["boss_hunts_won"];
		alreadyApplied = (bool)data["already_applied"];

		guildBonuses = new Dictionary<ItemType, double>();
		guildBonuses[ItemType.Weapon] = 0.0;
		guildBonuses[ItemType.Armor] = 0.0;
		guildBonuses[ItemType.Robot] = 0.0;
		foreach (string key in data["bonuses"].Keys)
		{
			guildBonuses[GuildManager.GuildBonusTypeFromString(key)] = Number(data["bonuses"][key]);
		}

		members = ReadMembers(data["members"]);
		localPlayer = members.Find(x => x.userID == MultiplayerManager.Instance.userID);
	}

	/// <summary>
	/// Makes the chat channel once (it then follows the guild's chat) and finds the local player
	/// among the members. Called again for the same guild, it changes nothing.
	/// </summary>
	public void Initialize()
	{
		if (chat == null)
		{
			chat = new ChatChannel();
			chat.Open();
		}
		localPlayer = members.Find(x => x.userID == MultiplayerManager.Instance.userID);
	}

	/// <summary>
	/// A JSON number as LitJson holds it (int, long or double).
	/// </summary>
	public static double Number(JsonData value)
	{
		if (value.IsInt)
		{
			return (int)value;
		}
		if (value.IsLong)
		{
			return (long)value;
		}
		return (double)value;
	}

	/// <summary>
	/// Members as the server lists them (GameServer's GuildEndpoints.MembersJson).
	/// </summary>
	public static List<GuildMember> ReadMembers(JsonData list)
	{
		List<GuildMember> result = new List<GuildMember>();
		for (int i = 0; i < list.Count; i++)
		{
			JsonData entry = list[i];
			GuildMember member = new GuildMember();
			member.id = (string)entry["id"];
			member.userID = (string)entry["user_id"];
			member.nickname = (string)entry["nickname"];
			member.armorId = (string)entry["armor_id"];
			member.maxLevel = (int)entry["max_level"];
			string role = (string)entry["role"];
			member.role = role == "leader" ? GuildMember.Role.Leader : role == "officer" ? GuildMember.Role.Officer : GuildMember.Role.Member;
			result.Add(member);
		}
		return result;
	}

	public double GetGuildBonusForType(ItemType type)
	{
		double bonus;
		if (guildBonuses != null && guildBonuses.TryGetValue(type, out bonus))
		{
			return bonus;
		}
		return 0.0;
	}

	public GuildMember GetLeader()
	{
		return members.Find(x => x.role == GuildMember.Role.Leader);
	}

	/// <summary>
	/// The member of that player's user id, as a chat message names its sender.
	/// </summary>
	public GuildMember GetMemberById(string memberId)
	{
		return members.Find(x => x.userID == memberId);
	}

	/// <summary>
	/// A new board of that type, filled when the server answers.
	/// </summary>
	public GuildLeaderboard GetLeaderboard(LeaderboardType type)
	{
		GuildLeaderboard leaderboard = new GuildLeaderboard(type);
		GuildManager manager = GuildManager.Instance;
		manager.StartCoroutine(manager.GetLeaderboard(type == LeaderboardType.Local, leaderboard.FromJSON));
		return leaderboard;
	}

	/// <summary>
	/// {"requests": [member...]} from guilds/admin/pending.
	/// </summary>
	public void ParsePendingRequests(JsonData data)
	{
		pendingRequests = ReadMembers(data["requests"]);
		if (onPendingRequestChanged != null)
		{
			onPendingRequestChanged();
		}
	}

	/// <summary>
	/// {"rewards": [reward...]} from profile/blessing_rewards/claim: the boss hunt rewards the
	/// server gave (once each), waiting for the player to take them.
	/// </summary>
	public void ParsePendingReward(JsonData data)
	{
		JsonData rewards = data["rewards"];
		for (int i = 0; i < rewards.Count; i++)
		{
			pendingRewards.Add(BossHuntReward.FromJSON(rewards[i]));
		}
		if (rewards.Count > 0)
		{
			if (onBossHuntRewardsChanged != null)
			{
				onBossHuntRewardsChanged();
			}
			GameStateManager.Instance.SaveToFile();
		}
	}

	/// <summary>
	/// {"gifts": [gift...]} from guilds/gifts: the gifts guild mates sent that the player has not
	/// opened yet.
	/// </summary>
	public void ParsePendingGifts(JsonData data)
	{
		if (data == null)
		{
			return;
		}
		pendingGifts = new List<JsonData>();
		for (int i = 0; i < data["gifts"].Count; i++)
		{
			pendingGifts.Add(data["gifts"][i]);
		}
		if (onGiftsChanged != null)
		{
			onGiftsChanged();
		}
	}

	/// <summary>
	/// The player takes a pending reward: its shards and offerings (once).
	/// </summary>
	public void ConsumePendingReward(BossHuntReward reward)
	{
		if (!pendingRewards.Remove(reward))
		{
			return;
		}
		GuildManager.Instance.pendingRewards.Remove(reward);
		InventoryManager inventory = InventoryManager.Instance;
		inventory.TotalShards += reward.shards;
		for (int i = 0; i < reward.offerings.Count && i < inventory.totalCatalysts.Length; i++)
		{
			inventory.totalCatalysts[i] += reward.offerings[i];
		}
		AnalyticsManager.Instance.SendHuntRewardClaimedEvent(reward);
		if (onBossHuntRewardsChanged != null)
		{
			onBossHuntRewardsChanged();
		}
		GameStateManager.Instance.SaveToFile();
	}

	public static string RoleAsString(GuildMember.Role role)
	{
		switch (role)
		{
			case GuildMember.Role.Leader: return Locale.GetString("GUILD_ROLE_LEADER");
			case GuildMember.Role.Officer: return Locale.GetString("GUILD_ROLE_OFFICER");
		}
		return Locale.GetString("GUILD_ROLE_MEMBER");
	}
}
