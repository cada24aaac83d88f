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
	/// The level shown to the player for the current bounty level and stage.
	/// </summary>
	public int DisplayLevel
	{
		get { return GetDisplayLevelForBountyLevel(BountyLevel); }
	}

	//=================================================
	// START TUTORIAL AND MINION MESSAGES
	//=================================================

	public Tutorial startGameTutorial;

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
	/// Current hero stats, in percent (chances) or as multipliers.
	/// </summary>
	public double currentCriticalChance;
	public double currentCriticalDamageMultiplier = 1.0;
	public double currentRegenPercentIncrease;
	public double currentHeroAutoAttackPerSecond;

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
		get { throw new NotImplementedException("stage"); }
	}

	/// <summary>
	/// Gold multiplier of skills, artefacts and boosts, without the level part.
	/// </summary>
	public double GoldBonusNoLevel
	{
		get { throw new NotImplementedException("stage"); }
	}

	/// <summary>
	/// Multiplier of the gold dropped by monsters.
	/// </summary>
	public double MonsterGoldBonus
	{
		get { throw new NotImplementedException("stage"); }
	}

	/// <summary>
	/// Multiplier of all gold at the current level.
	/// </summary>
	public double CurrentGoldMultiplier
	{
		get { throw new NotImplementedException("stage"); }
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

	//=================================================
	// FEATURE UNLOCKS
	//=================================================

	private Dictionary<string, int> featureUnlockLevels;

	/// <summary>
	/// Level at which a feature opens, from GameDesign/featureUnlocks.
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
		throw new NotImplementedException("stage");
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
	/// </summary>
	public void GoToNextLevel()
	{
		throw new NotImplementedException("stage");
	}

	public void PlaySinglePlayer()
	{
		throw new NotImplementedException("stage");
	}

	/// <summary>
	/// Starts the guild boss hunt fight.
	/// </summary>
	public void PlayBossChallenge()
	{
		throw new NotImplementedException("guilds");
	}

	/// <summary>
	/// Starts the fight against today's fugitive.
	/// </summary>
	public void PlaySpecialEvent()
	{
		throw new NotImplementedException("missions");
	}

	/// <summary>
	/// Ends the fugitive fight once the fugitive is killed.
	/// </summary>
	public void ResetFugitive()
	{
		throw new NotImplementedException("missions");
	}

	/// <summary>
	/// Creates the pet of the current robot (or replaces the one shown).
	/// </summary>
	public void LoadPet()
	{
		throw new NotImplementedException("stage");
	}

	//=================================================
	// GOLD
	//=================================================

	/// <summary>
	/// Multiplier of the gold earned while the game is not played.
	/// </summary>
	public double GetIdleGoldBonus()
	{
		throw new NotImplementedException("stage");
	}

	/// <summary>
	/// Gold earned while the game was not played since the given time.
	/// </summary>
	public double GetBonusForMinimizedTime(DateTime since)
	{
		throw new NotImplementedException("stage");
	}

	/// <summary>
	/// Credits that replace the given amount of missing gold.
	/// </summary>
	public double GetCreditsEquivalentForGoldAmount(double gold)
	{
		throw new NotImplementedException("inventory");
	}

	/// <summary>
	/// Level of a tier-1 item that matches the given level of an item of the given tier.
	/// </summary>
	public int GetLevelEquivalentForTierAndLevel(int tier, int level)
	{
		throw new NotImplementedException("inventory");
	}

	//=================================================
	// EVOLUTION
	//=================================================

	/// <summary>
	/// Number of stages an evolution from the current level gains (0: none).
	/// </summary>
	public int GetEvolutionRewardsTierForCurrentLevel()
	{
		throw new NotImplementedException("inventory");
	}

	/// <summary>
	/// Number of damage (and life) doublings an evolution of the given tier gives.
	/// </summary>
	public int GetDoubleDamageEvolutionBonusForEvolutionTier(int tier)
	{
		throw new NotImplementedException("inventory");
	}

	/// <summary>
	/// Gold chests an evolution of the given tier gives at the given display level.
	/// </summary>
	public int GetGoldChestEvolutionBonusForEvolutionTier(int tier, int level)
	{
		throw new NotImplementedException("inventory");
	}

	public int GetEvolutionRewardsTierNumber()
	{
		throw new NotImplementedException("inventory");
	}

	/// <summary>
	/// Levels past the last tier's unlock level that give one more gold chest.
	/// </summary>
	public int GetEvolutionAdditionalChestLevels()
	{
		throw new NotImplementedException("inventory");
	}

	/// <summary>
	/// Display level from which an evolution of the given tier is possible.
	/// </summary>
	public int GetUnlockLevelForEvolutionTier(int tier)
	{
		throw new NotImplementedException("inventory");
	}
}
