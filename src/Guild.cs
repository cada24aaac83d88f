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

	public void FromJSON(JsonData data)
	{
		throw new NotImplementedException("guilds");
	}

	/// <summary>
	/// Creates the chat channel once and finds the local player among the members.
	/// </summary>
	public void Initialize()
	{
		if (chat == null)
		{
			chat = new ChatChannel();
		}
		localPlayer = members.Find(x => x.userID == MultiplayerManager.Instance.userID);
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

	public GuildMember GetMemberById(string memberId)
	{
		return members.Find(x => x.id == memberId);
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

	public void ParsePendingRequests(JsonData data)
	{
		throw new NotImplementedException("guilds");
	}

	public void ParsePendingReward(JsonData data)
	{
		throw new NotImplementedException("guilds");
	}

	public void ParsePendingGifts(JsonData data)
	{
		throw new NotImplementedException("guilds");
	}

	public void ConsumePendingReward(BossHuntReward reward)
	{
		throw new NotImplementedException("guilds");
	}

	public static string RoleAsString(GuildMember.Role role)
	{
		throw new NotImplementedException("guilds");
	}
}
