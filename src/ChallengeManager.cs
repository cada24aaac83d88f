/*
 * Holds guild boss-hunt state as a lazily created singleton: the current and previous hunt come
 * from backend JSON, and challenge models load from CSV, grouped by tier. A fight goes StartFight,
 * which may pay credits through a backend coroutine, then BossKilled, then OnBossKillRegistered
 * when the backend answers; OnPlayerBailedFight ends it early. Rule queries read activeChallenge,
 * which is set only during a fight, and fall back to currentChallenge, which is chosen from the
 * hunt's lives left. In the local challenge cheat mode, tier, lives and challenge come from the
 * Cheats settings and from GetNextChallenge and GetPreviousChallenge instead of the backend.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using LitJson;

public class ChallengeManager
{
    // Singleton config
    private static ChallengeManager _instance;

    public static ChallengeManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ChallengeManager();
            }
            return _instance;
        }
    }

    public static void ResetInstance()
    {
        _instance = null;
    }

    // Callbacks
    public delegate void OnBossHuntEnded(bool success);
    public delegate void OnContributionsChanged();
    public BossHunt currentBossHunt;    
    public BossHunt previousBossHunt;
    public OnContributionsChanged onContributionsChanged;
    public OnBossHuntEnded onBossHuntEnded;

    private int _bossChallengeLivesLeft = 0;
    private int _bossChallengeTotalLives = 0;

    private bool _challengeModeOn = false;

    public double challengeCurrentTime = 0;
    public double additionalDodgeChance = 0;
    public double additionalKBChance = 0;

    /// <summary>
    /// Always true while the game mode is BossChallenge, whatever was last set. The setter
    /// refreshes equipped objects only when the stored flag actually changes.
    /// </summary>
    public bool challengeModeOn
    {
        get
        {
            if (GameManager.Instance.currentGameMode == GameMode.BossChallenge)
            {
                return true;
            }

            return _challengeModeOn;
        }
        set
        {
            if (_challengeModeOn != value)
            {
                _challengeModeOn = value;
                InventoryManager.Instance.UpdateCurrentObjectsAccordingToGameMode(true, true);
            }
        }
    }

    /// <summary>
    /// Reads and writes the stored flag directly, skipping both the game-mode override and the
    /// equipment refresh.
    /// </summary>
    public bool _real_challengeModeOn
    {
        get
        {
            return _challengeModeOn;
        }
        set
        {
            _challengeModeOn = value;
        }
    }

    public Dictionary<string, ChallengeModel> challengeModels = null;
    /// <summary>
    /// Built by Load. Lists models per tier in CSV order, which is the order GetNextChallenge and
    /// GetPreviousChallenge step through.
    /// </summary>
    private Dictionary<int, List<ChallengeModel>> challengeTierToModelMapping = null;
    public string currentChallengeId = null;

    public int currentTier
    {
        get
        {
            if (Cheats.Instance.IsLocalChallenge())
            {
                return Cheats.Instance.localChallengeTier;
            }

            if (currentBossHunt != null)
            {
                return currentBossHunt.tier;
            }

            // If no boss hunt, tier 1 is broadly equivalent for rewards and challenge progression
            return 1;
        }
    }

    /// <summary>
    /// In a hunt, picks the stage whose range holds livesLeft; rangeStart is the upper bound.
    /// Example: stages covering 10 to 6 and 5 to 1 give the first stage at 7 lives and the second
    /// at 3. At 0 lives the last stage is returned, and null when no range matches.
    /// </summary>
    public ChallengeModel currentChallenge
    {
        get
        {
            if (Cheats.Instance.IsLocalChallenge())
            {
                if (currentChallengeId == null)
                {
                    return null;
                }

                return challengeModels[currentChallengeId];
            }

            if (currentBossHunt != null)
            {
                if (currentBossHunt.stages != null && currentBossHunt.stages.Count > 0)
                {
                    // Special case
                    if (currentBossHunt.livesLeft == 0)
                    {
                        return currentBossHunt.stages[currentBossHunt.stages.Count - 1];
                    }

                    for (int i = 0; i < currentBossHunt.stages.Count; i++)
                    {
                        ChallengeModel stage = currentBossHunt.stages[i];
                        if (currentBossHunt.livesLeft <= stage.rangeStart && currentBossHunt.livesLeft >= stage.rangeEnd)
                        {
                            return stage;
                        }
                    }

                    return null;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Set when a fight starts and cleared when it ends or is abandoned, so it pins the model for
    /// the whole fight even if lives change.
    /// </summary>
    public ChallengeModel activeChallenge
    {
        get; protected set;
    }

    /// <summary>
    /// An active current hunt takes precedence, then the previous hunt, so results can still be
    /// shown after a hunt ends. Local challenges use the private counter that Load sets to 10.
    /// </summary>
    public int bossChallengeLivesLeft
    {
        get
        {
            if (Cheats.Instance.IsLocalChallenge())
            {
                return _bossChallengeLivesLeft;
            }

            if (currentBossHunt != null && currentBossHunt.status == BossHuntStatus.Active)
            {
                return currentBossHunt.livesLeft;
            }

            if (previousBossHunt != null)
            {
                return previousBossHunt.livesLeft;
            }

            return 0;
        }
    }

    public int bossChallengeTotalLives
    {
        get
        {
            if (Cheats.Instance.IsLocalChallenge())
            {
                return _bossChallengeTotalLives;
            }

            if (currentBossHunt != null && currentBossHunt.status == BossHuntStatus.Active)
            {
                return currentBossHunt.totalLives;
            }

            if (previousBossHunt != null)
            {
                return previousBossHunt.totalLives;
            }

            return 0;
        }
    }

    #region Reward tiers
    public List<TierRewardInfo> rewardTiers;
    #endregion
    #region Hunt flow
    // Persistance for fights
    public string bossHuntInProgress;    
    /// <summary>
    /// Reset to 0 at every successful fight start.
    /// </summary>
    public float fightTime;
    /// <summary>
    /// Counts fights started; its next value numbers the credit-spend analytics id.
    /// </summary>
    public int nbFights;
    #endregion

    private ChallengeManager()
    {
        rewardTiers = new List<TierRewardInfo>();
    }

    /// <summary>
    /// Rebuilds both model maps from scratch, so calling it again drops the previous models. Rows
    /// with weight 0 are left out entirely. A repeated challenge id overwrites the dictionary
    /// entry, but both rows stay in their tier list.
    /// </summary>
    public void Load()
    {
        List<CSVData> csvs = CSVLoader.LoadMultiple("GameDesign/Guilds/challenge_models");
        challengeModels = new Dictionary<string, ChallengeModel>(csvs.Count);
        challengeTierToModelMapping = new Dictionary<int, List<ChallengeModel>>();

        foreach (CSVData csv in csvs)
        {
            if (csv.IntValue("weight") == 0)
            {
                continue;
            }

            ChallengeModel cm = new ChallengeModel();
            cm.FromCSV(csv);
            challengeModels[cm.challengeID] = cm;

            List<ChallengeModel> modelsForTier;
            if (challengeTierToModelMapping.ContainsKey(cm.tier))
            {
                modelsForTier = challengeTierToModelMapping[cm.tier];
            }
            else
            {
                modelsForTier = new List<ChallengeModel>();
                challengeTierToModelMapping[cm.tier] = modelsForTier;
            }

            modelsForTier.Add(cm);
        }

        currentChallengeId = null;

        _bossChallengeLivesLeft = 10;
        _bossChallengeTotalLives = 10;
    }

    /// <summary>
    /// Requires a current hunt in the answer; without one nothing is updated and no notification is
    /// sent.
    /// </summary>
    public void OnBossHuntDataRetrieved(JsonData root)
    {        
        BossHunt previous = null;
        BossHunt current = null;
        if (root["previous"] != null)
        {            
            previous = new BossHunt();
            previous.FromJSON(root["previous"]);                        
        }

        if (root["current"] == null)
        {
            Debug.LogWarning("[ChallengeManager] Bad answer retrieved. Current boss hunt cannot be null.");
            return;
        }
        
        current = new BossHunt();
        current.FromJSON(root["current"]);        

        // Detect previous hunt end
        if (currentBossHunt != null && previous != null && previous.bossHuntID == currentBossHunt.bossHuntID)
        {
            bool success;
            if (previous.livesLeft > 0)
            {
                success = false;
            }
            else
            {
                success = true;
            }
            Debug.LogWarning("[ChallengeManager] Boss hunt ended. Successful? " + success);
            if (onBossHuntEnded != null)
            {
                onBossHuntEnded(success);
            }

            AnalyticsManager.Instance.SendGuildHuntResultEvent(previous);
        }

        // Update hunts
        previousBossHunt = previous;        
        currentBossHunt = current;

        NotificationCenter.PostNotification("bossHuntChanged");
    }
    
    /// <summary>
    /// Exact key match, and only against activeChallenge, so this is false outside a fight even
    /// when the current stage has the rule.
    /// </summary>
    public bool IsChallengeRuleActive(string ruleId)
    {
        if (GameManager.Instance.currentGameMode != GameMode.BossChallenge)
        {
            return false;
        }

        if (activeChallenge == null || activeChallenge.challengeRules == null)
        {
            return false;
        }

        foreach (string k in activeChallenge.challengeRules.Keys)
        {
            if (k.Equals(ruleId))
            {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Prefix match on "&lt;element&gt;_&lt;itemtype&gt;" in lower case. For example, if the
    /// helpers return "Fire" and "Weapon", a key such as "fire_weapon_damage" matches. Outside a
    /// fight it checks the current stage.
    /// </summary>
    public bool IsElementChallengeRuleActive(ElementType element, ItemType type)
    {
        const string DETECTION_FORMAT = "{0}_{1}";
        ChallengeModel currentChallenge = activeChallenge != null ? activeChallenge : this.currentChallenge;

        if (currentChallenge == null || currentChallenge.challengeRules == null)
        {
            Debug.LogWarning("[ChallengeManager] Invalid challenge for Element Rule Check.");
            return false;
        }

        string detection = string.Format(DETECTION_FORMAT, InventoryManager.Instance.ElementStringFromElementType(element), InventoryManager.Instance.GetItemStringTypeFromType(type)).ToLower();

        foreach (string k in currentChallenge.challengeRules.Keys)
        {
            if (k.StartsWith(detection))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Gives 0 both for a missing rule and for a missing challenge, so callers cannot tell them
    /// apart.
    /// </summary>
    public double GetValueForRule(string ruleId)
    {       
        ChallengeModel currentChallenge = activeChallenge != null ? activeChallenge : this.currentChallenge;

        if (currentChallenge == null || currentChallenge.challengeRules == null)
        {
            Debug.LogWarning("[ChallengeManager] Invalid active challenge.");
            return 0;
        }

        if (currentChallenge.challengeRules.ContainsKey(ruleId))
        {
            return currentChallenge.challengeRules[ruleId];
        }

        return 0;
    }

    /// <summary>
    /// Each slot uses the challenge-mode item if one resolves, otherwise the normal equipped item.
    /// All three must have exactly the challenge tier. Tier 0 or no challenge always passes.
    /// </summary>
    public bool CheckCurrentEquipment()
    {
        if (currentChallenge == null || currentChallenge.tier == 0)
        {
            return true;
        }

        InventoryObject invObj = InventoryManager.Instance.GetInventoryItemOfType(InventoryManager.Instance.currentItemChallengeMode[ItemType.Weapon], ItemType.Weapon);
        if (invObj == null)
        {
            invObj = InventoryManager.Instance.currentWeapon;
        }

        InventoryObject defObj = InventoryManager.Instance.GetInventoryItemOfType(InventoryManager.Instance.currentItemChallengeMode[ItemType.Armor], ItemType.Armor);
        if (defObj == null)
        {
            defObj = InventoryManager.Instance.currentArmor;
        }

        InventoryObject supObj = InventoryManager.Instance.GetInventoryItemOfType(InventoryManager.Instance.currentItemChallengeMode[ItemType.Robot], ItemType.Robot);
        if (supObj == null)
        {
            supObj = InventoryManager.Instance.currentRobot;
        }

        if (invObj.tier != this.currentChallenge.tier || defObj.tier != this.currentChallenge.tier || supObj.tier != this.currentChallenge.tier)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Looser than CheckCurrentEquipment: it only needs at least one unlocked object of the
    /// challenge tier for each of weapon, armor and robot.
    /// </summary>
    public bool HasRequiredEquipment()
    {
        if (currentChallenge == null || currentChallenge.tier == 0)
        {
            return true;
        }

        if (!InventoryManager.Instance.AreAnyObjectsUnlockedForItemType(currentChallenge.tier, ItemType.Weapon) ||
            !InventoryManager.Instance.AreAnyObjectsUnlockedForItemType(currentChallenge.tier, ItemType.Armor) ||
            !InventoryManager.Instance.AreAnyObjectsUnlockedForItemType(currentChallenge.tier, ItemType.Robot))
        {
            return false;
        }

        return true;
    }

    public bool StartFight(UnityAction<bool> callback)
    {
        if (currentBossHunt == null)
        {
            Debug.LogWarning("[ChallengeManager] Attempting to start fight with no active boss hunt.");
            return false;
        }

        // Recorded before any payment, so it is set even if the purchase later fails.
        bossHuntInProgress = currentBossHunt.bossHuntID;

        int costCredits = currentBossHunt.timer.GetFightCost();
        if (costCredits > 0)
        {
            //  Buy fight in backend
            if (costCredits > InventoryManager.Instance.totalCredits)
            {
                // Not enough credits: returns false and the callback is never called.
                return false;
            }

            // Returns true straight away; the result comes later through the callback. Credits are
            // deducted only when the backend confirms. Example analytics id for guild 12, hunt h5
            // and 2 earlier fights: "G12_Hh5_F3".
            GuildManager.Instance.StartCoroutine(GuildManager.Instance.BuyFight((bool success) =>
            {
                if (success)
                {
                    InventoryManager.Instance.totalCredits -= costCredits;
                    string challengeId = string.Format("G{0}_H{1}_F{2}", GuildManager.Instance.lastGuildId, Instance.currentBossHunt.bossHuntID, (nbFights + 1).ToString());
                    AnalyticsManager.Instance.SendCreditsSpendEvent(costCredits, "fight_now", challengeId, "guild", 1, 0);
                    nbFights++;
                    fightTime = 0;
                    activeChallenge = currentChallenge;
                }               

                if (callback != null)
                {
                    callback(success);
                }
            }));

            return true;
        }
        else
        {
            // Free fight: the state updates and the callback run at once with true.
            nbFights++;
            fightTime = 0;
            activeChallenge = currentChallenge;
            if (callback != null)
            {                
                callback(true);
            }

            return true;
        }
    }

    /// <summary>
    /// The fight's challenge is cleared at once, and the backend's updated status is applied later
    /// in OnBossKillRegistered. Without a current hunt (the guild was left during the fight) no
    /// hunt is in progress.
    /// </summary>
    public void BossKilled()
    {        
        GuildManager.Instance.StartCoroutine(GuildManager.Instance.SendBossKilled(OnBossKillRegistered));
        bossHuntInProgress = currentBossHunt?.bossHuntID;
        activeChallenge = null;
        GameStateManager.Instance.SaveToFile(false);
    }

    /// <summary>
    /// Backend answer to BossKilled. It refreshes hunt status in place; a hunt that drops to 0
    /// lives is announced in the guild chat.
    /// </summary>
    private void OnBossKillRegistered(JsonData data)
    {
        if (currentBossHunt == null)
        {
            Debug.LogWarning("[ChallengeManager] We registered a boss kill on an unexistant challenge.");
            return;
        }

        currentBossHunt.ReadStatusFromJSON(data);

        if (currentBossHunt.livesLeft == 0)
        {
            ChatChannel chat = GuildManager.Instance.activeGuild.chat;
            chat.PushBossHuntDiedEvent(currentBossHunt.rewardPercentage, (int)currentBossHunt.rewardType);
        }      
        
        AnalyticsManager.Instance.SendGuildFightResultEvent(true);
        NotificationCenter.PostNotification("bossHuntChanged");
    }    

    public void OnPlayerBailedFight()
    {
        activeChallenge = null;
    }
      
    #region Generic callbacks
    /// <summary>
    /// Replaces the whole list. root must be a JSON array with one entry per tier.
    /// </summary>
    public void ParseRewardTiers(JsonData root)
    {
        rewardTiers.Clear();
        for (int i = 0; i < root.Count; i++)
        {
            rewardTiers.Add(TierRewardInfo.FromJSON(root[i]));
        }
    }    
    #endregion
    #region Cleanup
    /// <summary>
    /// Clears the hunt data and the selected local challenge; reward tiers and the fight counters
    /// are kept.
    /// </summary>
    public void OnGuildExit()
    {
        previousBossHunt = null;
        currentBossHunt = null;
        currentChallengeId = null;        
    }
    #endregion

    /// <summary>
    /// Example: a tier 3 hunt asks Swrve for the "tier_3" model and falls back to the same default
    /// id used when there is no hunt.
    /// </summary>
    public static string GetCurrentBossID()
    {
        if (Instance.currentBossHunt == null)
        {
            Debug.LogWarning("[ChallengeManager] Cannot serve current boss ID cause there's no active boss hunt.");
            return "the_yellow_king";
        }

        string modelId = "tier_" + Instance.currentBossHunt.tier;
        return SwrveManager.Instance.GetBossHuntModel(modelId, "the_yellow_king");
    }

    /// <summary>
    /// Example: "fire_attack" with shortDescription looks up "FIRE_ATTACK_DESCRIPTION_SHORT". When
    /// that key is missing, element-prefixed rules get generic English text and all other rules get
    /// an empty string.
    /// </summary>
    public static string GetRuleDescription(string ruleId, bool shortDescription)
    {
        string id = ruleId.ToUpper() + "_DESCRIPTION";

        if (shortDescription)
        {
            id += "_SHORT";
        }

        if (Locale.StringExists(id))
        {            
            return Locale.GetString(id);
        }

        // Automatically generate default descriptions for element rules
        if (ruleId.StartsWith("fire_"))
        {
            return "Fire bonus";
        }
        else if (ruleId.StartsWith("water_"))
        {
            return "Water bonus";
        }
        else if (ruleId.StartsWith("dark_"))
        {
            return "Dark bonus";
        }
        else if (ruleId.StartsWith("light_"))
        {
            return "Light bonus";
        }
        else if (ruleId.StartsWith("bio_"))
        {
            return "Bio bonus";
        }
        else if (ruleId.StartsWith("tech_"))
        {
            return "Tech bonus";
        }

        return string.Empty;
    }

    /// <summary>
    /// Only changes rules that already exist, and it writes into the shared model object, so the
    /// change lasts until Load rebuilds the models.
    /// </summary>
    public void SetValueForRule(string ruleId, double value)
    {
        if (currentChallenge.challengeRules.ContainsKey(ruleId))
        {
            currentChallenge.challengeRules[ruleId] = value;
        }
    }

    /// <summary>
    /// Steps forward through the local tier's list and stops at the last entry. With no current id
    /// it selects the first model. Example with 3 models: index 2 stays 2.
    /// </summary>
    public void GetNextChallenge()
    {
        int index = 0;
        if (currentChallengeId != null)
        {
            index = challengeTierToModelMapping[Cheats.Instance.localChallengeTier].IndexOf(challengeModels[currentChallengeId]) + 1;
            if (index >= challengeTierToModelMapping[Cheats.Instance.localChallengeTier].Count)
            {
                index = (challengeTierToModelMapping[Cheats.Instance.localChallengeTier].Count) - 1;
            }            
        }
        currentChallengeId = challengeTierToModelMapping[Cheats.Instance.localChallengeTier][index].challengeID;
    }

    /// <summary>
    /// Steps back and stops at index 0; with no current id it also selects the first model.
    /// </summary>
    public void GetPreviousChallenge()
    {
        int index = 0;
        if (currentChallengeId != null)
        {
            index = challengeTierToModelMapping[Cheats.Instance.localChallengeTier].IndexOf(challengeModels[currentChallengeId]) - 1;
            if (index < 0)
            {
                index = 0;
            }
        }
        currentChallengeId = challengeTierToModelMapping[Cheats.Instance.localChallengeTier][index].challengeID;
    }
    
    /// <summary>
    /// Clearing the id first makes GetNextChallenge select the first model of the local tier.
    /// </summary>
    public void ResetCurrentChallengeModel()
    {
        currentChallengeId = null;
        GetNextChallenge();
    }
}
