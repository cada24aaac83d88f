/*
 * Debug panel that lets a tester rewrite game state held by other singletons: inventory, bounty or
 * tournament progress, VIP and arena values, fugitive days, daily ad timers and boss challenge
 * parameters. Awake registers the static instance and builds one load button per name in a
 * comma-separated save list resource. OnEnable refreshes every label from the current manager
 * state. Each public handler is wired to a UI control; it changes a manager field, usually clamps
 * it, and rewrites the matching label. Many handlers branch on GameManager's current game mode,
 * and cheat-only values such as arena rank, model index and challenge tier live on
 * Cheats.Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CheatsWindow : MonoBehaviour
{

    /// <summary>
    /// Set in Awake, so the most recently awakened window becomes the instance.
    /// </summary>
    private static CheatsWindow _instance;
    public static CheatsWindow Instance
    {
        get
        {
            // The getter throws instead of returning null, so any access before Awake runs fails
            // immediately.
            if (_instance == null)
            {
                throw new Exception("Cheats object must be present in the scene");
            }
            return _instance;
        }
    }

    public Text bountyLevelLabel;
    public Text vipPointsLabel;
    public Text arenaRankLabel;
    public Text arenaPointsLabel;
    public Text nbWinsLabel;
    public Text arenaModelLabel;
    public Text dailyRewardsLabel;
    /// <summary>
    /// Container for the cloned save buttons. OnLoadSpecialSavegame shows it, and OnClose or
    /// OnLoadGame hide it.
    /// </summary>
    public GameObject saveList;
    /// <summary>
    /// Template button. Awake clones it once per save name and then hides the template itself.
    /// </summary>
    public Button saveButton;
    public Text localChallengeTier;
    public Text challengeBossLife;
    public Text challengeHeroLife;
    /// <summary>
    /// Parallel to challengeRules: index i holds the value of the rule named at index i. Both
    /// arrays must have at least as many entries as the current challenge has rules.
    /// </summary>
    public Text[] challengeRuleParams;
    /// <summary>
    /// Rule names shown here are read back by OnChallengeParamIncrease/Decrease as the key for
    /// Get/SetValueForRule.
    /// </summary>
    public Text[] challengeRules;

    void Awake()
    {
        // Assigned before the early return, so Instance works even when no save list resource
        // exists.
        _instance = this;

        //in case there is a save list present, build the save load buttons
        TextAsset list = Resources.Load<TextAsset>("Savegames/list");
        // Without a list resource, no buttons are built and both the template and the list are
        // hidden.
        if (list == null)
        {
            saveButton.gameObject.SetActive(false);
            saveList.gameObject.SetActive(false);
            return;
        }
        // Entries are not trimmed, and empty entries are kept. For example, "alpha,beta" gives
        // buttons that load Savegames/alpha and Savegames/beta, and a trailing comma adds a button
        // with an empty name.
        string[] split = list.text.Split(',');
        foreach(string save in split)
        {
            Button button = Instantiate(saveButton);
            button.transform.Find("Text").GetComponent<Text>().text = save;
            // Parenting to the template's own parent with worldPositionStays false puts each clone
            // in the same layout as the template.
            button.transform.SetParent(saveButton.transform.parent, false);
            // C# foreach gives each iteration its own variable, so every lambda captures its own
            // save name.
            button.onClick.AddListener(() => OnLoadGame(save));
        }
        // The template is hidden only after cloning, because Instantiate copies the active state
        // and earlier hiding would make every clone inactive.
        saveButton.gameObject.SetActive(false);
        saveList.gameObject.SetActive(false);

    }

    void OnEnable()
    {
        //update bounty level
        if(GameManager.Instance.currentGameMode == GameMode.Tournament)
        {
            // In tournament mode the bounty label shows the tournament score instead. The increase
            // and decrease handlers follow the same split.
            bountyLevelLabel.text = string.Format("Arena score: {0}", MultiplayerManager.Instance.currentTournament.currentScore);
        }
        else
        {
            bountyLevelLabel.text = String.Format("Bounty level: {0}", GameManager.Instance.BountyLevel);
        }
        //update vip points
        vipPointsLabel.text = String.Format("VIP: {0}", VipManager.Instance.currentVipPoints);
        //update arena rank
        arenaRankLabel.text = String.Format("Arena end rank: {0}", Cheats.Instance.arenaEndRank.ToString());
        //update arena rankPoints
        arenaPointsLabel.text = String.Format("Arena points: {0}", MultiplayerManager.Instance.arenaPoints);
        //update daily rewards
        dailyRewardsLabel.text = String.Format("Fugitive day:{0}", FugitiveManager.Instance.currentDay);

        //update nbWins
        if (MultiplayerManager.Instance.arenaTiers != null)
        {
            // Wins are shown for the highest unlocked tier, the same tier that
            // OnNbWinsIncrease/Decrease edit.
            int maxUnlockedArenaTierIndex = MultiplayerManager.Instance.GetMaxUnlockedArenaTierIndex();
            ArenaTier arenaTier = MultiplayerManager.Instance.arenaTiers[maxUnlockedArenaTierIndex];
            nbWinsLabel.text = String.Format("Wins:{0}", arenaTier.nbWins);
        }

        //update model current
        UpdateModelLabel();
        // Leaves the challenge labels untouched when there is no current challenge.
        UpdateChallengeParams();
    }

    /// <summary>
    /// Closing works in two levels: an open save list is closed first, and only a second close
    /// hides the whole window.
    /// </summary>
    public void OnClose()
    {
        if (saveList.gameObject.activeInHierarchy)
        {
            saveList.gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the list before loading.
    /// </summary>
    private void OnLoadGame(string saveFile)
    {
        //hide the save list
        saveList.gameObject.SetActive(false);
        //load the save file from the resources and save it to the file
        TextAsset save = Resources.Load<TextAsset>("Savegames/" + saveFile);
        // Replaces the live game data with the bytes of the bundled save.
        GameStateManager.Instance.OverrideAndLoadGameData(save.bytes);
        // Runs after the override, so the loaded data is what gets written to the save file.
        GameStateManager.Instance.SaveToFile(false);
    }

    public void OnLoadSpecialSavegame()
    {
        saveList.gameObject.SetActive(true);
    }

    public void OnResetGame()
    {
        //reset the game state
        GameStateManager.Instance.ResetGameState();
        // Starts single player on the freshly reset state.
        GameManager.Instance.PlaySinglePlayer();
    }

    public void OnUnlockInventory()
    {
        //unlock all weapons
        foreach (var element in InventoryManager.Instance.weapons)
        {
            // Weapons, armors and robots are unlocked by setting the flag directly, whether or not
            // they are premium.
            element.IsUnlocked = true;
        }
        //unlock all armors
        foreach (UpgradableObject element in InventoryManager.Instance.armors)
        {
            element.IsUnlocked = true;
        }
        //unlock all robots
        foreach (UpgradableObject element in InventoryManager.Instance.robots)
        {
            element.IsUnlocked = true;
        }
        //unlock all artefacts
        foreach (var element in InventoryManager.Instance.artefacts)
        {
            // Artefacts go through Collect, and only while still locked, so already collected ones
            // are not collected again.
            if (!element.IsUnlocked)
            {
                element.Collect();
            }
        }
        //update all selections
        InventoryManager.Instance.ResetCurrentWeapon();
        InventoryManager.Instance.ResetCurrentArmor();
        InventoryManager.Instance.ResetCurrentRobot();

    }

    public void OnUnlockItems()
    {
        //unlock all weapons
        foreach (UpgradableObject element in InventoryManager.Instance.weapons)
        {

            // Only non-premium items are unlocked here. OnUnlockExclusiveItems covers the premium
            // ones.
            if(!element.premium)
            {
                element.IsUnlocked = true;
            }
            
        }
        //unlock all armors
        foreach (UpgradableObject element in InventoryManager.Instance.armors)
        {
            if (!element.premium)
            {
                element.IsUnlocked = true;
            }
        }
        //unlock all robots
        foreach (UpgradableObject element in InventoryManager.Instance.robots)
        {
            if (!element.premium)
            {
                element.IsUnlocked = true;
            }
        }
        //update all selections
        InventoryManager.Instance.ResetCurrentWeapon();
        InventoryManager.Instance.ResetCurrentArmor();
        InventoryManager.Instance.ResetCurrentRobot();
    }

    public void OnUnlockExclusiveItems()
    {
        //unlock all weapons
        foreach (UpgradableObject element in InventoryManager.Instance.weapons)
        {

            // Premium-only counterpart of OnUnlockItems. Unlike that method, it does not reset the
            // current selections afterwards.
            if (element.premium)
            {
                element.IsUnlocked = true;
            }

        }
        //unlock all armors
        foreach (UpgradableObject element in InventoryManager.Instance.armors)
        {
            if (element.premium)
            {
                element.IsUnlocked = true;
            }
        }
        //unlock all robots
        foreach (UpgradableObject element in InventoryManager.Instance.robots)
        {
            if (element.premium)
            {
                element.IsUnlocked = true;
            }
        }
    }

    public void OnUnlockArtefacts()
    {
        //unlock all artefacts
        foreach (var element in InventoryManager.Instance.artefacts)
        {
            if (!element.IsUnlocked)
            {
                element.Collect();
            }
        }
    }

    public void OnDropBountyChest()
    {
        InventoryManager.Instance.bountyChestNumber++;
        // Raises the flag so the inventory screen recomputes its tab notification badges for the
        // new chest. Every chest handler below does the same.
        InventoryScreen.Instance.updateTabNotificationsPending = true;
    }

    public void OnDropGoldChest()
    {
        InventoryManager.Instance.arenaGoldChestNumber++;
        InventoryScreen.Instance.updateTabNotificationsPending = true;
    }

    public void OnDropSilverChest()
    {
        InventoryManager.Instance.arenaSilverChestNumber++;
        InventoryScreen.Instance.updateTabNotificationsPending = true;
    }

    public void OnDropLegendaryChest()
    {
        InventoryManager.Instance.legendaryChestNumber++;
        InventoryScreen.Instance.updateTabNotificationsPending = true;
    }

    public void OnDropMysteryChest()
    {
        InventoryManager.Instance.mysteryChestNumber++;
        InventoryScreen.Instance.updateTabNotificationsPending = true;
    }

    public void OnDropGold()
    {
        // Adds 5000 gold. OnDropGoldBig adds 500000000.
        InventoryManager.Instance.totalGold += 5000;
    }

    public void OnDropGoldBig()
    {
        InventoryManager.Instance.totalGold += 500000000;
    }

    public void OnDropCredits()
    {
        InventoryManager.Instance.totalCredits += 200;
    }

    public void OnDropPowerGems()
    {
        // Looks up the gem stack by its inventory key and grows it by 10. OnDropSpecialGems does
        // the same with a different key.
        Gem gem = InventoryManager.Instance.GetInventoryItem("0:1") as Gem;
        gem.stackSize += 10;
    }

    public void OnDropSpecialGems()
    {
        Gem gem = InventoryManager.Instance.GetInventoryItem("1:1") as Gem;
        gem.stackSize += 10;
    }

    public void OnResetStoreOffer()
    {
        // Sets the daily specials expiry to DateTime.MinValue, the earliest representable date.
        StoreManager.Instance.dailySpecials.offerExpiryDate = DateTime.MinValue;
    }

    public void OnDropEnergy()
    {
        InventoryManager.Instance.TotalEnergy += 1000;
    }

    public void OnDropSkillPoint()
    {
        InventoryManager.Instance.skillPoints += 1;
    }

    public void OnDropSkillPoints()
    {
        InventoryManager.Instance.skillPoints += 100;
    }

    public void OnResetOffers()
    {
        foreach (var element in StoreManager.Instance.specialOffers.Values)
        {
            // new DateTime() equals DateTime.MinValue. Each offer also gets its purchased and
            // prompt flags cleared.
            element.activationDate = new DateTime();
            element.purchased = false;
            element.promptShown = false;
        }
    }

    public void OnAssignSkillPoints()
    {
        for (int i = 0; i < 3; i++)
        {
            // Adds 100 to each of the first three slots, so skillPointsAssigned needs at least
            // three entries.
            InventoryManager.Instance.skillPointsAssigned[i] += 100;
        }
    }

    public void OnBountyLevelIncrease()
    {
        //increase the level of play
        if(GameManager.Instance.currentGameMode == GameMode.Tournament)
        {
            MultiplayerManager.Instance.currentTournament.currentScore += 1;
            bountyLevelLabel.text = String.Format("Arena score: {0}", MultiplayerManager.Instance.currentTournament.currentScore);
        }
        else
        {
            GameManager.Instance.BountyLevel+=1;
            bountyLevelLabel.text = String.Format("Bounty level: {0}", GameManager.Instance.BountyLevel);
            // Outside tournaments, the level is torn down and restarted so play continues at the
            // new bounty level. Neither direction is clamped.
            ResetCurrentLevel();
        }
    }

    public void OnBountyLevelDecrease()
    {
        //decrease the level of play
        if(GameManager.Instance.currentGameMode == GameMode.Tournament)
        {
            // The score is not clamped and can go below zero.
            MultiplayerManager.Instance.currentTournament.currentScore-=1;
            bountyLevelLabel.text = String.Format("Arena score: {0}", MultiplayerManager.Instance.currentTournament.currentScore);
        }
        else
        {
            GameManager.Instance.BountyLevel-=1;
            bountyLevelLabel.text = String.Format("Bounty level: {0}", GameManager.Instance.BountyLevel);
            ResetCurrentLevel();
        }
    }

    public void OnVipPointsIncrease()
    {
        VipManager.Instance.currentVipPoints += 100;
        vipPointsLabel.text = String.Format("VIP: {0}", VipManager.Instance.currentVipPoints);
    }

    public void OnVipPointsDecrease()
    {
        VipManager.Instance.currentVipPoints -= 100;
        if(VipManager.Instance.currentVipPoints < 0)
        {
            // Clamps at zero. For example, 50 minus 100 gives -50, which becomes 0.
            VipManager.Instance.currentVipPoints = 0;
        }
        vipPointsLabel.text = String.Format("VIP: {0}", VipManager.Instance.currentVipPoints);
    }

    public void OnArenaRankIncrease()
    {
        Cheats.Instance.arenaEndRank += 1;
        // The end rank is kept between -1 and 100. The decrease handler enforces the lower bound.
        if(Cheats.Instance.arenaEndRank > 100)
        {
            Cheats.Instance.arenaEndRank = 100;
        }
        arenaRankLabel.text = String.Format("Arena end rank: {0}", Cheats.Instance.arenaEndRank.ToString());
        //refresh the arena screen
        MultiplayerManager.Instance.forceRefresh = true;
    }

    public void OnArenaRankDecrease()
    {
        Cheats.Instance.arenaEndRank -= 1;
        if(Cheats.Instance.arenaEndRank < -1)
        {
            Cheats.Instance.arenaEndRank = -1;
        }
        arenaRankLabel.text = String.Format("Arena end rank: {0}", Cheats.Instance.arenaEndRank.ToString());
        //refresh the arena screen
        MultiplayerManager.Instance.forceRefresh = true;
    }


    public void OnNbWinsIncrease()
    {
        // Edits the wins of the highest unlocked arena tier, matching what OnEnable displays.
        int maxUnlockedArenaTierIndex = MultiplayerManager.Instance.GetMaxUnlockedArenaTierIndex();
        ArenaTier arenaTier = MultiplayerManager.Instance.arenaTiers[maxUnlockedArenaTierIndex];
        arenaTier.nbWins += 1;
        nbWinsLabel.text = String.Format("Wins:{0}", arenaTier.nbWins);
    }

    public void OnNbWinsDecrease()
    {
        int maxUnlockedArenaTierIndex = MultiplayerManager.Instance.GetMaxUnlockedArenaTierIndex();
        ArenaTier arenaTier = MultiplayerManager.Instance.arenaTiers[maxUnlockedArenaTierIndex];
        arenaTier.nbWins -= 1;
        // Wins never drop below zero.
        if(arenaTier.nbWins < 0)
        {
            arenaTier.nbWins = 0;
        }
        nbWinsLabel.text = String.Format("Wins:{0}", arenaTier.nbWins);
    }

    public void OnFugitiveDayDecrease()
    {
        // The day is kept at 1 or above. Going from day 2 down to 1, or pressing on day 1, also
        // clears the next event date through OnResetFugitive.
        FugitiveManager.Instance.currentDay = Mathf.Max(FugitiveManager.Instance.currentDay-1, 1);
        if(FugitiveManager.Instance.currentDay == 1)
        {
            OnResetFugitive();
        }
        dailyRewardsLabel.text = String.Format("Fugitive day:{0}", FugitiveManager.Instance.currentDay);
    }

    public void OnResetFugitive()
    {
        // new DateTime() is DateTime.MinValue, which clears the next event date.
        FugitiveManager.Instance.nextEventDate = new DateTime();
    }

    public void OnFugitiveDayIncrease()
    {
        // The day is capped at 28.
        FugitiveManager.Instance.currentDay = Mathf.Min(FugitiveManager.Instance.currentDay + 1, 28);
        dailyRewardsLabel.text = String.Format("Fugitive day:{0}", FugitiveManager.Instance.currentDay);
    }

    public void OnArenaModelPrev()
    {
        //challenge mode
        if(GameManager.Instance.currentGameMode == GameMode.BossChallenge || GameManager.Instance.currentGameMode == GameMode.None)
        {
            ChallengeManager.Instance.GetPreviousChallenge();
            UpdateModelLabel();
            UpdateChallengeParams();
            // The challenge is replayed only when one is actually being played.
            if (GameManager.Instance.currentGameMode == GameMode.BossChallenge)
            {
                GameManager.Instance.PlayBossChallenge();
            }
        }
        else
        {
            Cheats.Instance.arenaModelIndex--;
            // Model index 0 means the default model, so the index never goes below 0.
            if(Cheats.Instance.arenaModelIndex<0)
            {
                Cheats.Instance.arenaModelIndex = 0;
            }
            UpdateModelLabel();
            //refresh the arena screen
            MultiplayerManager.Instance.forceRefresh = true;   
        }
    }

    public void OnArenaModelNext()
    {
        //challenge mode
        if (GameManager.Instance.currentGameMode == GameMode.BossChallenge || GameManager.Instance.currentGameMode == GameMode.None)
        {
            ChallengeManager.Instance.GetNextChallenge();
            UpdateModelLabel();
            UpdateChallengeParams();
            if (GameManager.Instance.currentGameMode == GameMode.BossChallenge)
            {
                GameManager.Instance.PlayBossChallenge();
            }
        }
        else
        {
            Cheats.Instance.arenaModelIndex++;
            // The cap is Count, not Count - 1, because index 0 is the default and indices 1 to
            // Count name tournament models.
            if (Cheats.Instance.arenaModelIndex > MultiplayerManager.Instance.tournamentModels.Count)
            {
                Cheats.Instance.arenaModelIndex = MultiplayerManager.Instance.tournamentModels.Count;
            }
            UpdateModelLabel();
            //refresh the arena screen
            MultiplayerManager.Instance.forceRefresh = true;
        }
    }

    private void UpdateModelLabel()
    {
        //display the right model text
        //challenge mode
        if(GameManager.Instance.currentGameMode == GameMode.BossChallenge || GameManager.Instance.currentGameMode == GameMode.None)
        {
            // In challenge mode the label shows the current challenge id.
            arenaModelLabel.text = String.Format("{0}", ChallengeManager.Instance.currentChallengeId );
        }
        else
        {
            var modelIndex = Cheats.Instance.arenaModelIndex;

            // Example: index 2 shows "<model name> (2)", while index 0 shows "default (0)".
            if (modelIndex > 0)
            {
                string modelName = MultiplayerManager.Instance.GetTournamentModelForIndex(modelIndex);
                arenaModelLabel.text = String.Format("{0} ({1})", modelName, modelIndex);
            }
            else
            {
                arenaModelLabel.text = "default (0)";
            }
        }
    }

    public void OnFastAlienToggle(bool active)
    {
        Cheats.Instance.fastAlien = active;
        // Restarts the bonus monster countdown at the full frequency, so the toggle takes effect
        // from a clean interval.
        GameManager.Instance.timeToNextBonusMonster = GameManager.Instance.bonusMonsterFrequency;
    }

    private void ResetCurrentLevel()
    {
        // Clears the current locations and any in-progress bounty so PlaySinglePlayer rebuilds
        // them.
        GameManager.Instance.currentSinglePlayerLocation = null;
        GameManager.Instance.currentTournamentLocation = null;
        GameManager.Instance.singlePlayerBountyInProgress = null;
        // Rewinds the monster sequence to the start before cleaning up the level.
        GameManager.Instance.currentLevel.monsterCursor = 0;
        GameManager.Instance.UpdateMonsterIndexForCurrentGameType(0);
        GameManager.Instance.currentLevel.CleanupLevel();
        GameManager.Instance.startGameTutorial = null;
        // Must come last, after all state is cleared, so the restart begins from the cleared
        // state.
        GameManager.Instance.PlaySinglePlayer();
    }

    public void OnArenaPointIncrease()
    {
        // Arena points move in steps of 10, and the decrease handler clamps them at zero.
        MultiplayerManager.Instance.arenaPoints += 10;
        arenaPointsLabel.text = String.Format("Arena points: {0}", MultiplayerManager.Instance.arenaPoints);
    }

    public void OnArenaPointDecrease()
    {
        MultiplayerManager.Instance.arenaPoints -= 10;
        if (MultiplayerManager.Instance.arenaPoints < 0)
        {
            MultiplayerManager.Instance.arenaPoints = 0;
        }
        arenaPointsLabel.text = String.Format("Arena points: {0}", MultiplayerManager.Instance.arenaPoints);
    }

    public void OnRechargeAbilities()
    {
        foreach (Ability ability in InventoryManager.Instance.abilities)
        {
            // Calls BonusRecharge on every ability.
            ability.BonusRecharge();
        }
    }

    public void OnDailyAdsNextDay()
    {
        //refresh and activate the daily bonus
        DailyAdsManager.Instance.RefreshBonus();
        // Refreshes and then activates the daily bonus.
        DailyAdsManager.Instance.ActivateBonus();
    }

    public void OnDailyAdsResetTimer()
    {
        //reset the adds timer
        if (BonusManager.Instance.timedBonusExpiryDates.ContainsKey(DailyAdsManager.Instance.currentDailyBonus))
        {
            BonusManager.Instance.timedBonusExpiryDates.Remove(DailyAdsManager.Instance.currentDailyBonus);
            // Listeners of "timedBoostChanged" can refresh their display after the removal.
            NotificationCenter.PostNotification("timedBoostChanged", null);
        }
    }

    public void OnDailyAdsAdvanceTimer()
    {
        //advance the timer by 60 minutes
        if (BonusManager.Instance.timedBonusExpiryDates.ContainsKey(DailyAdsManager.Instance.currentDailyBonus))
        {
            // Moving the expiry 60 minutes earlier has the same effect as an hour passing.
            BonusManager.Instance.timedBonusExpiryDates[DailyAdsManager.Instance.currentDailyBonus] = BonusManager.Instance.timedBonusExpiryDates[DailyAdsManager.Instance.currentDailyBonus].AddMinutes(-60);
        }
        // DateTime.MinValue marks an unset activation date, which is left as it is.
        if (DailyAdsManager.Instance.bonusActivateDate != DateTime.MinValue)
        {
            DailyAdsManager.Instance.bonusActivateDate = DailyAdsManager.Instance.bonusActivateDate.AddMinutes(-60);
        }
    }

    public void OnDailyAdsAdvanceTimer1Min()
    {
        //set the bonus activation date 30 seconds from now
        DailyAdsManager.Instance.bonusActivateDate = DateTime.Now.AddSeconds(30);
    }

    //reset the current tournament
    public void OnTournamentReset()
    {
        // Clears the current tournament and its close date.
        MultiplayerManager.Instance.currentTournament = null;
        MultiplayerManager.Instance.latestTournamentCloseDate = new DateTime();
        // Saves immediately so the reset persists.
        GameStateManager.Instance.SaveToFile(false);
    }

    public void OnChallengeTierIncrease()
    {
        Cheats.Instance.localChallengeTier += 1;
        // The local tier is kept between 0 and 5. The decrease handler enforces the lower bound.
        if(Cheats.Instance.localChallengeTier > 5)
        {
            Cheats.Instance.localChallengeTier = 5;
        }
        localChallengeTier.text = Cheats.Instance.localChallengeTier.ToString();
        // The challenge model is reset for the new tier before the labels are redrawn, so they
        // show the reset model.
        ChallengeManager.Instance.ResetCurrentChallengeModel();
        UpdateModelLabel();
        UpdateChallengeParams();
    }

    public void OnChallengeTierDecrease()
    {
        Cheats.Instance.localChallengeTier -= 1;
        if(Cheats.Instance.localChallengeTier < 0)
        {
            Cheats.Instance.localChallengeTier = 0;
        }
        localChallengeTier.text = Cheats.Instance.localChallengeTier.ToString();
        ChallengeManager.Instance.ResetCurrentChallengeModel();
        UpdateModelLabel();
        UpdateChallengeParams();
    }

    public void OnChallengeBossLifeIncrease()
    {
        // Boss life changes by 10 and hero life by 1, with no clamping. Only the labels are
        // refreshed, and the challenge is not replayed.
        ChallengeManager.Instance.currentChallenge.bossLife += 10;
        UpdateChallengeParams();
    }

    public void OnChallengeBossLifeDecrease()
    {
        ChallengeManager.Instance.currentChallenge.bossLife -= 10;
        UpdateChallengeParams();
    }

    public void OnChallengeHeroLifeIncrease()
    {
        ChallengeManager.Instance.currentChallenge.heroLife += 1;
        UpdateChallengeParams();
    }

    public void OnChallengeHeroLifeDecrease()
    {
        ChallengeManager.Instance.currentChallenge.heroLife -= 1;
        UpdateChallengeParams();
    }

    #region Boss params
    //generic method to update a specific param and retry the boss challenge
    public void OnChallengeParamIncrease(int paramIndex)
    {
        // The rule is identified by the text of its name label, so UpdateChallengeParams must have
        // filled that row first.
        double ruleValue = ChallengeManager.Instance.GetValueForRule(challengeRules[paramIndex].text);
        ruleValue += 1;
        ChallengeManager.Instance.SetValueForRule(challengeRules[paramIndex].text, ruleValue);
        UpdateChallengeParams();
        if (GameManager.Instance.currentGameMode == GameMode.BossChallenge)
        {
            // Replays the boss challenge so the changed rule takes effect at once.
            GameManager.Instance.PlayBossChallenge();
        }
    }

    public void OnChallengeParamDecrease(int paramIndex)
    {
        double ruleValue = ChallengeManager.Instance.GetValueForRule(challengeRules[paramIndex].text);
        ruleValue -= 1;
        // Rule values never go below zero. For example, 0.5 minus 1 gives -0.5, which becomes 0.
        if (ruleValue < 0)
        {
            ruleValue = 0;
        }
        ChallengeManager.Instance.SetValueForRule(challengeRules[paramIndex].text, ruleValue);
        UpdateChallengeParams();
        if (GameManager.Instance.currentGameMode == GameMode.BossChallenge)
        {
            GameManager.Instance.PlayBossChallenge();
        }
    }

    private void UpdateChallengeParams()
    {
        int nbRules = 0;
        // Without a current challenge or rule set, the labels keep their previous text.
        if (ChallengeManager.Instance.currentChallenge == null || ChallengeManager.Instance.currentChallenge.challengeRules == null)
        {
            return;
        }
        foreach (var kvp in ChallengeManager.Instance.currentChallenge.challengeRules)
        {
            // Rows are filled in the dictionary's enumeration order.
            challengeRules[nbRules].text = kvp.Key;
            challengeRuleParams[nbRules].text = kvp.Value.ToString();
            nbRules += 1;
        }
        //hide the unused labels
        if (nbRules <= challengeRules.Length - 1)
        {
            for (int i = nbRules; i < challengeRules.Length; i++)
            {
                challengeRules[i].text = string.Empty;
                challengeRuleParams[i].text = string.Empty;
            }
        }

        challengeBossLife.text = ChallengeManager.Instance.currentChallenge.bossLife.ToString();
        challengeHeroLife.text = ChallengeManager.Instance.currentChallenge.heroLife.ToString();
    }
    #endregion

    public void OnNukeKillsToggle(bool active)
    {
        // Stores the toggle state on Cheats.Instance.
        Cheats.Instance.nukeKills = active;
    }

    public void OnChallengeResetTimer()
    {
        BossHunt currentBoss = ChallengeManager.Instance.currentBossHunt;
        // The timer is reset only when a boss hunt is active.
        if (currentBoss != null)
        {
            currentBoss.timer.ResetTimer();
        }
    }
}
