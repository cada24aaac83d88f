using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The player's arena state: user id, current tournament, tournament models, arena tiers, arena
/// points and the reward table by rank. It keeps the current tournament in step with the arena
/// server ({serverBaseURL}/tournament, /score), plays its stages and gives its reward.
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

	public MultiplayerManager()
	{
		LoadGameDesignData();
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
	public DateTime latestTournamentCloseDate;
	public bool forceRefresh;

	/// <summary>
	/// The tournament whose reward was collected last: it is not given twice.
	/// </summary>
	public string lastCollectedTournamentID;

	/// <summary>
	/// The joined tournament as the save kept it (id, score, monster strength, league event),
	/// taken back when the server's data for that tournament comes.
	/// </summary>
	public JsonData savedTournament;

	/// <summary>
	/// Seconds between two refreshes of the tournament, while waiting for the server to close a
	/// tournament that ended by the clock, and while the arena window shows.
	/// </summary>
	public float refreshInterval = 30f;
	public float closingRefreshInterval = 5f;
	public float windowRefreshInterval = 10f;

	/// <summary>
	/// Arena monsters are measured against the player's equipment when the tournament is joined:
	/// a minion takes this many shots of the weapon, and its shots kill the hero in this many
	/// seconds. Each point scored makes the next monsters stronger by the monster level growth.
	/// </summary>
	public double arenaShotsPerMonster = 8;
	public double arenaSecondsToKillHero = 60;

	private float timeToRefresh;
	private float currentRefreshInterval = 30f;
	private bool requestInProgress;

	/// <summary>
	/// The arena server: the game server's /arena endpoints.
	/// </summary>
	public string serverBaseURL
	{
		get { return RequestWrapper.baseUrl + "/arena"; }
	}

	/// <summary>
	/// Reads GameDesign/Arena: the tournament models, the reward table by rank and the arena tiers.
	/// </summary>
	public void LoadGameDesignData()
	{
		foreach (CSVData row in CSVLoader.LoadMultiple("GameDesign/Arena/tournamentModels"))
		{
			TournamentModel model = TournamentModel.FromCSV(row);
			tournamentModels[model.key] = model;
		}
		foreach (CSVData row in CSVLoader.LoadMultiple("GameDesign/Arena/arenaRewards"))
		{
			ArenaReward reward = new ArenaReward();
			reward.maxRank = row.IntValue("maxRank");
			reward.credits = row.IntValue("credits");
			reward.shards = row.IntValue("shards");
			reward.arenaPoints = row.IntValue("arenaPoints");
			reward.chestNumber = row.IntValue("chestNumber");
			reward.chestType = BonusManager.Instance.BonusTypeFromBonusString(row["chestType"]);
			arenaRewards.Add(reward);
		}
		foreach (CSVData row in CSVLoader.LoadMultiple("GameDesign/Arena/arenaTiers"))
		{
			ArenaTier tier = new ArenaTier();
			tier.name = row["name"];
			tier.arenaPoints = row.IntValue("arenaPoints");
			tier.energyMultiplier = row.DoubleValue("energyMultiplier");
			tier.exclusiveItems.AddRange(row["exclusiveItems"].Split(';'));
			arenaTiers.Add(tier);
		}
	}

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

	/// <summary>
	/// The highest arena tier the arena points open (0 when none does).
	/// </summary>
	public int GetMaxUnlockedArenaTierIndex()
	{
		int index = 0;
		for (int i = 0; i < arenaTiers.Count; i++)
		{
			if (arenaPoints >= arenaTiers[i].arenaPoints)
			{
				index = i;
			}
		}
		return index;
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

	/// <summary>
	/// Chests give more energy in the higher arenas.
	/// </summary>
	public double GetCurrentEnergyMultiplier()
	{
		if (arenaTiers.Count == 0)
		{
			return 1;
		}
		return arenaTiers[GetMaxUnlockedArenaTierIndex()].energyMultiplier;
	}

	/// <summary>
	/// Back to the usual refresh pace, refreshing now (the tournament just started).
	/// </summary>
	public void ResetRefreshRate()
	{
		currentRefreshInterval = refreshInterval;
		timeToRefresh = 0;
	}

	/// <summary>
	/// The tournament ended by the clock: its final score is posted now, then the server is asked
	/// often until it reports the tournament closed.
	/// </summary>
	public void WaitForTournamentServerClose()
	{
		currentRefreshInterval = closingRefreshInterval;
		timeToRefresh = 0;
	}

	/// <summary>
	/// Damage per second of an arena minion: the hero's arena reference life (armor, without skill
	/// points) over arenaSecondsToKillHero.
	/// </summary>
	public double calculateBaseDPSForArena()
	{
		return InventoryManager.Instance.currentArmor.GetPowerValueForArenaReference(false) / arenaSecondsToKillHero;
	}

	/// <summary>
	/// Life of an arena minion: arenaShotsPerMonster shots of the current weapon's arena reference
	/// damage (without skill points).
	/// </summary>
	public double calculateBaseLifeForArena()
	{
		return InventoryManager.Instance.currentWeapon.GetPowerValueForArenaReference(false) * arenaShotsPerMonster;
	}

	/// <summary>
	/// Life of an arena minion of the current tournament at the player's score.
	/// </summary>
	public double GetArenaMonsterLife()
	{
		return currentTournament.baseMonsterLife * Math.Pow(1 + GameManager.Instance.MonsterLifeLevelMultiplier, currentTournament.currentScore);
	}

	/// <summary>
	/// Damage of one shot of an arena minion of the current tournament at the player's score.
	/// </summary>
	public double GetArenaMonsterDamage()
	{
		return currentTournament.baseMonsterDPS * GameManager.Instance.MonsterAttackInterval * Math.Pow(1 + GameManager.Instance.MonsterDamageLevelMultiplier, currentTournament.currentScore);
	}

	/// <summary>
	/// Taps a tournament stage allows under the limited_ammo rule (0 without the rule).
	/// </summary>
	public int GetArenaAmmo()
	{
		if (!IsRuleActive("limited_ammo"))
		{
			return 0;
		}
		return (int)currentTournament.tournamentModel.ruleValues["limited_ammo"];
	}

	/// <summary>
	/// A tap under the limited_ammo rule: false, and the stage fails, when no tap is left.
	/// </summary>
	public bool SpendAmmo()
	{
		InventoryManager inventory = InventoryManager.Instance;
		if (inventory.currentAmmo <= 0)
		{
			GameManager.Instance.currentLevel.FailLevel();
			return false;
		}
		inventory.currentAmmo--;
		return true;
	}

	//=================================================
	// PLAY
	//=================================================

	/// <summary>
	/// True when the tournament can be played: it is running, and its data is valid (internet, an
	/// untampered clock and a fresh update).
	/// </summary>
	public bool CanPlayTournament()
	{
		Tournament tournament = currentTournament;
		return tournament != null && tournament.status == TournamentStatus.Active && tournament.tournamentModel != null && tournament.dataValid;
	}

	/// <summary>
	/// The arena window's play button: the first play joins the tournament (score 0, the arena's
	/// monsters measured against the equipment, the league event it counts for), then its stage is
	/// played.
	/// </summary>
	public void PlayTournament()
	{
		if (!CanPlayTournament())
		{
			return;
		}
		Tournament tournament = currentTournament;
		if (!tournament.TournamentJoined)
		{
			tournament.InitTournament();
			tournament.InitEventData();
			tournament.bucketIndex = 1;
			GameManager.Instance.currentTournamentLocation = null;
			InventoryManager.Instance.lifeRatioTournamentMode = 0;
			AnalyticsManager.Instance.SendTournamentJoinedEvent();
			forceRefresh = true;
		}
		GameManager.Instance.PlayTournament();
	}

	/// <summary>
	/// A tournament stage was cleared (its boss killed): one point more, posted at once.
	/// </summary>
	public void OnTournamentStageCleared()
	{
		Tournament tournament = currentTournament;
		if (tournament == null || !tournament.TournamentJoined || tournament.status != TournamentStatus.Active)
		{
			return;
		}
		tournament.currentScore = tournament.currentScore + 1;
		forceRefresh = true;
		GameStateManager.Instance.SaveToFileWithMaxFrequency();
	}

	/// <summary>
	/// True when a tournament the player joined is over (by the clock and on the server) and its
	/// reward was not collected yet.
	/// </summary>
	public bool IsRewardPending()
	{
		Tournament tournament = currentTournament;
		return tournament != null && tournament.TournamentJoined && !tournament.rewardCollected
			&& tournament.status == TournamentStatus.Closed && tournament.serverStatus == TournamentStatus.Closed
			&& tournament.dataValid && tournament.tournamentID != lastCollectedTournamentID;
	}

	/// <summary>
	/// The reward of the final rank, once: credits, shards, arena points and the exclusive item
	/// (Tournament.CollectReward), the arena chests, and the next arena tier when the points reach
	/// it. The next tournament is fetched after.
	/// </summary>
	public void CollectTournamentReward()
	{
		if (!IsRewardPending())
		{
			return;
		}
		Tournament tournament = currentTournament;
		int tier = GetRewardsTierForRank(tournament.currentRank);
		ArenaReward reward = GetArenaRewardAtTier(tier);
		if (reward != null)
		{
			AnalyticsManager.Instance.SendArenaRewardClaimedEvent(reward, tier == 0 ? arenaTiers[currentArenaIndex].currentExclusiveItem : null);
		}

		tournament.CollectReward();
		if (reward != null && reward.chestNumber > 0)
		{
			BonusObject chests = new BonusObject();
			chests.bonusType = reward.chestType;
			chests.bonusNumber = reward.chestNumber;
			BonusManager.Instance.Collect(chests);
		}
		lastCollectedTournamentID = tournament.tournamentID;
		savedTournament = null;

		int unlocked = GetMaxUnlockedArenaTierIndex();
		if (unlocked > currentArenaIndex)
		{
			currentArenaIndex = unlocked;
			AnalyticsManager.Instance.SendArenaTierUnlockedEvent();
		}
		forceRefresh = true;
		GameStateManager.Instance.SaveToFile();
	}

	//=================================================
	// SERVER
	//=================================================

	/// <summary>
	/// Ticked by the scene every frame once the arena is open and the player logged in: the
	/// tournament's status by the clock (a tournament that stops while it is played gives the
	/// stage back to the bounty), and its refresh from the server.
	/// </summary>
	public void Update(float delta)
	{
		if (!GameManager.Instance.IsFeatureUnlocked("tournament") || !LoginManager.Instance.isAuthenticated)
		{
			return;
		}

		if (currentTournament != null)
		{
			currentTournament.UpdateTournament();
			if (GameManager.Instance.currentGameMode == GameMode.Tournament && currentTournament.status != TournamentStatus.Active)
			{
				GameManager.Instance.PlaySinglePlayer();
			}
		}

		timeToRefresh = Math.Min(timeToRefresh, TournamentWindow.Visible ? windowRefreshInterval : currentRefreshInterval) - delta;
		if ((forceRefresh || timeToRefresh <= 0) && !requestInProgress)
		{
			forceRefresh = false;
			timeToRefresh = currentRefreshInterval;
			GameplayScene.Instance.StartCoroutine(Refresh());
		}
	}

	/// <summary>
	/// One exchange with the server: a joined tournament the server has not closed posts its score
	/// (POST /score); another tournament still shown is asked for by id; otherwise the current
	/// tournament is asked for. Each answers {tournamentInfo, leaderboard}.
	/// </summary>
	private IEnumerator Refresh()
	{
		Tournament tournament = currentTournament;
		UnityWebRequest request;
		if (tournament != null && tournament.TournamentJoined && tournament.serverStatus != TournamentStatus.Closed)
		{
			// The score counts for the league event running when it was joined, or else for the
			// one running now.
			if (tournament.lteId == 0)
			{
				tournament.InitEventData();
			}
			WWWForm form = new WWWForm();
			form.AddField("tournament_id", tournament.tournamentID);
			form.AddField("score", tournament.currentScore);
			form.AddField("lte_id", tournament.lteId);
			request = RequestWrapper.Post(serverBaseURL + "/score", form);
		}
		else if (tournament != null && !tournament.rewardCollected)
		{
			request = RequestWrapper.Get(serverBaseURL + "/tournament?tournament_id=" + WWW.EscapeURL(tournament.tournamentID));
		}
		else
		{
			request = RequestWrapper.Get(serverBaseURL + "/tournament");
		}
		if (request == null)
		{
			yield break;
		}

		requestInProgress = true;
		yield return request.Send();
		requestInProgress = false;
		JsonData response = request.isError ? null : RequestWrapper.GetResponse(request.downloadHandler.text);
		if (response == null)
		{
			Debug.LogWarning("[MultiplayerManager] Tournament refresh failed: " + request.error);
			yield break;
		}
		OnTournamentData(response);
	}

	/// <summary>
	/// A tournament other than the one held (which is done with) becomes the current one, taking
	/// back the joined state the save kept for it; then its info and leaderboard are applied.
	/// No tournament info means maintenance: nothing to play.
	/// </summary>
	private void OnTournamentData(JsonData data)
	{
		if (!data.Keys.Contains("tournamentInfo") || data["tournamentInfo"] == null)
		{
			if (currentTournament == null || currentTournament.rewardCollected)
			{
				currentTournament = null;
			}
			return;
		}

		string id = data["tournamentInfo"]["tournamentID"].ToString();
		if (currentTournament == null || currentTournament.tournamentID != id)
		{
			if (currentTournament != null && !currentTournament.rewardCollected)
			{
				return;
			}
			Tournament tournament = new Tournament();
			tournament.tournamentID = id;
			tournament.bucketIndex = -1;
			RestoreSavedTournament(tournament);
			currentTournament = tournament;
		}

		currentTournament.UpdateTournamentInfo(data);
		if (currentTournament.serverStatus == TournamentStatus.Closed)
		{
			currentRefreshInterval = refreshInterval;
		}
	}

	/// <summary>
	/// The joined state of a tournament, as the save keeps it (an empty object when none is joined).
	/// </summary>
	public JsonData SaveTournament()
	{
		Tournament tournament = currentTournament;
		if (tournament == null || !tournament.TournamentJoined || tournament.rewardCollected)
		{
			if (savedTournament != null)
			{
				return savedTournament;
			}
			JsonData none = new JsonData();
			none.SetJsonType(JsonType.Object);
			return none;
		}
		JsonData data = new JsonData();
		data["id"] = tournament.tournamentID;
		data["score"] = tournament.currentScore;
		data["monsterLife"] = tournament.baseMonsterLife;
		data["monsterDPS"] = tournament.baseMonsterDPS;
		data["lteId"] = tournament.lteId;
		data["ltePrefix"] = tournament.ltePrefix ?? "";
		data["monsterIndex"] = GameManager.Instance.monsterIndexTournament;
		return data;
	}

	private void RestoreSavedTournament(Tournament tournament)
	{
		JsonData saved = savedTournament;
		if (saved == null || !saved.Keys.Contains("id") || (string)saved["id"] != tournament.tournamentID)
		{
			return;
		}
		tournament.bucketIndex = 1;
		tournament.currentScore = (int)saved["score"];
		tournament.baseMonsterLife = ToDouble(saved["monsterLife"]);
		tournament.baseMonsterDPS = ToDouble(saved["monsterDPS"]);
		tournament.lteId = (int)saved["lteId"];
		string prefix = (string)saved["ltePrefix"];
		tournament.ltePrefix = prefix.Length > 0 ? prefix : null;
		GameManager.Instance.monsterIndexTournament = (int)saved["monsterIndex"];
		savedTournament = null;
	}

	private static double ToDouble(JsonData value)
	{
		return value.IsDouble ? (double)value : value.IsLong ? (long)value : (int)value;
	}
}
