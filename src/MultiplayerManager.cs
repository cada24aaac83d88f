using System;
using System.Collections.Generic;

/// <summary>
/// The player's arena state: user id, current tournament, tournament models, arena tiers, arena
/// points and the reward table by rank.
/// </summary>
public class MultiplayerManager
{
	private static MultiplayerManager _instance;

	public static MultiplayerManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new MultiplayerManager();
			}
			return _instance;
		}
	}

	public static void ResetInstance()
	{
		_instance = null;
	}

	public string userID;
	public Tournament currentTournament;
	public Dictionary<string, TournamentModel> tournamentModels = new Dictionary<string, TournamentModel>();
	public List<ArenaTier> arenaTiers = new List<ArenaTier>();
	/// <summary>
	/// Reward tiers in rank order. Tier 0 is the sole winner (maxRank 0).
	/// </summary>
	public List<ArenaReward> arenaRewards = new List<ArenaReward>();
	public int currentArenaIndex;
	public long arenaPoints;
	public DateTime lastestTournamentCloseDate;
	public bool forceRefresh;

	/// <summary>
	/// Key of the model whose 1-based modelID is index, or null.
	/// </summary>
	public string GetTournamentModelForIndex(int index)
	{
		foreach (KeyValuePair<string, TournamentModel> pair in tournamentModels)
		{
			if (pair.Value.modelID == index)
			{
				return pair.Key;
			}
		}
		return null;
	}

	public int GetRewardTiersNumber()
	{
		return arenaRewards.Count;
	}

	/// <summary>
	/// First tier whose maxRank covers the rank (rank 0 = sole first place). A rank past every tier,
	/// or -1 (not ranked), gives the tier count.
	/// </summary>
	public int GetRewardsTierForRank(int rank)
	{
		if (rank >= 0)
		{
			for (int i = 0; i < arenaRewards.Count; i++)
			{
				if (rank <= arenaRewards[i].maxRank)
				{
					return i;
				}
			}
		}
		return arenaRewards.Count;
	}

	/// <summary>
	/// Null outside the table.
	/// </summary>
	public ArenaReward GetArenaRewardAtTier(int tier)
	{
		if (tier < 0 || tier >= arenaRewards.Count)
		{
			return null;
		}
		return arenaRewards[tier];
	}

	public int GetMaxUnlockedArenaTierIndex()
	{
		throw new NotImplementedException("arena");
	}

	/// <summary>
	/// True in a tournament whose model lists the rule.
	/// </summary>
	public bool IsRuleActive(string ruleId)
	{
		if (GameManager.Instance.currentGameMode != GameMode.Tournament)
		{
			return false;
		}
		if (currentTournament == null || currentTournament.tournamentModel == null || currentTournament.tournamentModel.rulesList == null)
		{
			return false;
		}
		return currentTournament.tournamentModel.rulesList.Contains(ruleId);
	}

	/// <summary>
	/// The "&lt;element&gt;_items" rule, as StatsScreen and UpgradableObject build it.
	/// </summary>
	public bool isElementRuleActive(ElementType element)
	{
		string elementString = InventoryManager.Instance.ElementStringFromElementType(element).ToLower();
		return IsRuleActive(elementString + "_items");
	}

	public double GetCurrentEnergyMultiplier()
	{
		throw new NotImplementedException("arena");
	}

	public void ResetRefreshRate()
	{
		throw new NotImplementedException("arena");
	}

	public void WaitForTournamentServerClose()
	{
		throw new NotImplementedException("arena");
	}

	public double calculateBaseDPSForArena()
	{
		throw new NotImplementedException("arena");
	}

	public double calculateBaseLifeForArena()
	{
		throw new NotImplementedException("arena");
	}
}
