using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using LitJson;

/// <summary>
/// State of one timed competition. Assigning currentScore keeps the player's own entry in the
/// leaderboard in step with the score.
/// </summary>
public class Tournament 
{
	public string 					tournamentID;
	public TournamentModel 			tournamentModel;
	public int						bucketIndex;
	public DateTime					startDate;
	public DateTime					endDate;
	public bool 					chestRewardsGiven;
	public int						currentRank;
	public List<TournamentLeaderboardEntry>	leaderboard;
	public TournamentStatus			status;
	public TournamentStatus			serverStatus;
	private ProtectedInt			_currentScore = 0;		//To be used to insert the current score in the leaderboard when possible
	private bool					_dataValid;

	public DateTime					lastRefreshDate;

	public double					baseMonsterDPS;
	public	double					baseMonsterLife;

	public bool						rewardCollected;		//Check at instantiation to see if we should assign pending end-of-tournament rewards

	public int						lteId;
	public string					ltePrefix;

	public int currentScore
	{
		get { return _currentScore; }
		// Every assignment, including the reset in InitTournament, rebuilds, re-sorts and trims
		// the leaderboard, recomputes currentRank and posts "leaderboardUpdated".
		set	{ _currentScore = value; InsertCurrentScoreInLeaderboard(); }
	}

	public bool dataValid
	{
		// This getter can only turn validity off; only the setter turns it back on, so a stale
		// result sticks until UpdateLeaderboard runs again.
		get	
		{
			NetworkWatcher networkWatcher = NetworkWatcher.Instance;

			if (!networkWatcher.hasInternet || networkWatcher.IsTimeTampered())
			{
				_dataValid = false;
			}
			else
			{
				//If no LastRefreshDate, assume data is invalid
				if (this.lastRefreshDate.CompareTo (default(DateTime)) == 0)
				{
					_dataValid = false;
				}
				else
				{
					// Duration makes the gap absolute, so a refresh date 250 seconds in the future
					// fails the 200 second limit just like one 250 seconds in the past.
					TimeSpan timeDiff = (DateTime.Now - lastRefreshDate).Duration();

					if (timeDiff.TotalSeconds > 200)
					{
						_dataValid = false;
					}
				}
			}

			return _dataValid;
		}

		set { _dataValid = value; }
	}
		
	public bool IsWaitingForResults()
	{
		// The local clock says the competition has ended, but the server has not yet reported
		// Closed (for example WaitingScores or Finishing).
		return (status == TournamentStatus.Closed && !(serverStatus == TournamentStatus.Closed));
	}

	public bool TournamentJoined
	{
		// InitTournament sets -1, so only an index of 1 or more counts as joined.
		get { return (bucketIndex >= 1);	}
	}

	// METHODS
	public void InitFromDictionary (JsonData data)
	{
		if (data == null)
		{
			startDate 		= default(System.DateTime);
			endDate			= default(System.DateTime);
			tournamentID 	= null;
			status			= TournamentStatus.Closed;
			serverStatus	= TournamentStatus.Closed;
			return;	//Closed for maintenance!
		}
		// AssumeUniversal reads the text as UTC (Gregorian years, whatever the device's calendar) and
		// returns local time, which matches the DateTime.Now comparisons in UpdateTournament. Any
		// other layout throws.
		startDate 		= DateTime.ParseExact(data["startTime"].ToString(), "yyyy_MM_dd_HH_mm_ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
		endDate 		= DateTime.ParseExact(data["endTime"].ToString(), "yyyy_MM_dd_HH_mm_ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);

		//ARENA CHEATS
		if (Cheats.Instance.arenaEndRank >= 0)
		{
			endDate = DateTime.Now;
			endDate = endDate.AddHours(-2);

			bucketIndex = 1;
			currentRank = Cheats.Instance.arenaEndRank;
			lastRefreshDate = DateTime.Now;
			dataValid = true;
		}

		tournamentID 	= data["tournamentID"].ToString();

		// A status string not listed below leaves serverStatus at its previous value.
		string serverStatusString = data["status"].ToString();

		if (serverStatusString.Equals("created"))
		{
			serverStatus = TournamentStatus.Created;
		}
		else if (serverStatusString.Equals("active"))
		{
			serverStatus = TournamentStatus.Active;
		}
		else if (serverStatusString.Equals("closed"))
		{
			serverStatus = TournamentStatus.Closed;
		}

		//If the server is still doing the leaderboard, the local status is temporarily set to Closed while the serverStatus is WaitingScores
		if (serverStatusString.Equals("waiting-for-scores"))
		{
			serverStatus = TournamentStatus.WaitingScores;
		}

		if (serverStatusString.Equals("finishing"))
		{
			serverStatus = TournamentStatus.Finishing;
		}

		int modelID = (int)data["model"];

		// Model ids are 1-based. The cheat override comes after this range check, so it is not
		// clamped.
		if (modelID < 1 || modelID > MultiplayerManager.Instance.tournamentModels.Count)
		{
			modelID = 1; //If no model is chosen, fallback to default model
		}

		if (Cheats.Instance.arenaModelIndex > 0)
		{
			modelID = Cheats.Instance.arenaModelIndex;
		}

		string tournamentKey = MultiplayerManager.Instance.GetTournamentModelForIndex(modelID);

		if (tournamentKey != null)
		{
			tournamentModel = MultiplayerManager.Instance.tournamentModels[tournamentKey];
		}
		else
		{
			tournamentModel = MultiplayerManager.Instance.tournamentModels["bio_arena"];
		}
			
		// Recomputes the local status from the new dates. Side effects only fire if the status
		// changed.
		UpdateTournament ();
	}
		
	public void CollectReward()	//Used to give consolation prize or items won to player
	{
		// Tier 0 gets the exclusive item and counts as a win. currentRank 0 means sole first
		// place.
		int 		prizeTier 	= MultiplayerManager.Instance.GetRewardsTierForRank(currentRank);
		ArenaReward arenaReward	= MultiplayerManager.Instance.GetArenaRewardAtTier(prizeTier);
		
		if (arenaReward != null)
		{
			int credits = arenaReward.credits;
			InventoryManager.Instance.totalCredits += credits;

			int shards = arenaReward.shards;
			InventoryManager.Instance.TotalShards += shards;	//This goes through the property for UI animations
		}

		//Unlock Exclusive mini-particle
		if (prizeTier == 0)
		{
			int currentTierIndex = MultiplayerManager.Instance.currentArenaIndex;
			ArenaTier arenaTier = MultiplayerManager.Instance.arenaTiers[currentTierIndex];
			InventoryObject itemObject = InventoryManager.Instance.GetInventoryItem(arenaTier.currentExclusiveItem);

			if (itemObject != null)
			{
				itemObject.Collect ();
			}

			arenaTier.nbWins += 1;
		}
		
		if (arenaReward != null)
		{
			int arenaPoints = arenaReward.arenaPoints;
			MultiplayerManager.Instance.arenaPoints = MultiplayerManager.Instance.arenaPoints + arenaPoints;
		}
		
		AnalyticsManager.Instance.SendTournamentFinishedEvent();

		//ARENA CHEATS: If the endtime is modified to end a tourney early, we should not modify the last tournament close date
		if (Cheats.Instance.arenaEndRank < 0)
		{
			// The stored close date is 60 seconds before endDate.
			MultiplayerManager.Instance.latestTournamentCloseDate = endDate.AddSeconds(-60);
		}

		rewardCollected = true;
		GameEventsManager.Instance.forceRefresh = true;

		//ARENA CHEATS: Once end screen is closed, don't override next tourney ranking
		Cheats.Instance.arenaEndRank = -1;
	}
		
	public void UpdateTournament ()
	{
		TournamentStatus newStatus;
		DateTime		 currentTime = DateTime.Now;

		// Created before start, Active strictly between start and end, otherwise Closed. That
		// includes the exact start instant.
		if (startDate.CompareTo(currentTime) > 0)
		{
			newStatus = TournamentStatus.Created;
		}
		else if (startDate.CompareTo(currentTime) < 0  && endDate.CompareTo(currentTime) > 0)
		{
			newStatus = TournamentStatus.Active;
		}
		else
		{
			newStatus = TournamentStatus.Closed;
		}

		if (newStatus == status) return;//Nothing to update

		status = newStatus;

		switch (status)
		{
			case TournamentStatus.Created:
			{
				break;
			}

			case TournamentStatus.Active:
			{
				MultiplayerManager.Instance.ResetRefreshRate ();
				break;
			}
				
			case TournamentStatus.Closed:
			{
				if (TournamentJoined)
				{
					rewardCollected = false;	//This flag is used to show the reward screen when we return to main screen. Only set it to false if tournament was joined
				}
				else
				{
					rewardCollected = true;
				}

				MultiplayerManager.Instance.WaitForTournamentServerClose();
				break;
			}
		}
	}

	public void UpdateTournamentInfo (JsonData data)
	{
		if (!data.Keys.Contains("tournamentInfo"))
			return;

		JsonData tournamentInfoData = data["tournamentInfo"];
		string tournamentStringID = tournamentInfoData["tournamentID"].ToString();

		// Info for a different tournament is ignored entirely.
		if (!tournamentID.Equals (tournamentStringID))
			return;

		InitFromDictionary (tournamentInfoData);

		// Tournament info is still applied when no leaderboard is sent.
		if (!data.Keys.Contains("leaderboard"))
			return;		

		UpdateLeaderboard (data["leaderboard"]);
	}

	private void InsertCurrentScoreInLeaderboard ()
	{
		if (leaderboard == null)
		{
			leaderboard = new List<TournamentLeaderboardEntry>();
		}		

		TournamentLeaderboardEntry currentPlayerEntry = null;
		foreach (TournamentLeaderboardEntry entry in leaderboard)
		{
			if (entry.userID.Equals (MultiplayerManager.Instance.userID))
			{
				currentPlayerEntry = entry;
				break;
			}		
		}

		if (currentPlayerEntry != null)
		{
			currentPlayerEntry.score = currentScore;
		}
		else
		{
			currentPlayerEntry = new TournamentLeaderboardEntry (GameManager.Instance.nickname, MultiplayerManager.Instance.userID, currentScore);
			leaderboard.Add (currentPlayerEntry);
		}

		// Sorts by score, highest first. On a tie the player's own entry goes first.
		leaderboard.Sort 
		( 
			delegate(TournamentLeaderboardEntry a, TournamentLeaderboardEntry b) 
			{
				if (a.score == b.score)	//If both scores are the same, move rightful user to the top of tier
				{
					if (a == b)
						return 0;
					
					if (a.userID.Equals(MultiplayerManager.Instance.userID))
						return -1;
					else if (b.userID.Equals(MultiplayerManager.Instance.userID))
						return 1;
					else
						return b.score - a.score;
				}
				else
				{
					return b.score - a.score;
				}
			}
		);
		
		// Trimming never drops the player. With 101 entries and the player last, entry 100 is
		// removed and the player becomes 100th.
		while (leaderboard.Count > 100)	//Remove the last item until we have only 100 items, unless item is ours.
		{
			int removeIndex = leaderboard.Count - 1;
			TournamentLeaderboardEntry entry = leaderboard[removeIndex];
			if (entry.userID.Equals (MultiplayerManager.Instance.userID))
			{
				removeIndex = leaderboard.Count - 2;
			}

			leaderboard.RemoveAt(removeIndex);
		}

		// Rank is 1-based from list position.
		currentRank = -1;	//Default value meaning player is not in leaderboard yet
		foreach (TournamentLeaderboardEntry entry in leaderboard)
		{
			if (entry.userID.Equals (MultiplayerManager.Instance.userID))
			{
				currentRank = leaderboard.IndexOf (entry) + 1;
				break;
			}
		}

		//If current player is 1st with a higher score than the 2nd, set ranking at 0
		if (currentRank == 1 && leaderboard.Count > 1 )
		{
			// Scores 500 and 400 give rank 0. A tie at 500 and 500 keeps rank 1.
			if (leaderboard[0].score > leaderboard[1].score)
			{
				currentRank = 0;
			}
		}

		//ARENA CHEATS: End of tourney rank forced
		if (Cheats.Instance.arenaEndRank >= 0)
		{
			currentRank = Cheats.Instance.arenaEndRank;
		}

		NotificationCenter.PostNotification ("leaderboardUpdated", null);
	}

	public void UpdateLeaderboard (JsonData jsonData)
	{
		// Replaces the whole list. The local currentScore then overwrites whatever score the
		// server sent for the player.
		leaderboard = new List<TournamentLeaderboardEntry>(jsonData.Count);
		for (int i=0 ; i<jsonData.Count ; i++)
		{
			JsonData userLogJsonData = jsonData[i];

			leaderboard.Add(new TournamentLeaderboardEntry((string)userLogJsonData["userName"], (string)userLogJsonData["userID"], (int)userLogJsonData["score"]));
		}
		
		InsertCurrentScoreInLeaderboard();

		dataValid = true;
		lastRefreshDate = DateTime.Now;
	}
	
	public void InitTournament()
	{
		currentScore = 0;

		baseMonsterDPS  = MultiplayerManager.Instance.calculateBaseDPSForArena();
		baseMonsterLife = MultiplayerManager.Instance.calculateBaseLifeForArena();

		GameManager.Instance.monsterIndexTournament = 0;
		
		// -1 marks the tournament as not joined.
		bucketIndex		= -1;

		chestRewardsGiven = false;
	}
		
	public void InitEventData()
	{
	    // With no active event, lteId is 0 and ltePrefix is null.
	    if (GameEventsManager.Instance.currentEvent == null || GameEventsManager.Instance.currentEvent.status != GameEvent.Status.Active)
		{
			lteId = 0;
			ltePrefix = null;
		}
		else
		{
			lteId = GameEventsManager.Instance.currentEvent.id;
			ltePrefix = GameEventsManager.Instance.currentEvent.GetPrefix(); 
		}
	}
}
