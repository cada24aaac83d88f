using System;
using System.Collections.Generic;

/// <summary>
/// A league event: its status, leaderboard and reward tiers.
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

	public string GetPrefix()
	{
		throw new NotImplementedException("arena");
	}

	public string GetEventName()
	{
		throw new NotImplementedException("arena");
	}

	public string GetPatronName()
	{
		throw new NotImplementedException("arena");
	}

	/// <summary>
	/// -1 when the player has no rank.
	/// </summary>
	public int GetPlayerRank()
	{
		throw new NotImplementedException("arena");
	}

	public int GetPlayerScore()
	{
		throw new NotImplementedException("arena");
	}

	/// <summary>
	/// The tier (an item of tierRewards) covering the rank, or null.
	/// </summary>
	public EventReward GetTierForRank(int rank)
	{
		throw new NotImplementedException("arena");
	}

	public EventReward GetExclusiveReward()
	{
		throw new NotImplementedException("arena");
	}

	/// <summary>
	/// The tier of the player's current rank.
	/// </summary>
	public EventReward GetCurrentTier()
	{
		return GetTierForRank(GetPlayerRank());
	}
}
