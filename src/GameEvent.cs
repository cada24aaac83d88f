using System;
using System.Collections.Generic;
using System.Globalization;
using LitJson;

/// <summary>
/// A league event: its status, leaderboard and reward tiers. Its texts are locale keys made from
/// its prefix ("LTE_SPACE_" gives LTE_SPACE_NAME and LTE_SPACE_PATRON).
/// </summary>
public class GameEvent
{
	public enum Status
	{
		Created,
		Active,
		Closed,
		PendingResult
	}

	public int id;
	public Status status;
	public GameEventLeaderboard leaderboard;
	public List<EventReward> tierRewards = new List<EventReward>();
	public EventReward exclusiveReward;
	public string prefix;
	public DateTime startDate;
	public DateTime endDate;
	/// <summary>
	/// The player's rank (-1 when not ranked) and score, as the server counts them.
	/// </summary>
	public int playerRank = -1;
	public int playerScore;

	public string GetPrefix()
	{
		return prefix;
	}

	public string GetEventName()
	{
		return Locale.GetString(prefix + "NAME");
	}

	public string GetPatronName()
	{
		return Locale.GetString(prefix + "PATRON");
	}

	/// <summary>
	/// -1 when the player has no rank.
	/// </summary>
	public int GetPlayerRank()
	{
		return playerRank;
	}

	public int GetPlayerScore()
	{
		return playerScore;
	}

	/// <summary>
	/// The tier (an item of tierRewards) covering the rank, or null.
	/// </summary>
	public EventReward GetTierForRank(int rank)
	{
		if (rank < 1)
		{
			return null;
		}
		foreach (EventReward tier in tierRewards)
		{
			if (rank >= tier.minRank && rank <= tier.maxRank)
			{
				return tier;
			}
		}
		return null;
	}

	public EventReward GetExclusiveReward()
	{
		return exclusiveReward;
	}

	/// <summary>
	/// The tier of the player's current rank.
	/// </summary>
	public EventReward GetCurrentTier()
	{
		return GetTierForRank(GetPlayerRank());
	}

	/// <summary>
	/// {id, prefix, status: "created" | "active" | "closed" | "pending", startTime, endTime
	/// ("yyyy_MM_dd_HH_mm_ss" UTC), tiers: [tier by rank], exclusive: {threshold, rewards},
	/// player: {rank, score}, leaderboard: {state, top} or null}. Null gives null.
	/// </summary>
	public static GameEvent FromJSON(JsonData data)
	{
		if (data == null)
		{
			return null;
		}
		GameEvent gameEvent = new GameEvent();
		gameEvent.id = (int)data["id"];
		gameEvent.prefix = (string)data["prefix"];
		switch ((string)data["status"])
		{
			case "active": gameEvent.status = Status.Active; break;
			case "closed": gameEvent.status = Status.Closed; break;
			case "pending": gameEvent.status = Status.PendingResult; break;
			default: gameEvent.status = Status.Created; break;
		}
		gameEvent.startDate = DateTime.ParseExact((string)data["startTime"], "yyyy_MM_dd_HH_mm_ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
		gameEvent.endDate = DateTime.ParseExact((string)data["endTime"], "yyyy_MM_dd_HH_mm_ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
		int previousMaxRank = 0;
		for (int i = 0; i < data["tiers"].Count; i++)
		{
			EventReward tier = EventReward.FromJSON(data["tiers"][i], previousMaxRank);
			previousMaxRank = tier.maxRank;
			gameEvent.tierRewards.Add(tier);
		}
		if (data.Keys.Contains("exclusive") && data["exclusive"] != null)
		{
			gameEvent.exclusiveReward = EventReward.FromJSON(data["exclusive"], 0);
		}
		if (data.Keys.Contains("player") && data["player"] != null)
		{
			gameEvent.playerRank = (int)data["player"]["rank"];
			gameEvent.playerScore = (int)data["player"]["score"];
		}
		if (data.Keys.Contains("leaderboard") && data["leaderboard"] != null)
		{
			gameEvent.leaderboard = GameEventLeaderboard.FromJSON(data["leaderboard"]);
		}
		return gameEvent;
	}
}
