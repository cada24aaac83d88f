/*
 * Builds an in-game debug panel whose buttons and toggles write straight into the game's singleton
 * managers (inventory, game, multiplayer, challenge, store, bonus and others) and then re-render
 * the matching labels. Awake registers the static instance and clones one button per bundled save
 * file; OnEnable re-reads every displayed value each time the panel opens, so labels only go stale
 * while it stays open and a handler skips its own refresh. Handlers that change the level or
 * challenge restart play through ResetCurrentLevel or PlayBossChallenge. The challenge rows are
 * filled by UpdateChallengeParams, and the rule-editing handlers read their keys back from those
 * same labels.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using MsgPack;

public class CheatsWindow_v2 : MonoBehaviour {

    /// <summary>
    /// Set in Awake; the Instance getter throws rather than return null when no panel has woken in
    /// the scene yet.
    /// </summary>
    private static CheatsWindow_v2 _instance;

    public static CheatsWindow_v2 Instance {
        get {
            if (_instance == null) {
                throw new Exception("Cheats object must be present in the scene");
            }
            return _instance;
        }
    }

    public Text evolutionLabel;
    public Text bountyLevelLabel;
    public Text vipPointsLabel;
    public Text arenaRankLabel;
    public Text arenaPointsLabel;
    public Text nbWinsLabel;
    public Text arenaModelLabel;
    public Text dailyRewardsLabel;
    public Text bossHuntCupsLabel;

    public GameObject saveList;
    public Button saveButton;
    public Text localChallengeTier;
    public Text challengeBossLife;
    public Text challengeHeroLife;
    public Text[] challengeRuleParams;
    public Text[] challengeRules;

    /// <summary>
    /// Uses saveButton as a template: each clone takes one comma-separated name from the list
    /// asset, and the template and list are then hidden. When the list asset is absent, both are
    /// hidden and no buttons are made.
    /// </summary>
    private void Awake() {
        _instance = this;
        TextAsset saveListAsset = Resources.Load<TextAsset>("Savegames/list");
        if (saveListAsset == null) {
            saveButton.gameObject.SetActive(false);
            saveList.gameObject.SetActive(false);
            return;
        }
        // No trimming is done, so "a, b" yields a name with a leading space, and a trailing comma
        // yields a button with an empty name.
        string[] saveFiles = saveListAsset.text.Split(',');
        foreach (string save in saveFiles) {
            Button newButton = Instantiate<Button>(saveButton);
            newButton.transform.Find("Text").GetComponent<Text>().text = save;

            // Passing false keeps the clone's local layout values so it sits in the template's
            // container like the template does.
            newButton.transform.SetParent(saveButton.transform.parent, false);
            // The foreach variable is fresh per iteration in C# 5 and later, so each button's
            // closure loads its own save name.
            newButton.onClick.AddListener(delegate {
                OnLoadGame(save);
            });
        }

        saveButton.gameObject.SetActive(false);
        saveList.gameObject.SetActive(false);
    }

    /// <summary>
    /// Re-reads every displayed value whenever the panel is shown. The wins label is only written
    /// when arenaTiers exists; otherwise it keeps its previous text.
    /// </summary>
    void OnEnable() {
        evolutionLabel.text = "Evolution " + GameManager.Instance.evolutionStage;

        // In Tournament mode the same label and the bounty-level buttons operate on the tournament
        // score instead of the bounty level.
        if (GameManager.Instance.currentGameMode == GameMode.Tournament) {
            bountyLevelLabel.text = string.Format("Arena score: {0}", MultiplayerManager.Instance.currentTournament.currentScore);
        } else {
            bountyLevelLabel.text = string.Format("Bounty level: {0}", GameManager.Instance.BountyLevel);
        }
        vipPointsLabel.text = string.Format("VIP: {0}", VipManager.Instance.currentVipPoints);
        arenaRankLabel.text = string.Format("Arena end rank: {0}", Cheats.Instance.arenaEndRank.ToString());
        arenaPointsLabel.text = string.Format("Arena points: {0}", MultiplayerManager.Instance.arenaPoints);
       
        dailyRewardsLabel.text = string.Format("Fugitive day:{0}", FugitiveManager.Instance.currentDay);

        if(ChallengeManager.Instance.currentBossHunt != null) {
            bossHuntCupsLabel.text = string.Format("Current BH Cups: {0}", ChallengeManager.Instance.currentBossHunt.currentCups);
        } else {
            bossHuntCupsLabel.text = "N/A";
        }       

        if (MultiplayerManager.Instance.arenaTiers != null) {
            int currentTierIndex = MultiplayerManager.Instance.GetMaxUnlockedArenaTierIndex();
            // Shows the wins of the highest unlocked tier, the same tier the win buttons edit.
            ArenaTier arenaTier = MultiplayerManager.Instance.arenaTiers[currentTierIndex];
            nbWinsLabel.text = string.Format("Wins:{0}", arenaTier.nbWins);
        }

        UpdateModelLabel();
        UpdateChallengeParams();

        //offerings
        RefreshOfferings();
    }

    /// <summary>
    /// Two-step close: the first press only hides the open save list, and a second press hides the
    /// whole panel.
    /// </summary>
    public void OnClose() {
        if(saveList.gameObject.activeInHierarchy) {
            saveList.gameObject.SetActive(false);
        } else {
            this.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Loads the named asset from the Savegames resource folder and hands its raw bytes to
    /// GameStateManager to replace and load the game data.
    /// </summary>
    void OnLoadGame(string saveFile) {
        saveList.gameObject.SetActive(false);
        TextAsset saveData = Resources.Load<TextAsset>("Savegames/" + saveFile);
        GameStateManager.Instance.OverrideAndLoadGameData(saveData.bytes);
    }

    public void OnLoadSpecialSavegame() {
        saveList.gameObject.SetActive(true);
    }

    /// <summary>
    /// Unlocks every weapon, armor and robot regardless of premium, collects each artefact still
    /// locked, then resets the current weapon, armor and robot after the unlocks are done.
    /// </summary>
    public void OnUnlockInventory() {
        foreach (UpgradableObject weapon in InventoryManager.Instance.weapons) {
            weapon.IsUnlocked = true;
        }
        foreach (UpgradableObject armor in InventoryManager.Instance.armors) {
            armor.IsUnlocked = true;
        }
        foreach (UpgradableObject robot in InventoryManager.Instance.robots) {
            robot.IsUnlocked = true;
        }
        foreach (Artefact artefact in InventoryManager.Instance.artefacts) {
            // Artefacts are unlocked through Collect rather than by setting the flag;
            // already-unlocked ones are skipped so they are not collected twice.
            if (!artefact.IsUnlocked) {
                artefact.Collect();
            }
        }

        InventoryManager.Instance.ResetCurrentWeapon();
        InventoryManager.Instance.ResetCurrentArmor();
        InventoryManager.Instance.ResetCurrentRobot();
    }

    /// <summary>
    /// Non-premium counterpart of OnUnlockInventory; artefacts are left alone.
    /// </summary>
    public void OnUnlockItems() {
        foreach (UpgradableObject weapon in InventoryManager.Instance.weapons) {
            if (!weapon.premium) {
                weapon.IsUnlocked = true;
            }
        }
        foreach (UpgradableObject armor in InventoryManager.Instance.armors) {
            if (!armor.premium) {
                armor.IsUnlocked = true;
            }
        }
        foreach (UpgradableObject robot in InventoryManager.Instance.robots) {
            if (!robot.premium) {
                robot.IsUnlocked = true;
            }
        }
        InventoryManager.Instance.ResetCurrentWeapon();
        InventoryManager.Instance.ResetCurrentArmor();
        InventoryManager.Instance.ResetCurrentRobot();
    }

    /// <summary>
    /// Premium-only unlock; unlike the other two unlock handlers it does not reset the current
    /// weapon, armor or robot.
    /// </summary>
    public void OnUnlockExclusiveItems() {
        foreach (UpgradableObject weapon in InventoryManager.Instance.weapons) {
            if (weapon.premium) {
                weapon.IsUnlocked = true;
            }
        }
        foreach (UpgradableObject armor in InventoryManager.Instance.armors) {
            if (armor.premium) {
                armor.IsUnlocked = true;
            }
        }
        foreach (UpgradableObject robot in InventoryManager.Instance.robots) {
            if (robot.premium) {
                robot.IsUnlocked = true;
            }
        }
    }

    public void OnUnlockArtefacts() {
        foreach (Artefact artefact in InventoryManager.Instance.artefacts) {
            if (!artefact.IsUnlocked) {
                artefact.Collect();
            }
        }
    }

    /// <summary>
    /// Mode picks the step: -3 divides by 2.5e8, -2 divides by 5e7, -1 and 1 subtract or add 5000,
    /// 2 multiplies by 1e8, 3 multiplies by 5e8; any other mode does nothing. Example: 1000 gold
    /// with mode 2 gives 1e11, and mode -2 then brings it back to 2000. Zero gold stays zero under
    /// both multiply modes.
    /// </summary>
    public void OnDeltaGold(int mode) {
        if(mode == -3) {
            InventoryManager.Instance.totalGold /= 250 * 1e6d;
        } else if(mode == -2) {
            InventoryManager.Instance.totalGold /= 50 * 1e6d;
        } else if (mode == -1) {
            InventoryManager.Instance.totalGold -= 5000;
        } else if (mode == 1) {
            InventoryManager.Instance.totalGold += 5000;
        } else if (mode == 2) {
            InventoryManager.Instance.totalGold *= 100 * 1e6d;
        } else if (mode == 3) {
            InventoryManager.Instance.totalGold *= 500 * 1e6d;
        }
    }

    /// <summary>
    /// Mode picks a fixed step of 50, 500 or 5000, with its sign giving the direction; other modes
    /// do nothing and no lower bound is applied.
    /// </summary>
    public void OnDeltaCredits(int mode) {
        if (mode == -3) {
            InventoryManager.Instance.totalCredits -= 5000;
        } else if (mode == -2) {
            InventoryManager.Instance.totalCredits -= 500;
        } else if (mode == -1) {
            InventoryManager.Instance.totalCredits -= 50;
        } else if (mode == 1) {
            InventoryManager.Instance.totalCredits += 50;
        } else if (mode == 2) {
            InventoryManager.Instance.totalCredits += 500;
        } else if (mode == 3) {
            InventoryManager.Instance.totalCredits += 5000;
        }
    }

    /// <summary>
    /// Fetches the item by its inventory id and casts it to Gem; the cast throws
    /// InvalidCastException if that item is some other type. Delta may be negative and the stack is
    /// not clamped.
    /// </summary>
    public void OnDeltaSpecialGems(int delta) {
        Gem gem = (Gem)InventoryManager.Instance.GetInventoryItem("1:1");
        gem.stackSize += delta;
    }

    public void OnDeltaPowerGems(int delta) {
        Gem gem = (Gem)InventoryManager.Instance.GetInventoryItem("0:1");
        gem.stackSize += delta;
    }

    public void OnResetStoreOffer() {
        // DateTime.MinValue is earlier than any current time, so the daily specials offer is dated
        // as already expired.
        StoreManager.Instance.dailySpecials.offerExpiryDate = DateTime.MinValue;
    }

    public void OnResetBundles() {
        foreach (Bundle bundle in BundlesManager.Instance.bundles) {
            bundle.isExpired = false;
            bundle.nbPurchases = 0;
            // default(DateTime) equals DateTime.MinValue, the same "unset" date used by the other
            // reset handlers.
            bundle.activationDate = default(DateTime);
        }
    }

    public void OnResetLegendary() {
        List<InventoryObject> upgradableObjects = InventoryManager.Instance.allUpgradableObjectsArray;
        // The foreach casts each InventoryObject to UpgradableObject, so an element of any other
        // type throws InvalidCastException.
        foreach(UpgradableObject uo in upgradableObjects) {
            uo.isLegendary = false;
        }
    }

    public void OnResetAllBlessings() {
        List<InventoryObject> upgradableObjects = InventoryManager.Instance.allUpgradableObjectsArray;
        foreach (UpgradableObject uo in upgradableObjects) {
            uo.SetBlessing(null, false);
        }
    }

    public void OnDropEnergy() {
        InventoryManager.Instance.TotalEnergy += 1000;
    }

    public void OnDropShards() {
        InventoryManager.Instance.TotalShards += 1000;
    }

    public void OnDropSkillPoint() {
        InventoryManager.Instance.skillPoints++;
    }

    public void OnDropSkillPoints() {
        InventoryManager.Instance.skillPoints += 100;
    }

    /// <summary>
    /// Each chest drop raises InventoryScreen's pending flag alongside the count change so the
    /// screen's tab notifications get updated.
    /// </summary>
    public void OnDropBountyChest() {
        InventoryManager.Instance.bountyChestNumber++;
        InventoryScreen.Instance.updateTabNotificationsPending = true;
    }

    public void OnDropGoldChest() {
        InventoryManager.Instance.arenaGoldChestNumber++;
        InventoryScreen.Instance.updateTabNotificationsPending = true;
    }

    public void OnDropSilverChest() {
        InventoryManager.Instance.arenaSilverChestNumber++;
        InventoryScreen.Instance.updateTabNotificationsPending = true;
    }

    public void OnDropLegendaryChest() {
        InventoryManager.Instance.legendaryChestNumber++;
        InventoryScreen.Instance.updateTabNotificationsPending = true;
    }

    public void OnDropMysteryChest() {
        InventoryManager.Instance.mysteryChestNumber++;
        InventoryScreen.Instance.updateTabNotificationsPending = true;
    }

    public void OnResetOffers() {
        foreach(SpecialOffer so in StoreManager.Instance.specialOffers.Values) {
            so.activationDate = default(DateTime);
            so.purchased = false;
            so.promptShown = false;
        }
    }

    /// <summary>
    /// Adds 100 to each of the first three entries of skillPointsAssigned, so the array must hold
    /// at least three.
    /// </summary>
    public void OnAssignSkillPoints() {
        for (int i = 0; i < 3; i++) {
            InventoryManager.Instance.skillPointsAssigned[i] += 100;
        }
    }

    /// <summary>
    /// Clamps the stage to at least 1 and then restarts the level. Example: stage 2 with delta -5
    /// gives -3, which is raised to 1.
    /// </summary>
    public void OnEvolutionDelta(int delta) {
        GameManager.Instance.evolutionStage += delta;
        if (GameManager.Instance.evolutionStage < 1) {
            GameManager.Instance.evolutionStage = 1;
        }
        evolutionLabel.text = "Evolution " + GameManager.Instance.evolutionStage;
        ResetCurrentLevel();
    }

    /// <summary>
    /// Tournament scores change without a clamp and without restarting; bounty levels are clamped
    /// to at least 1 and restart the level through ResetCurrentLevel.
    /// </summary>
    public void OnBountyLevelDelta(int delta) {
        if (GameManager.Instance.currentGameMode == GameMode.Tournament) {
            MultiplayerManager.Instance.currentTournament.currentScore += delta;
            bountyLevelLabel.text = string.Format("Arena score: {0}", MultiplayerManager.Instance.currentTournament.currentScore);
        } else {
            GameManager.Instance.BountyLevel += delta;
            if (GameManager.Instance.BountyLevel < 1) {
                GameManager.Instance.BountyLevel = 1;
            }
            bountyLevelLabel.text = string.Format("Bounty level: {0}", GameManager.Instance.BountyLevel);
            ResetCurrentLevel();
        }
    }

    public void OnVipPointsIncrease() {
        VipManager.Instance.currentVipPoints += 100; 
        vipPointsLabel.text = string.Format("VIP: {0}", VipManager.Instance.currentVipPoints);
    }

    public void OnVipPointsDecrease() {
        VipManager.Instance.currentVipPoints -= 100;
        if (VipManager.Instance.currentVipPoints < 0) {
            VipManager.Instance.currentVipPoints = 0;
        }
        vipPointsLabel.text = string.Format("VIP: {0}", VipManager.Instance.currentVipPoints);
    }

    /// <summary>
    /// The end rank cycles through -1 to 100: increasing from 100 wraps to -1 and decreasing from
    /// -1 wraps to 100. forceRefresh is set so MultiplayerManager picks up the new rank.
    /// </summary>
    public void OnArenaRankIncrease() {
        Cheats.Instance.arenaEndRank++;
        if(Cheats.Instance.arenaEndRank > 100) {
            Cheats.Instance.arenaEndRank = -1;
        }
        arenaRankLabel.text = string.Format("Arena end rank: {0}", Cheats.Instance.arenaEndRank.ToString());
        MultiplayerManager.Instance.forceRefresh = true;
    }

    public void OnArenaRankDecrease() {
        Cheats.Instance.arenaEndRank--;
        if (Cheats.Instance.arenaEndRank < -1) {
            Cheats.Instance.arenaEndRank = 100;
        }
        arenaRankLabel.text = string.Format("Arena end rank: {0}", Cheats.Instance.arenaEndRank.ToString());
        MultiplayerManager.Instance.forceRefresh = true;
    }

    /// <summary>
    /// Edits the highest unlocked tier as in OnEnable, but without the null check on arenaTiers, so
    /// it requires the tiers to be loaded.
    /// </summary>
    public void OnNbWinsIncrease() {
        int currentTierIndex = MultiplayerManager.Instance.GetMaxUnlockedArenaTierIndex();
        ArenaTier arenaTier = MultiplayerManager.Instance.arenaTiers[currentTierIndex];
        arenaTier.nbWins++;
        nbWinsLabel.text = string.Format("Wins:{0}", arenaTier.nbWins);
    }

    public void OnNbWinsDecrease() {
        int currentTierIndex = MultiplayerManager.Instance.GetMaxUnlockedArenaTierIndex();
        ArenaTier arenaTier = MultiplayerManager.Instance.arenaTiers[currentTierIndex];
        arenaTier.nbWins--;
        if (arenaTier.nbWins < 0) {
            arenaTier.nbWins = 0;
        }
        nbWinsLabel.text = string.Format("Wins:{0}", arenaTier.nbWins);
    }

    /// <summary>
    /// Day is clamped to at least 1, and reaching day 1 (including pressing at day 1) also clears
    /// the next event date.
    /// </summary>
    public void OnFugitiveDayDecrease() {
        FugitiveManager.Instance.currentDay = Mathf.Max(FugitiveManager.Instance.currentDay - 1, 1);
        if (FugitiveManager.Instance.currentDay == 1) {
            OnResetFugitive();
        }
        dailyRewardsLabel.text = string.Format("Fugitive day:{0}", FugitiveManager.Instance.currentDay);
    }

    public void OnResetFugitive() {
        FugitiveManager.Instance.nextEventDate = default(DateTime);
    }

    /// <summary>
    /// Day is capped at 28 and, unlike the decrease, the event date is left untouched.
    /// </summary>
    public void OnFugitiveDayIncrease() {
        FugitiveManager.Instance.currentDay = Mathf.Min(FugitiveManager.Instance.currentDay + 1, 28);
        dailyRewardsLabel.text = string.Format("Fugitive day:{0}", FugitiveManager.Instance.currentDay);
    }

    /// <summary>
    /// In the two challenge modes this steps to the previous challenge and refreshes the labels,
    /// replaying at once in BossChallenge; in any other mode it lowers the arena model index,
    /// stopping at 0.
    /// </summary>
    public void OnArenaModelPrev() {
        if (GameManager.Instance.currentGameMode == GameMode.BossChallenge || GameManager.Instance.currentGameMode == GameMode.ChallengeList) {
            ChallengeManager.Instance.GetPreviousChallenge();           
            UpdateModelLabel();
            UpdateChallengeParams();
            if(GameManager.Instance.currentGameMode == GameMode.BossChallenge) {
                GameManager.Instance.PlayBossChallenge();
            }
        } else {
            Cheats.Instance.arenaModelIndex--;
            if (Cheats.Instance.arenaModelIndex < 0) {
                Cheats.Instance.arenaModelIndex = 0;
            }
            UpdateModelLabel();
            MultiplayerManager.Instance.forceRefresh = true;
        }
    }

    public void OnArenaModelNext() {
        if (GameManager.Instance.currentGameMode == GameMode.BossChallenge || GameManager.Instance.currentGameMode == GameMode.ChallengeList) {
            ChallengeManager.Instance.GetNextChallenge();
            UpdateModelLabel();
            UpdateChallengeParams();
            if (GameManager.Instance.currentGameMode == GameMode.BossChallenge) {
                GameManager.Instance.PlayBossChallenge();
            }
        } else {
            // The upper bound is Count itself, not Count - 1: with 4 models the index can reach 4,
            // because index 0 is shown as the default and GetTournamentModelForIndex is only
            // called for indexes above 0.
            Cheats.Instance.arenaModelIndex++;
            if (Cheats.Instance.arenaModelIndex > MultiplayerManager.Instance.tournamentModels.Count) {
                Cheats.Instance.arenaModelIndex = MultiplayerManager.Instance.tournamentModels.Count;
            }
            UpdateModelLabel();
            MultiplayerManager.Instance.forceRefresh = true;
        }
    }

    /// <summary>
    /// Both challenge modes show the current challenge id; every other mode shows the arena model
    /// and its index, or "default (0)" when the index is 0.
    /// </summary>
    void UpdateModelLabel() {
        if (GameManager.Instance.currentGameMode == GameMode.ChallengeList) {
            arenaModelLabel.text = string.Format("{0}", ChallengeManager.Instance.currentChallengeId);
            return;
        }
        if (GameManager.Instance.currentGameMode == GameMode.BossChallenge) {
            arenaModelLabel.text = string.Format("{0}", ChallengeManager.Instance.currentChallengeId);
        } else {
            if (Cheats.Instance.arenaModelIndex > 0) {
                arenaModelLabel.text = string.Format("{0} ({1})", MultiplayerManager.Instance.GetTournamentModelForIndex(Cheats.Instance.arenaModelIndex), Cheats.Instance.arenaModelIndex);
            } else {
                arenaModelLabel.text = "default (0)";
            }
            
        }
    }

    public void OnResetGame() {
        GameStateManager.Instance.ResetGameState();
        GameManager.Instance.PlaySinglePlayer();
    }

    /// <summary>
    /// Restarting the bonus-monster countdown from the full frequency applies the new fast-alien
    /// setting to the next spawn.
    /// </summary>
    public void OnFastAlienToggle(bool active) {
        Cheats.Instance.fastAlien = active;
        GameManager.Instance.timeToNextBonusMonster = GameManager.Instance.bonusMonsterFrequency;
    }

    /// <summary>
    /// Clears the stored locations, the in-progress bounty, the monster position and the start
    /// tutorial, and cleans up the level before PlaySinglePlayer starts a fresh one with the new
    /// evolution or bounty values.
    /// </summary>
    void ResetCurrentLevel() {
        GameManager.Instance.currentSinglePlayerLocation = null;
        GameManager.Instance.currentTournamentLocation = null;
        GameManager.Instance.singlePlayerBountyInProgress = null;
        GameManager.Instance.currentLevel.monsterCursor = 0;
        GameManager.Instance.UpdateMonsterIndexForCurrentGameType(0);
        GameManager.Instance.currentLevel.CleanupLevel();
        GameManager.Instance.startGameTutorial = null;
        GameManager.Instance.PlaySinglePlayer();
    }

    public void OnArenaPointIncrease() {
        MultiplayerManager.Instance.arenaPoints += 10;
        arenaPointsLabel.text = string.Format("Arena points: {0}", MultiplayerManager.Instance.arenaPoints);
    }

    public void OnArenaPointDecrease() {
        MultiplayerManager.Instance.arenaPoints -= 10;
        if (MultiplayerManager.Instance.arenaPoints < 0) {
            MultiplayerManager.Instance.arenaPoints = 0;
        }
        arenaPointsLabel.text = string.Format("Arena points: {0}", MultiplayerManager.Instance.arenaPoints);
    }

    /// <summary>
    /// Calls BonusRecharge on every ability in the inventory.
    /// </summary>
    public void OnRechargeAbilities() {
        foreach (Ability ab in InventoryManager.Instance.abilities) {
            ab.BonusRecharge();
        }
    }

    /// <summary>
    /// Refreshes the daily ad bonus and then activates it; the order matters, since activation
    /// follows the refresh.
    /// </summary>
    public void OnDailyAdsNextDay() {
        DailyAdsManager.Instance.RefreshBonus();
        DailyAdsManager.Instance.ActivateBonus();
    }

    /// <summary>
    /// Removes the current daily bonus's expiry entry and posts "timedBoostChanged" only when an
    /// entry was present.
    /// </summary>
    public void OnDailyAdsResetTimer() {  
        BonusManager bm = BonusManager.Instance;
        DailyAdsManager dam = DailyAdsManager.Instance;
        if (bm.timedBonusExpiryDates.ContainsKey(dam.currentDailyBonus)) {
            bm.timedBonusExpiryDates.Remove(dam.currentDailyBonus);
            NotificationCenter.PostNotification("timedBoostChanged", null);
        }
    }

    /// <summary>
    /// Moves both the bonus expiry and its activation date 60 minutes earlier. The MinValue check
    /// on the activation date matters because subtracting from DateTime.MinValue throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public void OnDailyAdsAdvanceTimer() {
        BonusManager bm = BonusManager.Instance;
        DailyAdsManager dam = DailyAdsManager.Instance;
        BonusType bonusType = dam.currentDailyBonus;
        if (bm.timedBonusExpiryDates.ContainsKey(bonusType)) {
            DateTime expiryDate = bm.timedBonusExpiryDates[bonusType];
            bm.timedBonusExpiryDates[bonusType] = expiryDate.AddMinutes(-60);
        }
        if (dam.bonusActivateDate != DateTime.MinValue) {
            dam.bonusActivateDate = dam.bonusActivateDate.AddMinutes(-60);
        } 
    }

    public void OnDailyAdsResetRefreshTimer() {
        DailyAdsManager.Instance.bonusChangeDate = DateTime.Now;
    }

    /// <summary>
    /// MinValue marks an inactive boost; it is skipped both because nothing is running and because
    /// AddHours(-4) on MinValue would throw ArgumentOutOfRangeException.
    /// </summary>
    public void OnGoldBoost2XRemoveTime() {
        if (InventoryManager.Instance.goldBoostExpiryDate == DateTime.MinValue) { return; }
        InventoryManager.Instance.goldBoostExpiryDate = InventoryManager.Instance.goldBoostExpiryDate.AddHours(-4);
    }

    public void OnGoldBoost4XRemoveTime() {
        if (InventoryManager.Instance.goldBoost4ExpiryDate == DateTime.MinValue) { return; }
        InventoryManager.Instance.goldBoost4ExpiryDate = InventoryManager.Instance.goldBoost4ExpiryDate.AddHours(-4);
    }

    /// <summary>
    /// Clears the running tournament and its last close date, then saves at once with
    /// SaveToFile(false).
    /// </summary>
    public void OnTournamentReset() {
        MultiplayerManager.Instance.currentTournament = null;
        MultiplayerManager.Instance.latestTournamentCloseDate = default(DateTime);
        GameStateManager.Instance.SaveToFile(false);
    }

    /// <summary>
    /// The local tier is kept within 0 to 5; the challenge model is reset before the labels are
    /// rebuilt so they show the model for the new tier.
    /// </summary>
    public void OnChallengeTierIncrease() {
        Cheats.Instance.localChallengeTier ++;
        if(Cheats.Instance.localChallengeTier > 5) {
            Cheats.Instance.localChallengeTier = 5;
        }
        localChallengeTier.text = Cheats.Instance.localChallengeTier.ToString();
        ChallengeManager.Instance.ResetCurrentChallengeModel();

        UpdateModelLabel();
        UpdateChallengeParams();
    }

    public void OnChallengeTierDecrease() {
        Cheats.Instance.localChallengeTier --;
        if (Cheats.Instance.localChallengeTier < 0) {
            Cheats.Instance.localChallengeTier = 0;
        }
        localChallengeTier.text = Cheats.Instance.localChallengeTier.ToString();
        ChallengeManager.Instance.ResetCurrentChallengeModel();

        UpdateModelLabel();
        UpdateChallengeParams();
    }

    /// <summary>
    /// Boss life moves by 10 and hero life by 1, with no clamping. These handlers dereference
    /// currentChallenge directly, so a challenge must be loaded first.
    /// </summary>
    public void OnChallengeBossLifeIncrease() {
        ChallengeManager.Instance.currentChallenge.bossLife += 10;
        UpdateChallengeParams();
    }

    public void OnChallengeBossLifeDecrease() {
        ChallengeManager.Instance.currentChallenge.bossLife -= 10;
        UpdateChallengeParams();
    }

    public void OnChallengeHeroLifeIncrease() {
        ChallengeManager.Instance.currentChallenge.heroLife++;
        UpdateChallengeParams();
    }

    public void OnChallengeHeroLifeDecrease() {
        ChallengeManager.Instance.currentChallenge.heroLife--;
        UpdateChallengeParams();
    }

    /// <summary>
    /// The rule key is the text that UpdateChallengeParams last wrote into that row's label, so
    /// paramIndex refers to a displayed row, not a fixed rule.
    /// </summary>
    public void OnChallengeParamIncrease(int paramIndex) {
        double param = ChallengeManager.Instance.GetValueForRule(challengeRules[paramIndex].text);
        param += 1;
        ChallengeManager.Instance.SetValueForRule(challengeRules[paramIndex].text, param);
        UpdateChallengeParams();
        if(GameManager.Instance.currentGameMode == GameMode.BossChallenge) {
            GameManager.Instance.PlayBossChallenge();
        }
    }

    public void OnChallengeParamDecrease(int paramIndex) {
        double param = ChallengeManager.Instance.GetValueForRule(challengeRules[paramIndex].text);
        param -= 1;
        // The decrease clamps at 0. Example: 0.5 minus 1 gives -0.5, which is stored as 0.
        if(param < 0) {
            param = 0;
        }
        ChallengeManager.Instance.SetValueForRule(challengeRules[paramIndex].text, param);
        UpdateChallengeParams();
        if (GameManager.Instance.currentGameMode == GameMode.BossChallenge) {
            GameManager.Instance.PlayBossChallenge();
        }
    }

    /// <summary>
    /// Writes each rule's name and value into successive rows in dictionary enumeration order and
    /// blanks every leftover row. Example: 3 rules with 5 rows fills rows 0 to 2 and clears rows 3
    /// and 4. More rules than rows throws IndexOutOfRangeException, and both label arrays are
    /// assumed to be equally long.
    /// </summary>
    void UpdateChallengeParams() {
        int index = 0;

        // With no challenge or no rules, this returns before touching any label, so the boss and
        // hero life labels keep their old text too.
        if (ChallengeManager.Instance.currentChallenge == null) { return; }
        if (ChallengeManager.Instance.currentChallenge.challengeRules == null) { return; }

        foreach (KeyValuePair<string, double> entry in ChallengeManager.Instance.currentChallenge.challengeRules) {
            challengeRules[index].text = entry.Key;
            challengeRuleParams[index].text = entry.Value.ToString();
            index++;
        }

        if (index <= challengeRules.Length - 1) {
            for (int i = index; i < challengeRules.Length; i++) {
                challengeRules[i].text = string.Empty;
                challengeRuleParams[i].text = string.Empty;
            }
        }

        challengeBossLife.text = ChallengeManager.Instance.currentChallenge.bossLife.ToString();
        challengeHeroLife.text = ChallengeManager.Instance.currentChallenge.heroLife.ToString();
    }

    public void OnNukeKillsToggle(bool active) {
        Cheats.Instance.nukeKills = active;
    }

    public void OnBlessingsCheatToggle(bool active) {
        Cheats.Instance.blessingAndLegendary = active;
    }

    public void OnChallengeResetTimer() {
        BossHunt bh = ChallengeManager.Instance.currentBossHunt;
        if(bh != null) {
            bh.timer.ResetTimer();
        }
    }

    /// <summary>
    /// Cups are clamped at 0. Without an active boss hunt, delta is ignored and the label shows
    /// "N/A".
    /// </summary>
    public void OnBossHuntCupsDelta(int delta) {
        BossHunt bh = ChallengeManager.Instance.currentBossHunt;

        if(bh != null) {
            bh.currentCups += delta;
            if(bh.currentCups < 0) {
                bh.currentCups = 0;
            }
            bossHuntCupsLabel.text = string.Format("Current BH Cups: {0}", ChallengeManager.Instance.currentBossHunt.currentCups);
        } else {
            bossHuntCupsLabel.text = "N/A";
        }      
    }

    /// <summary>
    /// Here tier is used directly as the array index, while RefreshOfferings maps the child name
    /// "TierN" to index N - 1, so the button argument must be zero-based.
    /// </summary>
    public void OnOfferingIncrease(int tier) {
        InventoryManager.Instance.totalCatalysts[tier] += 1;
        RefreshOfferings();
    }

    public void OnOfferingDecrease(int tier) {
        InventoryManager.Instance.totalCatalysts[tier] -= 1;
        RefreshOfferings();
    }
 
    /// <summary>
    /// Walks the children of the offerings layout and updates only the ones whose names start with
    /// "Tier". Example: "Tier3" yields the digit 3, which reads totalCatalysts[2]. Only the final
    /// character is parsed, so names can only cover tiers 1 to 9.
    /// </summary>
    void RefreshOfferings() {
        Transform offeringTransform = this.transform.Find("Scroller/Viewport/Content/Offerings/Layout");
        foreach(Transform offeringItem in offeringTransform) {
            if(offeringItem.name.StartsWith("Tier")) {
                int tier = int.Parse(offeringItem.name[offeringItem.name.Length - 1] + string.Empty);
                offeringItem.Find("Number").GetComponent<Text>().text = InventoryManager.Instance.totalCatalysts[tier - 1] + string.Empty;
            }
        }
    }

    public void OnSetAllLegendary() {
        List<InventoryObject> upgradableObjects = InventoryManager.Instance.allUpgradableObjectsArray;
        foreach(UpgradableObject uo in upgradableObjects) {
            uo.isLegendary = true;
        }
    }

    /// <summary>
    /// Sets the three tutorial flags and then cancels the tutorial in progress, if any.
    /// </summary>
    public void OnDisableTutorials() {
        Cheats cheats = Cheats.Instance;
        cheats.skipIntro = true;
        cheats.skipTutorial = true;
        cheats.disableTutorials = true;
        
        string currentTutorial = TutorialManager.Instance.GetCurrentTutorial();
        if(currentTutorial != null) {
            TutorialManager.Instance.CancelCurrentTutorial();
        }
    }

    /// <summary>
    /// Enabled, both the minimum and maximum intervals become one more than the message duration,
    /// so a new minion message comes right after the previous one ends; disabled, they go back to
    /// 40 and 80.
    /// </summary>
    public void OnChattyMinion(bool active) {
        var gm = GameManager.Instance;
        if (active) {
            gm.minionMessageIntervalMin = gm.minionMessageDuration + 1;
            gm.minionMessageIntervalMax = gm.minionMessageDuration + 1;
        } else {
            gm.minionMessageIntervalMin = 40;
            gm.minionMessageIntervalMax = 80;
        }
    }

    public void UnlockRandomAvatar() {
        var avaMan = GraphicsManager.Instance.avatars;
        // Random.Range with int arguments excludes the maximum, so this draws 0 to 2 and picks
        // category 1, 2 or 3.
        int cat = UnityEngine.Random.Range(0, 3) + 1;
        ProfileAvatar.Category category = (ProfileAvatar.Category)cat;
        var avatars = avaMan.GetAvatarsForCategory(category, true);
        // An empty list for the chosen category logs a warning and grants nothing; the warning
        // names the category that was drawn.
        if (avatars.Count == 0) {
            Debug.LogWarning("[Cheats] No unlocked avatar for category : " + category);
            return;
        }
        var avatar = avatars[UnityEngine.Random.Range(0, avatars.Count)];
        // Grants the chosen avatar by collecting it as a ProfilePortrait bonus through
        // BonusManager, using the avatar's id as the item id.
        BonusObject bo = new BonusObject();
        bo.bonusType = BonusType.ProfilePortrait;
        bo.inventoryItemId = avatar.id;
        BonusManager.Instance.Collect(bo, false, true);
    }
}
