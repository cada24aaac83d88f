using System;
using System.Collections.Generic;

/// <summary>
/// The game's progress and settings: the mode being played, the current level, bounty level and
/// evolution stage, the player's profile and settings, the game-design constants of items and
/// chests, and the per-stage counters sent to analytics.
/// </summary>
public class GameManager
{
	private static GameManager _instance;
	public static GameManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameManager();
			}

			return _instance;
		}
	}

	//=================================================
	// MODE AND LEVEL
	//=================================================

	public GameMode currentGameMode = GameMode.None;
	public Level currentLevel;
	public Location currentSinglePlayerLocation;
	public Location currentTournamentLocation;
	/// <summary>
	/// The single-player level left when another mode was started, resumed when coming back.
	/// </summary>
	public Level singlePlayerBountyInProgress;

	/// <summary>
	/// Monster cursor of the level of each mode, kept so a level resumes at the same monster.
	/// </summary>
	public int monsterIndexSinglePlayer;
	public int monsterIndexTournament;

	//=================================================
	// PROGRESS
	//=================================================

	public int BountyLevel = 1;
	public int maxBountyLevelReached = 1;
	/// <summary>
	/// Evolution stage, 1 before the first evolution.
	/// </summary>
	public int evolutionStage = 1;
	public int stageResetCount;
	/// <summary>
	/// Every miniBossStep-th monster of a single-player level is an Elite.
	/// </summary>
	public int miniBossStep = 5;
	public bool bossReached;
	/// <summary>
	/// Rows of the monster table (index, monsterName, unlock_rank, skeleton, skin...); DLC adds
	/// rows.
	/// </summary>
	public List<CSVData> allMonsterParameters = new List<CSVData>();
	/// <summary>
	/// Rows of the location table (locationName, backgroundImage, bossIndex, numberOfMonsters
	/// with the boss), in the order the stages go through them.
	/// </summary>
	public List<CSVData> allLocations = new List<CSVData>();

	/// <summary>
	/// The level shown to the player for the current bounty level and stage.
	/// </summary>
	public int DisplayLevel
	{
		get { return GetDisplayLevelForBountyLevel(BountyLevel); }
	}

	//=================================================
	// START TUTORIAL AND MINION MESSAGES
	//=================================================

	/// <summary>
	/// The intro of a new game (null once done: the save says so).
	/// </summary>
	public Tutorial startGameTutorial = new Tutorial();

	public bool StartGameTutorialInProgress
	{
		get { return startGameTutorial != null && startGameTutorial.TutorialInProgress; }
	}

	/// <summary>
	/// Seconds a minion message stays up, and the range of seconds between two messages.
	/// </summary>
	public float minionMessageDuration = 5f;
	public float minionMessageIntervalMin = 40f;
	public float minionMessageIntervalMax = 80f;

	//=================================================
	// PROFILE AND SETTINGS
	//=================================================

	public string nickname;
	/// <summary>
	/// Portrait id; an "L_" prefix marks the legendary frame.
	/// </summary>
	public string avatarId;
	/// <summary>
	/// Volume steps 0 (off) to 3.
	/// </summary>
	public int soundVolume = 3;
	public int musicVolume = 3;
	/// <summary>
	/// Opened chests continue by themselves after autoContinueTimeChest seconds.
	/// </summary>
	public bool autoContinue;
	public int autoContinueTimeChest = 5;
	public bool alienAdsEnabled = true;

	//=================================================
	// ACTORS
	//=================================================

	public Hero hero;
	public Pet pet;
	public BonusMonster bonusMonster;
	/// <summary>
	/// Seconds until the bonus monster appears again.
	/// </summary>
	public float timeToNextBonusMonster = 60f;
	public float bonusMonsterFrequency = 60f;

	//=================================================
	// STAGE COUNTERS (analytics)
	//=================================================

	public int StageTaps;
	public int MinionsKilled;
	public float StageTime;
	public int LivesLostCount;
	public double CreditsDroppedSinglePlayer;
	public double CreditsDroppedMultiPlayer;
	public Dictionary<string, int> AbilitiesUsed = new Dictionary<string, int>();

	//=================================================
	// STATS
	//=================================================

	/// <summary>
	/// Current hero stats from the skills, capped: critical chance and regeneration (life per
	/// second) in percent, the critical damage multiplier, the hero's auto attacks per second.
	/// </summary>
	public double currentCriticalChance
	{
		get { return Math.Min(GetSkillValue("critChance"), statCaps["crit"]); }
	}

	public double currentCriticalDamageMultiplier
	{
		get { return CriticalDamageBase * GetSkillValue("critDamage", 1); }
	}

	public double currentRegenPercentIncrease
	{
		get { return Math.Min(GetSkillValue("regeneration"), statCaps["regeneration"]); }
	}

	public double currentHeroAutoAttackPerSecond
	{
		get { return Math.Min(GetSkillValue("heroAutoAttack"), statCaps["heroAutoAttack"]); }
	}

	/// <summary>
	/// Highest value of each stat, in the unit the stat is shown in.
	/// </summary>
	public Dictionary<string, double> statCaps = new Dictionary<string, double>
	{
		{ "crit", 50 },
		{ "killingBlow", 25 },
		{ "minionAutoAttack", 300 },
		{ "dodge", 50 },
		{ "regeneration", 10 },
		{ "heroAutoAttack", 10 }
	};

	/// <summary>
	/// Minion attack speed bonus, in percent.
	/// </summary>
	public double CurrentAutoAttackBonus
	{
		get { return Math.Min(GetSkillValue("autoAttackSpeed"), statCaps["minionAutoAttack"]); }
	}

	/// <summary>
	/// Gold multiplier of skills, artefacts and boosts, without the level part: the gold skill
	/// (percent), the 2x and 4x gold boosts and the timed gold boost.
	/// </summary>
	public double GoldBonusNoLevel
	{
		get
		{
			double bonus = 1 + GetSkillValue("pocketMoney") / 100;
			if (InventoryManager.Instance.goldBoostExpiryDate > DateTime.Now)
			{
				bonus *= 2;
			}
			if (InventoryManager.Instance.goldBoost4ExpiryDate > DateTime.Now)
			{
				bonus *= 4;
			}
			return bonus * (1 + GetTimedBonusPercent(BonusType.GoldBoostTimed) / 100);
		}
	}

	/// <summary>
	/// Multiplier of the gold dropped by monsters: the monster gold skill (percent) and the timed
	/// monster gold boost.
	/// </summary>
	public double MonsterGoldBonus
	{
		get { return (1 + GetSkillValue("monsterGold") / 100) * (1 + GetTimedBonusPercent(BonusType.MonsterGoldTimed) / 100); }
	}

	/// <summary>
	/// Multiplier of all gold at the current level: the gold grows by GoldLevelMultiplier a bounty
	/// level, times GoldBonusNoLevel.
	/// </summary>
	public double CurrentGoldMultiplier
	{
		get { return Math.Pow(1 + GoldLevelMultiplier, BountyLevel - 1) * GoldBonusNoLevel; }
	}

	/// <summary>
	/// The value of a skill (0, or the given value for a skill that is missing).
	/// </summary>
	public double GetSkillValue(string skillId, double missing = 0)
	{
		Skill skill;
		if (!InventoryManager.Instance.allSkills.TryGetValue(skillId, out skill) || skill == null)
		{
			return missing;
		}
		return skill.value;
	}

	/// <summary>
	/// Percent of a running timed bonus, 0 when it does not run.
	/// </summary>
	private double GetTimedBonusPercent(BonusType bonusType)
	{
		double percent;
		if (!BonusManager.Instance.IsTimedBonusActive(bonusType) || BonusManager.Instance.timedBonusValues == null || !BonusManager.Instance.timedBonusValues.TryGetValue(bonusType, out percent))
		{
			return 0;
		}
		return percent;
	}

	//=================================================
	// STAGE (game design)
	//=================================================

	/// <summary>
	/// Life of a monster of level 1, its growth a monster level, and the factors of elites and
	/// bosses.
	/// </summary>
	public double MonsterLifeInitial = 5;
	public double MonsterLifeLevelMultiplier = 0.15;
	public double EliteLifeMultiplier = 3;
	public double BossLifeMultiplier = 10;

	/// <summary>
	/// Damage of a monster shot at level 1, its growth a monster level, the factors of elites and
	/// bosses, and the seconds between two shots.
	/// </summary>
	public double MonsterDamageInitial = 0.5;
	public double MonsterDamageLevelMultiplier = 0.12;
	public double EliteDamageMultiplier = 2;
	public double BossDamageMultiplier = 3;
	public float MonsterAttackInterval = 2f;

	/// <summary>
	/// Gold a minion drops at bounty level 1 (before the bonuses), its growth a bounty level, and
	/// the factors of elites and bosses.
	/// </summary>
	public double GoldPerMonsterInitial = 2;
	public double GoldLevelMultiplier = 0.12;
	public double EliteGoldMultiplier = 3;
	public double BossGoldMultiplier = 10;

	/// <summary>
	/// A critical hit does this many times the damage (times the critDamage skill).
	/// </summary>
	public double CriticalDamageBase = 2;

	/// <summary>
	/// Abilities: Nuke does this many shots' damage, Rage multiplies the damage, Focus adds this
	/// critical chance (percent), Overdrive fires this many shots a second; the auto-tap boost taps
	/// this many times a second.
	/// </summary>
	public double NukeDamageMultiplier = 50;
	public double RageDamageMultiplier = 2;
	public double FocusCriticalChance = 50;
	public double OverdriveShotsPerSecond = 10;
	public double AutoTapShotsPerSecond = 5;

	/// <summary>
	/// Seconds a hero or pet shot flies, and a monster shot.
	/// </summary>
	public float HeroShotFlightTime = 0.1f;
	public float MonsterShotFlightTime = 0.5f;

	/// <summary>
	/// Seconds the bonus monster stays, and how near its middle a shot must land to hit it.
	/// </summary>
	public float BonusMonsterStayTime = 10f;
	public float BonusMonsterHitRadius = 150f;

	/// <summary>
	/// Seconds a drop stays on the stage before it flies to its counter.
	/// </summary>
	public float BonusAutoCollectDelay = 1f;

	/// <summary>
	/// Seconds the minions take to kill a monster while the game is not played (idle gold).
	/// </summary>
	public double IdleSecondsPerMonster = 20;

	/// <summary>
	/// Seconds the stage failed message shows before the stage starts again.
	/// </summary>
	public float LevelFailedDelay = 2f;

	public double GetMonsterLife(int monsterLevel, MonsterType monsterType)
	{
		// Boss hunt: the challenge's boss takes boss_life shots of the weapon as the challenge has it.
		if (currentGameMode == GameMode.BossChallenge)
		{
			return BossChallengeModel().bossLife * InventoryManager.Instance.currentWeapon.GetPowerValueForBossChallengeReference();
		}
		// Arena: the tournament's monsters, measured against the player when joining.
		double life = currentGameMode == GameMode.Tournament ? MultiplayerManager.Instance.GetArenaMonsterLife() : MonsterLifeInitial * Math.Pow(1 + MonsterLifeLevelMultiplier, monsterLevel - 1);
		if (monsterType == MonsterType.Elite)
		{
			life *= EliteLifeMultiplier;
		}
		else if (monsterType == MonsterType.Boss)
		{
			life *= BossLifeMultiplier;
		}
		return life;
	}

	public double GetMonsterDamage(int monsterLevel, MonsterType monsterType)
	{
		// Boss hunt: the hero, with the armor's life as the challenge has it, takes hero_life shots.
		if (currentGameMode == GameMode.BossChallenge)
		{
			return InventoryManager.Instance.currentArmor.GetPowerValueForBossChallengeReference() / BossChallengeModel().heroLife;
		}
		double damage = currentGameMode == GameMode.Tournament ? MultiplayerManager.Instance.GetArenaMonsterDamage() : MonsterDamageInitial * Math.Pow(1 + MonsterDamageLevelMultiplier, monsterLevel - 1);
		if (monsterType == MonsterType.Elite)
		{
			damage *= EliteDamageMultiplier;
		}
		else if (monsterType == MonsterType.Boss)
		{
			damage *= BossDamageMultiplier;
		}
		return damage;
	}

	/// <summary>
	/// Gold dropped by a monster of the current level.
	/// </summary>
	public double GetGoldForMonster(MonsterType monsterType)
	{
		double gold = GoldPerMonsterInitial * CurrentGoldMultiplier * MonsterGoldBonus;
		if (monsterType == MonsterType.Elite)
		{
			gold *= EliteGoldMultiplier;
		}
		else if (monsterType == MonsterType.Boss)
		{
			gold *= BossGoldMultiplier;
		}
		return Math.Round(gold);
	}

	//=================================================
	// GAME DESIGN
	//=================================================

	/// <summary>
	/// Highest item tier, and the number of levels of an item of each tier (index tier - 1).
	/// </summary>
	public int maxTier = 5;
	public int[] numberOfLevelsForItems = new int[] { 10, 15, 20, 25, 30 };

	public double itemCostInitial = 10;
	public double itemCostLevelMultiplier = 0.12;
	public double WeaponDamageInitial = 1;
	public double WeaponDamageLevelMultiplier = 0.1;
	public double MinionDamageInitial = 0.5;
	public double MinionDamageLevelMultiplier = 0.1;
	public double ArmorLifeInitial = 10;
	public double ArmorLifeLevelMultiplier = 0.1;

	/// <summary>
	/// Gold that one credit buys when an upgrade lacks gold.
	/// </summary>
	public double goldPerCredit = 20;

	/// <summary>
	/// Fractions added to 1: legendary items, element matching the bounty boss, arena element
	/// rule, and each assigned skill point.
	/// </summary>
	public double legendaryPowerBonus = 0.5;
	public double bountyElementBonus = 0.5;
	public double arenaElementBonus = 0.5;
	public double skillPointIncrease = 0.05;

	/// <summary>
	/// Base gold of each chest, before CurrentGoldMultiplier; never less than MinGoldFromChest.
	/// </summary>
	public double GoldFromBountyChest = 500;
	public double GoldFromGoldChest = 2000;
	public double GoldFromFreeChest = 250;
	public double GoldFromArenaChestGold = 1500;
	public double GoldFromArenaChestSilver = 1000;
	public double GoldFromArenaChestBronze = 500;
	public double MinGoldFromChest = 100;

	/// <summary>
	/// Energy of the arena chests (gold, mystery and legendary chests give the gold amount).
	/// </summary>
	public double energyFromGoldChest = 30;
	public double energyFromSilverChest = 20;
	public double energyFromBronzeChest = 10;

	/// <summary>
	/// Number of bounty and arena chests opened so far; the first ones have fixed contents.
	/// </summary>
	public int bountyChestIndex;
	public int arenaChestIndex;

	/// <summary>
	/// Reads the monster and location tables (GameDesign/monsters, GameDesign/locations).
	/// </summary>
	public void LoadGameDesignData()
	{
		allMonsterParameters = CSVLoader.LoadMultiple("GameDesign/monsters");
		allLocations = CSVLoader.LoadMultiple("GameDesign/locations");
		ChallengeManager.Instance.Load();
	}

	//=================================================
	// FEATURE UNLOCKS
	//=================================================

	private Dictionary<string, int> featureUnlockLevels;

	/// <summary>
	/// Level at which a feature opens, from GameDesign/featureUnlocks, or for a feature that a
	/// mission unlocks (column "Feature" of GameDesign/missions), the level of that mission.
	/// </summary>
	public int GetFeatureUnlockLevel(string feature)
	{
		if (featureUnlockLevels == null)
		{
			featureUnlockLevels = new Dictionary<string, int>();
			foreach (CSVData row in CSVLoader.LoadMultiple("GameDesign/featureUnlocks"))
			{
				featureUnlockLevels[row["feature"]] = row.IntValue("level");
			}
			foreach (CSVData row in CSVLoader.LoadMultiple("GameDesign/missions"))
			{
				if (!string.IsNullOrEmpty(row["Feature"]))
				{
					featureUnlockLevels[row["Feature"]] = row.IntValue("Level");
				}
			}
		}

		return featureUnlockLevels[feature];
	}

	/// <summary>
	/// A feature stays open once the highest bounty level reached gets to its unlock level.
	/// </summary>
	public bool IsFeatureUnlocked(string feature)
	{
		return maxBountyLevelReached >= GetFeatureUnlockLevel(feature);
	}

	//=================================================
	// LEVELS
	//=================================================

	/// <summary>
	/// The level shown to the player for a bounty level of an evolution stage (-1: the current
	/// stage).
	/// </summary>
	public int GetDisplayLevelForBountyLevel(int bountyLevel, int stage = -1)
	{
		// Each evolution stage counts its levels from 1 again: the level shown is the bounty level
		// within its stage.
		return bountyLevel;
	}

	/// <summary>
	/// Remembers the monster cursor of the level of the current mode.
	/// </summary>
	public void UpdateMonsterIndexForCurrentGameType(int monsterIndex)
	{
		if (currentGameMode == GameMode.SinglePlayer)
		{
			monsterIndexSinglePlayer = monsterIndex;
		}
		else if (currentGameMode == GameMode.Tournament)
		{
			monsterIndexTournament = monsterIndex;
		}
	}

	/// <summary>
	/// Leaves the finished level and starts the next one of the current mode.
	/// In single player: the next bounty level, at the location of that level (saved at once). The
	/// won fugitive fight pays the day's reward and ends; other modes go back to single player.
	/// </summary>
	public void GoToNextLevel()
	{
		if (currentGameMode == GameMode.SpecialEvent)
		{
			FugitiveManager.Instance.OnTodaysFugitiveKilled();
			return;
		}
		if (currentGameMode == GameMode.Tournament)
		{
			// Arena: a stage cleared is a point; the next stage comes with full life.
			currentLevel.CleanupLevel();
			MultiplayerManager.Instance.OnTournamentStageCleared();
			InventoryManager.Instance.lifeRatioTournamentMode = 0;
			StartLevel(currentTournamentLocation, 0);
			return;
		}
		if (currentGameMode == GameMode.BossChallenge)
		{
			// Boss hunt: the kill takes a life of the guild's hunt; back to the bounty, with the
			// guild window showing the hunt.
			ChallengeManager.Instance.BossKilled();
			PlaySinglePlayer();
			if (GuildManager.Instance.activeGuild != null)
			{
				GuildScreen.Spawn(GuildManager.Instance.activeGuild, "battle");
			}
			return;
		}
		if (currentGameMode != GameMode.SinglePlayer)
		{
			PlaySinglePlayer();
			return;
		}

		if (currentLevel != null)
		{
			currentLevel.CleanupLevel();
		}
		BountyLevel++;
		maxBountyLevelReached = Math.Max(maxBountyLevelReached, BountyLevel);
		InventoryManager.Instance.UnlockAbilities();
		bossReached = false;
		monsterIndexSinglePlayer = 0;
		InventoryManager.Instance.lifeRatioSinglePlayerMode = 0;
		currentSinglePlayerLocation = CreateLocationForBountyLevel(BountyLevel);
		StartLevel(currentSinglePlayerLocation, 0);
		GameStateManager.Instance.SaveToFile();
	}

	/// <summary>
	/// Plays the bounty: the level left for another mode if there is one, else the level of the
	/// current bounty level, from its saved monster. During the intro the monster waits for its
	/// step.
	/// </summary>
	public void PlaySinglePlayer()
	{
		if (currentLevel != null && currentLevel != singlePlayerBountyInProgress)
		{
			currentLevel.CleanupLevel();
		}
		bool fromChallenge = currentGameMode == GameMode.BossChallenge;
		currentGameMode = GameMode.SinglePlayer;
		if (fromChallenge)
		{
			// The normal items again.
			ChallengeManager.Instance._real_challengeModeOn = false;
			InventoryManager.Instance.UpdateCurrentObjectsAccordingToGameMode(true, true);
		}
		LoadActors();

		if (singlePlayerBountyInProgress != null)
		{
			currentLevel = singlePlayerBountyInProgress;
			singlePlayerBountyInProgress = null;
			currentLevel.levelInProgress = true;
			// Back from another mode (the arena): the hero has the life it had in the bounty.
			if (InventoryManager.Instance.lifeRatioSinglePlayerMode > 0)
			{
				InventoryManager.Instance.RestoreLifeInSinglePlayer();
			}
			else
			{
				InventoryManager.Instance.ResetLife();
			}
			NotificationCenter.PostNotification("newLevelStarted", currentLevel);
			currentLevel.LoadCurrentMonster();
			return;
		}

		if (currentSinglePlayerLocation == null)
		{
			currentSinglePlayerLocation = CreateLocationForBountyLevel(BountyLevel);
		}
		StartLevel(currentSinglePlayerLocation, monsterIndexSinglePlayer);
	}

	/// <summary>
	/// After a death: the level starts again, with full life, from its saved monster (single
	/// player and tournament); other modes go back to single player.
	/// </summary>
	public void RestartLevel()
	{
		if (currentGameMode == GameMode.BossChallenge)
		{
			// The boss hunt fight is lost.
			ChallengeManager.Instance.OnPlayerBailedFight();
		}
		if (currentLevel == null || (currentGameMode != GameMode.SinglePlayer && currentGameMode != GameMode.Tournament))
		{
			PlaySinglePlayer();
			return;
		}
		Location location = currentLevel.location;
		currentLevel.CleanupLevel();
		StartLevel(location, currentGameMode == GameMode.SinglePlayer ? monsterIndexSinglePlayer : monsterIndexTournament);
	}

	/// <summary>
	/// A new level at the location: loaded, started, at the given monster. Once the boss was
	/// reached, a level left at its boss comes back to the monster before it: the boss then waits
	/// for the fight-boss button.
	/// </summary>
	private void StartLevel(Location location, int monsterCursor)
	{
		Level level = new Level();
		level.location = location;
		level.Load();
		currentLevel = level;
		level.Start();
		// Arena: under the limited_ammo rule each tournament stage comes with its taps.
		if (MultiplayerManager.Instance.IsRuleActive("limited_ammo"))
		{
			InventoryManager.Instance.currentAmmo = MultiplayerManager.Instance.GetArenaAmmo();
		}

		int last = level.numberOfMonsters - 1;
		if (bossReached && currentGameMode == GameMode.SinglePlayer && monsterCursor >= last)
		{
			monsterCursor = last - 1;
		}
		level.monsterCursor = Math.Max(0, Math.Min(monsterCursor, last));
		UpdateMonsterIndexForCurrentGameType(level.monsterCursor);
		NotificationCenter.PostNotification("newLevelStarted", level);

		if (StartGameTutorialInProgress)
		{
			GameplayScene.Instance.ShowTutorialMessage();
		}
		else
		{
			level.LoadCurrentMonster();
		}
	}

	/// <summary>
	/// The location of a bounty level: the locations follow each other level after level, with
	/// monsters of that level; its boss leaves a bounty chest.
	/// </summary>
	public Location CreateLocationForBountyLevel(int bountyLevel)
	{
		CSVData row = allLocations[(bountyLevel - 1) % allLocations.Count];
		Location location = new Location();
		location.locationName = row["locationName"];
		location.backgroundImage = row["backgroundImage"];
		location.bossIndex = row["bossIndex"];
		location.numberOfMonsters = row.IntValue("numberOfMonsters");
		location.monsterLevel = bountyLevel;
		location.locationReward = new BonusObject();
		location.locationReward.bonusType = BonusType.BountyChest;
		location.locationReward.bonusNumber = 1;
		return location;
	}

	/// <summary>
	/// The hero, the pet and the bonus monster, made once.
	/// </summary>
	private void LoadActors()
	{
		if (hero == null)
		{
			hero = new Hero();
		}
		hero.UpdateCurrentEquipment();
		if (pet == null)
		{
			LoadPet();
		}
		if (bonusMonster == null)
		{
			bonusMonster = new BonusMonster();
		}
	}

	/// <summary>
	/// Plays the current tournament's stage at its model's location, from its saved monster. The
	/// bounty level in progress is kept to come back to.
	/// </summary>
	public void PlayTournament()
	{
		LeaveCurrentLevel();
		currentGameMode = GameMode.Tournament;
		LoadActors();
		if (currentTournamentLocation == null)
		{
			currentTournamentLocation = MultiplayerManager.Instance.currentTournament.tournamentModel.CreateLocation();
		}
		StartLevel(currentTournamentLocation, monsterIndexTournament);
	}

	/// <summary>
	/// Starts the guild boss hunt fight: a stage of the current bounty's location with the hunt's
	/// boss alone, under the fight's challenge, in challenge mode (the items chosen for it). The
	/// bounty waits at its monster.
	/// </summary>
	public void PlayBossChallenge()
	{
		LeaveCurrentLevel();
		currentGameMode = GameMode.BossChallenge;
		ChallengeManager.Instance._real_challengeModeOn = true;
		InventoryManager.Instance.UpdateCurrentObjectsAccordingToGameMode(true, true);
		ChallengeManager.Instance.challengeCurrentTime = 0;
		LoadActors();

		Location location = CreateLocationForBountyLevel(BountyLevel);
		location.bossIndex = ChallengeManager.GetCurrentBossID();
		location.numberOfMonsters = 1;
		location.locationReward = null;
		StartLevel(location, 0);
	}

	/// <summary>
	/// Before another mode's stage: the bounty waits at its monster; another mode's level ends.
	/// </summary>
	private void LeaveCurrentLevel()
	{
		if (currentGameMode == GameMode.SinglePlayer && currentLevel != null)
		{
			Monster monster = currentLevel.GetCurrentMonster();
			if (monster != null)
			{
				monster.CleanupMonster();
			}
			currentLevel.levelInProgress = false;
			singlePlayerBountyInProgress = currentLevel;
		}
		else if (currentLevel != null)
		{
			currentLevel.CleanupLevel();
		}
	}

	/// <summary>
	/// The challenge of the boss hunt fight: the one it started with (else the hunt's current one).
	/// </summary>
	private ChallengeModel BossChallengeModel()
	{
		ChallengeManager challenges = ChallengeManager.Instance;
		return challenges.activeChallenge ?? challenges.currentChallenge;
	}

	/// <summary>
	/// Starts the fight against today's fugitive, when it can be fought: a stage of the current
	/// bounty's location with the fugitive alone, as its boss. The bounty waits at its monster.
	/// </summary>
	public void PlaySpecialEvent()
	{
		Fugitive fugitive = FugitiveManager.Instance.GetCurrent();
		if (fugitive == null || currentGameMode == GameMode.SpecialEvent || !FugitiveManager.Instance.CanPlay())
		{
			return;
		}
		LeaveCurrentLevel();
		currentGameMode = GameMode.SpecialEvent;
		LoadActors();

		Location location = CreateLocationForBountyLevel(BountyLevel);
		location.bossIndex = fugitive.monsterID;
		location.numberOfMonsters = 1;
		location.locationReward = null;
		StartLevel(location, 0);
	}

	/// <summary>
	/// Ends the fugitive fight: back to the bounty.
	/// </summary>
	public void ResetFugitive()
	{
		if (currentGameMode == GameMode.SpecialEvent)
		{
			PlaySinglePlayer();
		}
	}

	/// <summary>
	/// Creates the pet of the current robot (or replaces the one shown).
	/// </summary>
	public void LoadPet()
	{
		if (pet != null && pet.GraphicalObject != null)
		{
			UnityEngine.Object.Destroy(pet.GraphicalObject.gameObject);
		}
		pet = new Pet();
		Robot robot = InventoryManager.Instance.currentRobot;
		UnityEngine.GameObject figure = new UnityEngine.GameObject(robot != null ? robot.modelName : "pet");
		pet.GraphicalObject = figure.AddComponent<TBGraphicalObject>();
		pet.GraphicalObject.PlayAnimation("idle");
	}

	//=================================================
	// GOLD
	//=================================================

	/// <summary>
	/// Multiplier of the gold earned while the game is not played.
	/// </summary>
	public double GetIdleGoldBonus()
	{
		return 1 + GetSkillValue("idleGold") / 100;
	}

	/// <summary>
	/// Gold earned while the game was not played since the given time.
	/// </summary>
	public double GetBonusForMinimizedTime(DateTime since)
	{
		// The minions keep killing minions of the current level, one every IdleSecondsPerMonster.
		double seconds = Math.Max(0, (DateTime.Now - since).TotalSeconds);
		return Math.Round(seconds / IdleSecondsPerMonster * GetGoldForMonster(MonsterType.Minion) * GetIdleGoldBonus());
	}

	/// <summary>
	/// Credits that replace the given amount of missing gold.
	/// </summary>
	public double GetCreditsEquivalentForGoldAmount(double gold)
	{
		// Whole credits, rounded up: 50 missing gold at 20 gold a credit cost 3 credits.
		return gold <= 0 ? 0 : Math.Ceiling(gold / goldPerCredit);
	}

	/// <summary>
	/// Level of a tier-1 item that matches the given level of an item of the given tier: the
	/// levels of the lower tiers come first, so level 1 of tier 2 is level 11 when tier 1 has 10.
	/// </summary>
	public int GetLevelEquivalentForTierAndLevel(int tier, int level)
	{
		for (int i = 0; i < tier - 1 && i < numberOfLevelsForItems.Length; i++)
		{
			level += numberOfLevelsForItems[i];
		}
		return level;
	}

	//=================================================
	// EVOLUTION
	//=================================================

	/// <summary>
	/// The evolution tiers (tier n gains n stages): the display level from which each can be made,
	/// the doublings of damage and life it gives, and its gold chests. Past the last tier's unlock
	/// level, every evolutionAdditionalChestLevels levels give one more chest.
	/// </summary>
	public int[] evolutionTierUnlockLevels = new int[] { 10, 20, 30, 40, 50 };
	public int[] evolutionTierDoubleDamage = new int[] { 1, 2, 3, 4, 5 };
	public int[] evolutionTierGoldChests = new int[] { 2, 4, 6, 8, 10 };
	public int evolutionAdditionalChestLevels = 5;

	/// <summary>
	/// Credits that starting the evolution stage again from level 1 costs.
	/// </summary>
	public double resetStageCreditPrice = 50;

	/// <summary>
	/// Number of stages an evolution from the current level gains (0: none).
	/// </summary>
	public int GetEvolutionRewardsTierForCurrentLevel()
	{
		int tier = 0;
		while (tier < evolutionTierUnlockLevels.Length && DisplayLevel >= evolutionTierUnlockLevels[tier])
		{
			tier++;
		}
		return tier;
	}

	/// <summary>
	/// Number of damage (and life) doublings an evolution of the given tier gives.
	/// </summary>
	public int GetDoubleDamageEvolutionBonusForEvolutionTier(int tier)
	{
		return evolutionTierDoubleDamage[tier - 1];
	}

	/// <summary>
	/// Gold chests an evolution of the given tier gives at the given display level.
	/// </summary>
	public int GetGoldChestEvolutionBonusForEvolutionTier(int tier, int level)
	{
		int chests = evolutionTierGoldChests[tier - 1];
		int lastTierLevel = evolutionTierUnlockLevels[evolutionTierUnlockLevels.Length - 1];
		if (tier == evolutionTierUnlockLevels.Length && level > lastTierLevel)
		{
			chests += (level - lastTierLevel) / evolutionAdditionalChestLevels;
		}
		return chests;
	}

	public int GetEvolutionRewardsTierNumber()
	{
		return evolutionTierUnlockLevels.Length;
	}

	/// <summary>
	/// Levels past the last tier's unlock level that give one more gold chest.
	/// </summary>
	public int GetEvolutionAdditionalChestLevels()
	{
		return evolutionAdditionalChestLevels;
	}

	/// <summary>
	/// Display level from which an evolution of the given tier is possible.
	/// </summary>
	public int GetUnlockLevelForEvolutionTier(int tier)
	{
		return evolutionTierUnlockLevels[tier - 1];
	}
}
