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

	/// <summary>
	/// {"entries": [{"rank", "guild"}...], "guild_rank": the player's guild's rank, 0 unranked}.
	/// </summary>
	public void FromJSON(JsonData data)
	{
		entries = new List<GuildLeaderboardEntry>();
		for (int i = 0; i < data["entries"].Count; i++)
		{
			GuildLeaderboardEntry entry = new GuildLeaderboardEntry();
			entry.rank = (int)data["entries"][i]["rank"];
			entry.guild = new Guild();
			entry.guild.FromJSON(data["entries"][i]["guild"]);
			entries.Add(entry);
		}
		int guildRank = (int)data["guild_rank"];
		isGuildRanked = guildRank > 0;
		inTop10 = isGuildRanked && guildRank <= 10;
		isUpdating = false;
		if (onLeaderboardUpdated != null)
		{
			onLeaderboardUpdated();
		}
	}
}
