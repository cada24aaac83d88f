using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// One guild leaderboard (global or local), filled from the server's answer.
/// </summary>
public class GuildLeaderboard
{
	public Guild.LeaderboardType type { get; protected set; }
	public bool isUpdating;
	public bool isGuildRanked;
	public bool inTop10;
	public List<GuildLeaderboardEntry> entries = new List<GuildLeaderboardEntry>();

	public Action onLeaderboardUpdated;

	public GuildLeaderboard(Guild.LeaderboardType type)
	{
		this.type = type;
		isUpdating = true;
	}

	public void FromJSON(JsonData data)
	{
		throw new NotImplementedException("guilds");
	}
}
