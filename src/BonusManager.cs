/*
 * Turns design tables and monster rolls into rewards, builds the bonus objects that carry them,
 * tracks the ones spawned in the current level and applies each collected bonus to the inventory
 * and other managers. LoadChestData and LoadOfferingTierData fill the chance tables that the
 * New...Chest methods and GetRandomBonusObjectOfType read, and InitBonusObjectsForCurrentLevel
 * creates the per-level list that SpawnBonus, UpdateBonusObjects and the collect-all methods use,
 * so both have to run first. A drop goes from a chance roll into a Construct... method or
 * GetRandomBonusObjectOfType, then either into SpawnBonus for an on-screen drop or directly into
 * Collect, which updates totals and cleans up the graphics. Timed bonuses keep expiry dates that
 * Collect extends and Update prunes, while the free chest countdown runs from freeChestDate and
 * freeChestWaitTime. timedBonusExpiryDates is never created here, so it has to be assigned from
 * outside before timed bonuses are collected or updated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Handles spawning and collecting of bonuses. Uses BonusObject.
/// </summary>
public class BonusManager
{
    /// <summary>
    /// Created lazily by Instance and cleared by ResetInstance; the getter does no locking.
    /// </summary>
    private static BonusManager _instance;
    /// <summary>
    /// Bonuses spawned in the current level. Only InitBonusObjectsForCurrentLevel assigns it.
    /// SpawnBonus adds to it and CleanupBonus removes from it, while numberOfActiveBonusObjects,
    /// UpdateBonusObjects and the collect-all methods read it without a null check, so it must
    /// exist before they run.
    /// </summary>
    private List<BonusObject> bonusObjects;
    /// <summary>
    /// Keyed by each row's rewardItemName, such as "bounty_item_1" or "mysteryChestItem_2". Each
    /// DropItem holds that row's nonzero chances per bonus type. The chest builders index it
    /// directly, so a missing key throws KeyNotFoundException.
    /// </summary>
    public Dictionary<string, DropItem> chestItemChances;
    /// <summary>
    /// Fixed bounty chest contents keyed by chestIndex, each a list of exactly three (type, value)
    /// pairs. NewBountyChest uses an entry when the incremented GameManager.bountyChestIndex
    /// matches its key.
    /// </summary>
    private Dictionary<int, List<KeyValuePair<BonusType, object>>> hardcodedBountyChests;
    /// <summary>
    /// Same layout as the bounty table, looked up by GameManager.arenaChestIndex in NewArenaChest.
    /// </summary>
    private Dictionary<int, List<KeyValuePair<BonusType, object>>> hardcodedArenaChests;

    /// <summary>
    /// Ad available flag used last time a bonus was spawned.
    /// </summary>
    public bool adShownLastTime;

    /// <summary>
    /// When above zero, the next Object roll in GetRandomBonusObjectOfType asks for equipment of
    /// this tier and of forceObjectType, then resets this to 0. The reset happens even if no
    /// equipment is found, so the request is used up once.
    /// </summary>
    private int forcedTierForNextObject = 0;
    private ItemType forceObjectType;

    /// <summary>
    /// Set true by UpdateFreeChestTimers once freeChestDate has passed, and cleared by
    /// NewFreeChest.
    /// </summary>
    public bool freeChestAvailable;
    /// <summary>
    /// default(DateTime) means no countdown is running. UpdateFreeChestTimers then starts one at
    /// now plus freeChestWaitTime.
    /// </summary>
    public DateTime freeChestDate;

    /// <summary>
    /// Holds remaining durations for tmed bonuses.
    /// </summary>
    public Dictionary<BonusType, DateTime> timedBonusExpiryDates;
    /// <summary>
    /// Caches value multiplications for timed bonuses.
    /// </summary>
    public Dictionary<BonusType, double> timedBonusValues;

    // Chests.
    public TimeSpan freeChestWaitTime;

    /// <summary>
    /// Used for every Credits roll from any chest type, because GetRandomBonusObjectOfType ignores
    /// chestType for Credits.
    /// </summary>
    public double bountyChestCreditsValue;

    /// <summary>
    /// The outer key is the tier_unlocked column, matched against the highest tier ever unlocked.
    /// The inner map goes from offering tier to weight. Offering rolls index this directly, so
    /// every reachable maximum tier needs a row.
    /// </summary>
    public Dictionary<int, Dictionary<int, double>> offeringTierChances;

    /// <summary>
    /// Maps strings used in csv file to the BonusTypes enum.
    /// </summary>
    private Dictionary<string, BonusType> bonusStringToBonusType;
    /// <summary>
    /// Reverse mapping of the above.
    /// </summary>
    private Dictionary<BonusType, string> bonusTypeToBonusString;

    /// <summary>
    /// Used for storing points of bonus collect animation by bonus type (eg gold collect, ...).
    /// </summary>
    private Dictionary<BonusType, object> bonusCollectPoints;

    /// <summary>
    /// Private, so Instance is the only way to obtain a manager.
    /// </summary>
    private BonusManager() { }

    public static BonusManager Instance
    {
        get
        {
            // After ResetInstance the next access builds a fresh manager whose fields are back at
            // their defaults, so chest and offering data have to be loaded again.
            if (_instance == null)
            {
                _instance = new BonusManager();
            }

            return _instance;
        }
    }

    public static void ResetInstance() {
        _instance = null;
    }

    /// <summary>
    /// Throws NullReferenceException if read before InitBonusObjectsForCurrentLevel has created the
    /// list.
    /// </summary>
    public int numberOfActiveBonusObjects
    {
        get
        {
            return bonusObjects.Count;
        }
    }

    public void LoadChestData()
    {
        // Each CSV row becomes one DropItem. Every column except rewardItemName is treated as a
        // bonus-type string with its double as a chance, and zero chances and unknown column names
        // are dropped. For example, a row with gold=60, gem=0 and an unknown column at 5 yields a
        // DropItem holding only Gold at 60. A later row with the same rewardItemName replaces the
        // earlier one.
        List<CSVData> chestChancesDatas = CSVLoader.LoadMultiple("GameDesign/Inventory/chestItemChances");
        chestItemChances = new Dictionary<string, DropItem>();

        foreach (CSVData chestChanceCSV in chestChancesDatas)
        {
            var chestItem = new DropItem();
            foreach (string key in chestChanceCSV.GetKeys())
            {
                if (key.Equals("rewardItemName"))
                    continue;

                if (chestChanceCSV.ContainsKey(key) && chestChanceCSV.DoubleValue(key) != 0)
                {
                    BonusType bType = BonusTypeFromBonusString(key);
                    if (bType != BonusType.Invalid)
                        chestItem.AddChance(bType, chestChanceCSV.DoubleValue(key));
                }
            }

            chestItemChances[chestChanceCSV["rewardItemName"]] = chestItem;
        }

        // The fixed chest tables load here as well, so this single call prepares all chest
        // generation except offering tiers.
        LoadHardcodedChests();
    }

    private void LoadHardcodedChests()
    {
        List<CSVData> chestDatas = CSVLoader.LoadMultiple("GameDesign/Inventory/chests");
        hardcodedBountyChests = LoadHardcodedChests(chestDatas);

        chestDatas = CSVLoader.LoadMultiple("GameDesign/Inventory/arenaChests");
        hardcodedArenaChests = LoadHardcodedChests(chestDatas);
    }

    /// <summary>
    /// Load Hardcoded chests from the provided CSV data. Chests loaded are dictionnaries of
    /// ((Loot type, loot value)+).
    /// </summary>
    private Dictionary<int, List<KeyValuePair<BonusType, object>>> LoadHardcodedChests(List<CSVData> chestEntries)
    {
        Dictionary<int, List<KeyValuePair<BonusType, object>>> chests = new Dictionary<int, List<KeyValuePair<BonusType, object>>>();
        foreach (CSVData chestEntry in chestEntries)
        {
            int chestIndex = chestEntry.IntValue("chestIndex");
            var chestItems = new List<KeyValuePair<BonusType, object>>();
            // Every row is read as exactly three drops from columns drop1Type through drop3Value,
            // which lets the chest builders index the list with i - 1 for i from 1 to 3.
            for (int i = 1; i <= 3; ++i)
            {
                string typeKey = string.Format("drop{0}Type", i);
                string valueKey = string.Format("drop{0}Value", i);

                // An empty or unknown type string gives BonusType.Invalid, which reaches the
                // default case with a null value. NewBountyChest and NewArenaChest then skip that
                // slot.
                BonusType bType = BonusTypeFromBonusString(chestEntry[typeKey]);

                object valueObj = null;
                switch (bType)
                {
                    case BonusType.Object:
                    case BonusType.Artefact:
                        // Store gear item as an ID.
                        valueObj = chestEntry[valueKey];
                        break;

                    case BonusType.Gold:
                    case BonusType.Credits:
                        // Handle gold and credits dynamically in game.
                        valueObj = null;
                        break;

                    // The parsed GemType is boxed into the object slot. NewBountyChest unboxes it
                    // with a (GemType) cast, so this value has to remain a GemType.
                    case BonusType.Gem:
                        // Store gem tier and type.
                        valueObj = InventoryManager.GemTypeFromGemString(chestEntry[valueKey]);
                        break;

                    default:
                        break;
                }

                var chestItemPair = new KeyValuePair<BonusType, object>(bType, valueObj);
                chestItems.Add(chestItemPair);
            }
            // A duplicate chestIndex replaces the items of the earlier row.
            chests[chestIndex] = chestItems;
        }
        return chests;
    }

    public void LoadOfferingTierData()
    {
        // Every column other than tier_unlocked is parsed from its header into a tier number, and
        // the cell becomes that tier's weight. For example, a row with tier_unlocked=3, 1=50, 2=30
        // and 3=20 stores offeringTierChances[3] = {1:50, 2:30, 3:20}. Unlike chest data, zero
        // weights are kept here.
        List<CSVData> datas = CSVLoader.LoadMultiple("GameDesign/Inventory/offeringTierChances");
        offeringTierChances = new Dictionary<int, Dictionary<int, double>>();

        foreach (CSVData data in datas)
        {
            Dictionary<int, double> chancesForUnlock = new Dictionary<int, double>();
            int tierUnlock = data.IntValue("tier_unlocked");

            foreach (string key in data.GetKeys())
            {
                if (key.Equals("tier_unlocked"))
                    continue;

                int tier = key.IntValue();
                chancesForUnlock[tier] = data.DoubleValue(key);
            }

            offeringTierChances[tierUnlock] = chancesForUnlock;
        }
    }

    /// <summary>
    /// Generates a bonus based on the current game mode.
    /// </summary>
    public BonusObject GenerateBonusObjectFromMonster(out bool adShown)
    {
        // The roll has up to three stages. The first pick comes from the current mode's chance
        // set. If it is "movie" and an ad can play, a second pick comes from an after-ad set.
        // Finally, artefact rolls may turn a non-ad gold pick into a gem or double it. The chosen
        // string then selects the Construct... call. adShown reports whether the after-ad set was
        // used. The result can be null, for example when Overdrive, Focus or Rage is activated on
        // the spot instead of dropped.
        BonusMonster bm = GameManager.Instance.bonusMonster;

        // Generate a bonus type.
        string bonusChoice;
        // Tournament rolls the Arena set, BossChallenge goes straight to the after-ad set without
        // any ad check, and every other mode rolls the SinglePlayer set.
        if (GameManager.Instance.currentGameMode == GameMode.Tournament)
        {
            var chances = bm.GetChances(BonusMonster.ChanceSet.Arena);
            bonusChoice =
                CommonUtils.GetObjectFromChancesInDictionary(chances);
        }
        else if (GameManager.Instance.currentGameMode == GameMode.BossChallenge)
        {
            // Boss challenges always show ad.
            var chances = bm.GetChances(BonusMonster.ChanceSet.SinglePlayerAfterAd);
            bonusChoice = CommonUtils.GetObjectFromChancesInDictionary(chances);
        }
        else
        {
            var chances = bm.GetChances(BonusMonster.ChanceSet.SinglePlayer);
            bonusChoice = CommonUtils.GetObjectFromChancesInDictionary(chances);
        }

        adShown = false;
        // Only "movie" can lead to an ad. It is honoured when ads are enabled, startAds is
        // unlocked, the mode is neither SpecialEvent nor BossChallenge, and the previous spawned
        // drop was not an ad drop. Otherwise the pick becomes plain gold, so adShownLastTime stops
        // two ad drops from following each other.
        if (bonusChoice.Equals("movie"))
        {
            // Show ad with freemium choices. Use AdWatch to determine availability.
            // Also check that ads are enabled and unlocked.
            if (GameManager.Instance.alienAdsEnabled && GameManager.Instance.IsFeatureUnlocked("startAds") && GameManager.Instance.currentGameMode != GameMode.SpecialEvent && GameManager.Instance.currentGameMode != GameMode.BossChallenge &&
                !adShownLastTime)
            {
                bool isAdAvailable = true;
                // Test runs treat the ad as available without asking AdManager. A permanent VIP
                // skip-ads entitlement also lets the after-ad reward through when no ad is loaded.
                if (!Cheats.Instance.testRun)
                    isAdAvailable = AdManager.Instance.IsAdAvailable;
                if (isAdAvailable || VipManager.Instance.SkipAdsPermanent())
                {
                    adShown = true;
                    if (GameManager.Instance.currentGameMode == GameMode.Tournament)
                    {
                        // Multiplayer.
                        var chances = bm.GetChances(BonusMonster.ChanceSet.ArenaAfterAd);
                        bonusChoice = CommonUtils.GetObjectFromChancesInDictionary(chances);
                    }
                    else
                    {
                        // Single player.
                        var chances = bm.GetChances(BonusMonster.ChanceSet.SinglePlayerAfterAd);
                        bonusChoice = CommonUtils.GetObjectFromChancesInDictionary(chances);
                    }
                }
                else
                    bonusChoice = "gold";
            }
            else
                bonusChoice = "gold";
        }

        // Assign bonus value from chance set based on ad shown or not.
        int bonusValue = bm.bonusValues[bonusChoice];
        // The amount read from bonusValues is replaced by the after-ad amount when the after-ad
        // stage ran. Both maps are indexed with the final choice string, so each possible choice
        // needs an entry in both. Gold ignores this number and asks GetGoldBonus; for other
        // choices it counts credits or ability charges.
        if (adShown)
            bonusValue = bm.bonusValuesAfterAd[bonusChoice];

        // Overriding gold with gems.
        if (bonusChoice.Equals("gold") && !adShown)
        {
            // Only a non-ad gold pick can become a gem. The artefact's CurrentValue is compared to
            // a fresh random chance, so with CurrentValue 15 the swap happens whenever the random
            // value comes out below 15. The lookup by key throws if the artefact is not in the
            // dictionary.
            Artefact replaceGoldWithGems = InventoryManager.Instance.artefactsDictionary["alien_drops_gems_artefact"];
            if (replaceGoldWithGems.IsUnlocked)
            {
                double gemChance = replaceGoldWithGems.CurrentValue;
                if (gemChance > CommonUtils.GetRandomChance())
                    bonusChoice = "gem";
            }
        }

        // Stays null when the choice matches no branch, or when a timed ability is activated
        // directly instead of being dropped.
        BonusObject bonus = null;
        // Now generate the appropriate bonus.
        if (bonusChoice.Equals("gold"))
        {
            // Monster gold is always the big variant. It is static, showing one sprite instead of
            // scattered coins, only when it is going into the ad popup.
            double goldValue = bm.GetGoldBonus(adShown);
            bonus = ConstructGoldBonus(goldValue, true, adShown);
	    }
	    else if (bonusChoice.Equals("premiumCurrency"))
        {
            // Credits use the table amount as is. ConstructCreditBonus parents the sprite to the
            // UI root at once.
            bonus = ConstructCreditBonus(bonusValue);
        }
        else if (bonusChoice.Equals("Nuke")
                 || bonusChoice.Equals("Heal")
                 || bonusChoice.Equals("Shield"))
        {
            // Nuke, Heal and Shield give charges only after an ad and only when the ability is
            // unlocked. Every other case falls back to one gold bonus. The inventory item is cast
            // straight to Ability.
            Ability ability =
                (Ability)InventoryManager.Instance.GetInventoryItemOfType(bonusChoice, ItemType.Ability);

            if (ability.IsUnlocked && adShown)
            {
                bonus = ConstructAbilityBonusWithName(ability, true, bonusValue);
            }
            else
            {
                double goldValue = bm.GetGoldBonus(adShown);
                bonus = ConstructGoldBonus(goldValue, true, adShown);
            }
        }
        else if (bonusChoice.Equals("Overdrive")
                 || bonusChoice.Equals("Focus")
                 || bonusChoice.Equals("Rage"))
        {
            // These 3 bonuses are special in that in order to be active they need to be
            // collected when the ability is not active.
            if (adShown)
            {
                // If ad is shown, charge the ability.
                Ability ability =
                    (Ability)InventoryManager.Instance.GetInventoryItemOfType(bonusChoice, ItemType.Ability);
                // After an ad, an unlocked ability receives bonusValue charges through a
                // charge-type bonus.
                if (ability.IsUnlocked)
                {
                    bonus = ConstructAbilityBonusWithName(ability, true, bonusValue);
                }
                else
                {
                    // Give instead previous amount of gold: one gold bonus for each charge, as one drop.
                    double goldValue = 0;
                    // A locked ability after an ad is paid as one gold drop that sums one
                    // GetGoldBonus per charge. For example, bonusValue 3 with GetGoldBonus
                    // returning 100 each time yields a single bonus of 300.
                    for (int numGoldBonus = 0; numGoldBonus < bonusValue; numGoldBonus++) {
                        goldValue += bm.GetGoldBonus(adShown);
                    }
                    bonus = ConstructGoldBonus(goldValue, true, adShown);
                }
            }
            else
            {
                Ability ability =
                    (Ability)InventoryManager.Instance.GetInventoryItemOfType(bonusChoice, ItemType.Ability);
                // Without an ad, an idle ability is switched on at once. A throwaway BonusObject
                // of the instant type, such as ExtraDPT for Rage, is collected immediately, and
                // bonus stays null so nothing spawns. If the ability is already running, gold
                // drops instead.
                if (!ability.IsActive)
                {
                    BonusObject bActive = new BonusObject();
                    bActive.bonusType = BonusTypeForAbility(bonusChoice, false);
                    Collect(bActive);
                    if (!Cheats.Instance.testRun)
                        GameplayScene.Instance.ShowBonusMessage(bActive);
                }
                else
                {
                    double goldValue = bm.GetGoldBonus(adShown);
                    bonus = ConstructGoldBonus(goldValue, true, adShown);
                }
            }
        }
        else if (bonusChoice.Equals("gem"))
        {
            // One random level-1 gem, the default of ConstructGemBonus.
            bonus = ConstructGemBonus();
        }

        // This check repeats the non-ad gold condition, so a pick already turned into a gem is
        // never doubled. Passing the artefact roll doubles bonusNumber, for example 250 becomes
        // 500, and sets isDoubleBonus.
        if (bonusChoice.Equals("gold") && !adShown)
        {
            Artefact gold2x = InventoryManager.Instance.artefactsDictionary["chance_2x_gold_alien_artefact"];
            if (gold2x.IsUnlocked)
            {
                double artefactChance = gold2x.CurrentValue;
                if (artefactChance > CommonUtils.GetRandomChance())
                {
                    // Double the won bonus.
                    bonus.bonusNumber *= 2;
                    bonus.isDoubleBonus = true;
                }
            }
        }

        return bonus;
    }

    /// <summary>
    /// Called by the bonus monster. Tries to create a bonus object randomly,
    /// then spawns it at the given monster's position.
    /// </summary>
    internal void GiveBonusFromMonsterAtPosition(Vector2 position)
    {
        // Generate bonus, based on game settings and pure random factor.
        // It may be null sometimes.
        bool adShown = false;
        // A null result simply spawns nothing, and in that case adShownLastTime keeps its previous
        // value.
        BonusObject bonusObject = GenerateBonusObjectFromMonster(out adShown);

        if (bonusObject != null)
        {
            // Ad drops are not placed in the world. The popup receives the object, which is marked
            // static, and adShownLastTime is set so the next drop cannot be an ad drop.
            if (adShown)
            {
                GameplayScene.Instance.ShowAdPopup(bonusObject);
                bonusObject.isStaticBonus = true;
                adShownLastTime = true;
            }
            else
            {
                // No ad shown -- just spawn the bonus.
                bool bigBonus = true;
                // The flag is passed as SpawnBonus's launchCollect argument. Currency and gem
                // drops therefore play the spawn animation and wait to be collected, while other
                // drops, such as ability charges, start the collect animation straight away.
                if (bonusObject.bonusType == BonusType.Gold ||
                    bonusObject.bonusType == BonusType.GoldBig ||
                    bonusObject.bonusType == BonusType.Credits ||
                    bonusObject.bonusType == BonusType.Shards ||
                    bonusObject.bonusType == BonusType.Gem)
                {
                    // This is a coin bonus, it's small.
                    bigBonus = false;
                    if (bonusObject.bonusType == BonusType.Credits)
                    {
                        // Dropped credits are tallied per mode only for Tournament and
                        // SinglePlayer, but the analytics event is sent in every mode. The (int)
                        // cast drops any fraction.
                        if (GameManager.Instance.currentGameMode == GameMode.Tournament) {
                            GameManager.Instance.CreditsDroppedMultiPlayer += bonusObject.bonusNumber;
                        } else if (GameManager.Instance.currentGameMode == GameMode.SinglePlayer) {
                            GameManager.Instance.CreditsDroppedSinglePlayer += bonusObject.bonusNumber;
                        }
                        AnalyticsManager.Instance.SendCreditsRewardEvent((int)(bonusObject.bonusNumber), "alienDrop");
                    }
                }
                SpawnBonus(bonusObject, position, bigBonus);

                GameplayScene.Instance.ShowBonusMessage(bonusObject);
                // A spawned non-ad drop clears the flag, allowing the next monster drop to be an
                // ad drop again.
                adShownLastTime = false;
            }
        }
    }

    /// <summary>
    /// Returns correct bonus type for a given ability. "charge" parameter is used
    /// for bonuses that act like a charge increase -- instead of just activating
    /// the ability for some duration.
    /// </summary>
    public BonusType BonusTypeForAbility(string abilityId, bool charge)
    {
        // Unknown ids return Invalid. Nuke, Heal and Shield map to their charge types whatever
        // charge says. Only Focus, Overdrive and Rage have separate instant types: ("Rage", false)
        // gives ExtraDPT and ("Rage", true) gives ExtraDPTCharge.
        BonusType bonusType = BonusType.Invalid;

        if (abilityId.Equals("Nuke"))
        {
            bonusType = BonusType.NukeCharge;
        }
        else if (abilityId.Equals("Heal"))
        {
            bonusType = BonusType.HealCharge;
        }
        else if (abilityId.Equals("Shield"))
        {
            bonusType = BonusType.ShieldCharge;
        }
        else if (abilityId.Equals("Focus"))
        {
            bonusType = BonusType.ExtraCC;
            if (charge)
                bonusType = BonusType.ExtraCCCharge;
        }
        else if (abilityId.Equals("Overdrive"))
        {
            bonusType = BonusType.AutoFire;
            if (charge)
                bonusType = BonusType.AutoFireCharge;
        }
        else if (abilityId.Equals("Rage"))
        {
            bonusType = BonusType.ExtraDPT;
            if (charge)
                bonusType = BonusType.ExtraDPTCharge;
        }

        return bonusType;
    }

    /// <summary>
    /// Map strings from config files to BonusTypes.
    /// </summary>
    private void InitializeBonusStringMaps()
    {
        // Keys are the exact strings used in CSV headers and cells, matched case-sensitively by
        // the default comparer. Any string not listed here parses as Invalid, and chest loading
        // then silently drops its column.
        bonusStringToBonusType = new Dictionary<string, BonusType>()
        {
            {"gold", BonusType.Gold},
            {"credits", BonusType.Credits},
            {"shards", BonusType.Shards},
            {"skill_point", BonusType.SkillPoints},

            {"gem", BonusType.Gem},
            {"power_gem", BonusType.GemStackPower},
            {"special_gem", BonusType.GemStackSpecial},

            {"equipment", BonusType.Object},
            {"bounty_chest", BonusType.BountyChest},
            {"free_chest", BonusType.FreeChest},
            {"gold_chest", BonusType.GoldChest},

            {"ability", BonusType.AbilityCharge},

            {"artefact", BonusType.Artefact},
            {"energy", BonusType.Energy},
            {"auto_tap", BonusType.AutoTapBoost},

            {"silver_arena_chest", BonusType.ArenaSilverChest},
            {"gold_arena_chest", BonusType.ArenaGoldChest},
            {"bronze_arena_chest", BonusType.ArenaBronzeChest},

            {"rage_charge", BonusType.ExtraDPTCharge},
            {"focus_charge", BonusType.ExtraCCCharge},

            {"nuke_charge", BonusType.NukeCharge},
            {"overdrive_charge", BonusType.AutoFireCharge},

            {"heal_charge", BonusType.HealCharge},
            {"shield_charge", BonusType.ShieldCharge},
            {"double_damage", BonusType.DoubleDamage},
            {"double_life", BonusType.DoubleLife},

            {"mystery_chest", BonusType.MysteryChest},
            {"legendary_chest", BonusType.LegendaryChest},
            {"ability_recharge", BonusType.ResetAbilityTimers},

            // Boosts from MagicBox and Vip.
            {"monster_gold_boost_perm", BonusType.MonsterGoldBoostPermanent},
            {"idle_gold_perm", BonusType.IdleGoldBoostPermanent},
            {"skip_ads_perm", BonusType.SkipAdsPermanent},
            {"skip_level_boost", BonusType.SkipLevelsBoost},
            {"energy_boost_perm", BonusType.EnergyBoostPermanent},
            {"auto_attack_perm", BonusType.AutoAttackBoostPermanent},
            {"credit_boost", BonusType.CreditBoostPermanent},
            {"vip_points_boost", BonusType.VipPointsBoost},
            {"gold_boost_perm", BonusType.GoldBoostPermanent},
            {"daily_ads_time_boost", BonusType.DailyAdsTimeBoost},
            {"fugitive_boost", BonusType.FugitiveRewardsBoost},

            // Timed bonuses.
            {"gold_boost_timed", BonusType.GoldBoostTimed},
            {"weapon_dmg_timed", BonusType.WeaponDamageTimed},
            {"life_boost_timed", BonusType.LifeBoostTimed},
            {"minon_speed_timed", BonusType.MinionSpeedTimed},
            {"monster_life_timed", BonusType.MonsterLifeTimed},
            {"minion_damange_timed", BonusType.MinionDamageTimed},
            {"monster_gold_timed", BonusType.MonsterGoldTimed},

            // Special IAP bonuses.
            {"damage_boost_4x", BonusType.DamageBoost4x},
            {"damage_boost_8x", BonusType.DamageBoost8x},
            {"offering", BonusType.Offering},
            {"legendary", BonusType.LegendaryObject},

            {"portrait", BonusType.ProfilePortrait},

            { "vip_points", BonusType.VipPoints},

			// remnant of the old boosts
			{"gold_boost_timed_x2", BonusType.GoldBoost},
			{"gold_boost_timed_x4", BonusType.GoldBoost4},
		};

        // The reverse map is built by walking the forward map. If two strings ever map to the same
        // type, only one of them survives here.
        bonusTypeToBonusString = new Dictionary<BonusType, string>();
        foreach (KeyValuePair<string, BonusType> pair in bonusStringToBonusType)
            bonusTypeToBonusString[pair.Value] = pair.Key;
    }

    /// <summary>
    /// Used when CSV data is parsed. Takes the bonus text and returns the corresponding bonus type.
    /// </summary>
    public BonusType BonusTypeFromBonusString(string bonusString)
    {
        // Null, empty and unknown strings all give Invalid, which callers use to skip a column or
        // a drop. The maps are built on first use, so lookups work before any load call.
        if (String.IsNullOrEmpty(bonusString))
            return BonusType.Invalid;

        if (bonusStringToBonusType == null)
            InitializeBonusStringMaps();

        if (bonusStringToBonusType.ContainsKey(bonusString))
            return bonusStringToBonusType[bonusString];
        return BonusType.Invalid;
    }

    public string BonusStringFromBonusType(BonusType bonusType)
    {
        // Types with no config string fall back to the enum name, so BonusType.Life gives "Life".
        if (bonusTypeToBonusString == null)
            InitializeBonusStringMaps();

        if (bonusTypeToBonusString.ContainsKey(bonusType))
            return bonusTypeToBonusString[bonusType];
        return bonusType.ToString();
    }

    /// <summary>
    /// Used at the beginning of each level.
    /// Bonuses are per level, we need to clean up the list at the beginning of each level.
    /// </summary>
    public void InitBonusObjectsForCurrentLevel()
    {
        // Bonuses still in the old list simply stop being tracked; only CleanupBonus removes their
        // graphical objects.
        bonusObjects = new List<BonusObject>();
    }

    /// <summary>
    /// Spawns gold bonus on position. Gold bonus has several slight variations.
    /// Value parameter is coin value, given in gold, not number of coins.
    /// </summary>
    public void SpawnGoldBonus(double goldValue, Vector2 position, bool bonusBig, bool launchCollect)
    {
        // Builds a non-static gold bonus and spawns it. A goldValue of exactly 0 gives null, which
        // SpawnBonus ignores, so nothing appears. bonusBig only chooses the type and coin count,
        // while launchCollect chooses the animation.
        BonusObject bonusObject = ConstructGoldBonus(goldValue, bonusBig, false);
        SpawnBonus(bonusObject, position, launchCollect);
    }

    /// <summary>
    /// Constructs gold bonus object but doesn't spawn it.
    /// </summary>
    public BonusObject ConstructGoldBonus(double goldValue, bool bonusBig, bool staticBonus, bool constructGraphicalObject = true)
    {
        // Callers have to handle the null returned for a zero value.
        if (goldValue == 0)
            return null;

        // First create the bonus.
        BonusObject bonusObject = new BonusObject();
        // GoldBig differs from Gold only in type and coin count; Collect adds both to totalGold
        // the same way.
        bonusObject.bonusType = BonusType.Gold;
        if (bonusBig)
            bonusObject.bonusType = BonusType.GoldBig;
        bonusObject.bonusNumber = goldValue;
        bonusObject.isStaticBonus = staticBonus;

        // Graphics are skipped in test runs or when constructGraphicalObject is false, and the
        // bonus then carries only data. Unlike the credit, shard and gem constructors, the gold
        // sprite is not parented here; SpawnBonus parents it to the UI root.
        if (constructGraphicalObject && !Cheats.Instance.testRun) {
            // Construct graphical object for animation.
            BonusGraphicalObject bonusGO = new GameObject("bonusGO").AddComponent<BonusGraphicalObject>();

            bonusObject.InitWithGraphicalObject(bonusGO);

            // A static bonus shows one sprite. A spawned one scatters coin sprites: 5 for small
            // gold and 20 for big.
            if (staticBonus)
            {
                bonusGO.InitObjectSprite();
            }
            else
            {
                // Now spawn more coins (as sprites).
                int numCoins = 5;
                if (bonusBig)
                    numCoins = 20;

                bonusGO.SpawnCoins(numCoins);
            }
        }

        return bonusObject;
    }

    /// <summary>
    /// Constructs credits bonus object but doesn't spawn it.
    /// </summary>
    public BonusObject ConstructCreditBonus(int nbCredits)
    {
        // The int amount is stored in the double bonusNumber. SetParent with false keeps the
        // sprite's local transform values under the UI root, instead of preserving its world
        // position.
        BonusObject bonusObject = new BonusObject();
        bonusObject.bonusType = BonusType.Credits;
        bonusObject.bonusNumber = nbCredits;

        if (!Cheats.Instance.testRun) {
            // Construct graphical object for animation.
            BonusGraphicalObject bonusGO = new GameObject("bonusObject_ConstructCreditBonus").AddComponent<BonusGraphicalObject>();

            bonusObject.InitWithGraphicalObject(bonusGO);

            bonusGO.InitObjectSprite();
            bonusGO.transform.SetParent(GameplayScene.Instance.uiRoot, false);
        }
        return bonusObject;
    }

    /// <summary>
    /// Constructs shards bonus object but doesn't spawn it.
    /// </summary>
    public BonusObject ConstructShardBonus(int nbShards)
    {
        // Built the same way as the credit bonus, but with the Shards type and amount.
        BonusObject bonusObject = new BonusObject();
        bonusObject.bonusType = BonusType.Shards;
        bonusObject.bonusNumber = nbShards;

        if (!Cheats.Instance.testRun) {
            // Construct graphical object for animation.
            BonusGraphicalObject bonusGO = new GameObject("bonusObject_ConstructShardBonus").AddComponent<BonusGraphicalObject>();

            bonusObject.InitWithGraphicalObject(bonusGO);

            bonusGO.InitObjectSprite();
            bonusGO.transform.SetParent(GameplayScene.Instance.uiRoot, false);
        }
        return bonusObject;
    }

    /// <summary>
    /// Picks a random gem of gemLevel and wraps its id as a single Gem. Outside test runs, the
    /// sprite is parented to the UI root.
    /// </summary>
    public BonusObject ConstructGemBonus(int gemLevel = 1) {
        BonusObject bonusObject = new BonusObject();

        Gem gem = InventoryManager.Instance.GetRandomGemOfLevel(gemLevel);
        bonusObject.inventoryItemId = gem.ItemId;
        bonusObject.bonusNumber = 1;
        bonusObject.bonusType = BonusType.Gem;

        if (!Cheats.Instance.testRun) {
            // Construct graphical object for animation.
            BonusGraphicalObject bonusGO = new GameObject("bonusObject_ConstructGemBonus").AddComponent<BonusGraphicalObject>();

            bonusObject.InitWithGraphicalObject(bonusGO);

            bonusGO.InitObjectSprite();
            bonusGO.transform.SetParent(GameplayScene.Instance.uiRoot, false);
        }

        return bonusObject;
    }

    /// <summary>
    /// Constructs ability bonus but doesn't spawn it.
    /// </summary>
    public BonusObject ConstructAbilityBonusWithName(Ability ability, bool charge, int nbCharges, bool constructGraphicalObject = true)
    {
        // Test runs force graphics off, whatever the caller passed.
        if (Cheats.Instance.testRun)
            constructGraphicalObject = false;

        BonusObject bonusObject = new BonusObject();

        BonusGraphicalObject bonusGO = null;
        if (constructGraphicalObject) {
            // Construct graphical object for animation.
            bonusGO = new GameObject("bonusObject_ConstructAbilityBonusWithName").AddComponent<BonusGraphicalObject>();
            bonusObject.InitWithGraphicalObject(bonusGO);
        }

        // charge selects the charge or instant type, following the same rules as
        // BonusTypeForAbility. The ability's id is kept as inventoryItemId.
        bonusObject.bonusType = BonusTypeForAbility(ability.ItemId, charge);
        bonusObject.bonusNumber = nbCharges;
        bonusObject.inventoryItemId = ability.ItemId;

        if (constructGraphicalObject) {
            bonusGO.InitObjectSprite();
            bonusGO.transform.SetParent(GameplayScene.Instance.uiRoot, false);
        }

        return bonusObject;
    }

    /// <summary>
    /// Simple method for generating an inventory bonus object.
    /// </summary>
    public BonusObject ConstructInventoryBonusObject(string objectId, BonusType bonusType)
    {
        // Returns null for an unknown id. No graphical object is built and bonusNumber is left as
        // BonusObject initialises it.
        InventoryObject inventoryItem = InventoryManager.Instance.GetInventoryItem(objectId);
        if (inventoryItem == null)
            return null;

        return new BonusObject()
        {
            bonusType = bonusType,
            inventoryItemId = inventoryItem.ItemId
        };
    }

    /// <summary>
    /// Constructs skill point bonus object but doesn't spawn it.
    /// </summary>
    public BonusObject ConstructSkillPointsBonusObject(int nbSkillPoints)
    {
        // Construct graphical object for animation.
        BonusGraphicalObject bonusGO = new GameObject("bonusObject_ConstructSkillPointBonus").AddComponent<BonusGraphicalObject>();

        // Unlike the other constructors, this one creates the graphical object even in test runs.
        BonusObject bonusObject = new BonusObject();
        bonusObject.InitWithGraphicalObject(bonusGO);

        bonusObject.bonusType = BonusType.SkillPoints;
        bonusObject.bonusNumber = nbSkillPoints;

        bonusGO.InitObjectSprite();
        bonusGO.transform.SetParent(GameplayScene.Instance.uiRoot, false);

        return bonusObject;
    }

    /// <summary>
    /// Spawns a given bonus object at the given position.
    /// </summary>
    public void SpawnBonus(BonusObject bonusObject, Vector2 bonusPosition, bool launchCollect)
    {
        // A null bonus is ignored, so a failed construction spawns nothing. Otherwise the bonus
        // joins the level list, is parented to the UI root and is then moved to the given world
        // position, in that order. launchCollect selects collect_animation over spawn_animation.
        if (bonusObject == null)
            return;

        bonusObjects.Add(bonusObject);
        bonusObject.GraphicalObject.transform.SetParent(GameplayScene.Instance.uiRoot, false);
        bonusObject.GraphicalObject.transform.position = bonusPosition;

        if (launchCollect)
        {
            bonusObject.GraphicalObject.PlayAnimation("collect_animation");
        }
        else
        {
            bonusObject.GraphicalObject.PlayAnimation("spawn_animation");
        }
    }

    /// <summary>
    /// Collects the bonus object and affects the player game state.
    /// Returns false if bonus was not collected.
    /// </summary>
    public bool Collect(BonusObject bonusObject, bool onlyIfLocked = false, bool cleanupObject = true)
    {
        // Determine which ability is inspired.
        Ability softCurrencyAbility = null;
        // Applies the bonus by type, then marks it collected and, by default, cleans it up.
        // bonusCollected stays true except for inventory objects, artefacts and legendary objects,
        // whose inventory calls can refuse. Types with no case, such as Invalid or the permanent
        // boosts, change nothing but still report as collected.
        var bonusCollected = true;
        switch (bonusObject.bonusType)
        {
            // Instant types set IsInstantActive on their ability. The charge types below only
            // record which ability to recharge once the switch is done.
            case BonusType.ExtraDPT:
                InventoryManager.Instance.getExtraDPTAbility().IsInstantActive = true;
                break;

            case BonusType.ExtraCC:
                InventoryManager.Instance.getExtraCCAbility().IsInstantActive = true;
                break;

            case BonusType.AutoFire:
                InventoryManager.Instance.getAutoFireAbility().IsInstantActive = true;
                break;

            case BonusType.Shield:
                InventoryManager.Instance.getShieldAbility().IsInstantActive = true;
                break;

            // The Life bonus ignores bonusNumber and always refills to totalLife.
            case BonusType.Life:
                // Heal fully.
                InventoryManager.Instance.currentLife = InventoryManager.Instance.totalLife;
                break;

            case BonusType.NukeCharge:
                softCurrencyAbility = InventoryManager.Instance.getNukeAbility();
                break;

            case BonusType.HealCharge:
                softCurrencyAbility = InventoryManager.Instance.getHealAbility();
                break;

            case BonusType.ExtraDPTCharge:
                softCurrencyAbility = InventoryManager.Instance.getExtraDPTAbility();
                break;

            case BonusType.ExtraCCCharge:
                softCurrencyAbility = InventoryManager.Instance.getExtraCCAbility();
                break;

            case BonusType.AutoFireCharge:
                softCurrencyAbility = InventoryManager.Instance.getAutoFireAbility();
                break;

            case BonusType.ShieldCharge:
                softCurrencyAbility = InventoryManager.Instance.getShieldAbility();
                break;

            case BonusType.Gold:
            case BonusType.GoldBig:
                // Gold adds bonusNumber as is; any multipliers must already be included when the
                // bonus is built.
                InventoryManager.Instance.totalGold += bonusObject.bonusNumber;

                break;

            case BonusType.Energy:
            case BonusType.Energy1:
            case BonusType.Energy2:
                InventoryManager.Instance.TotalEnergy += bonusObject.bonusNumber;
                break;

            case BonusType.Credits:
                InventoryManager.Instance.totalCredits += bonusObject.bonusNumber;
                break;

            case BonusType.Shards:
            case BonusType.ShardsPack1:
            case BonusType.ShardsPack2:
                InventoryManager.Instance.TotalShards += bonusObject.bonusNumber;
                break;

            case BonusType.SkillPoints:
                // The cast drops any fraction, so 2.9 becomes 2 points. The notification is posted
                // after the total changes.
                InventoryManager.Instance.skillPoints += (int)bonusObject.bonusNumber;
                NotificationCenter.PostNotification("skillPointsChanged");
                break;

            case BonusType.Object:
            case BonusType.Artefact:
                // onlyIfLocked is passed through, and the inventory's answer becomes this method's
                // return value.
                bonusCollected = InventoryManager.Instance.collectInventoryObject(
                    bonusObject.inventoryItemId, onlyIfLocked);
                break;

            case BonusType.LegendaryObject:
                bonusCollected = InventoryManager.Instance.collectLegendaryObject(bonusObject.inventoryItemId);
                break;

            case BonusType.Gem:
            case BonusType.GemStackPower:
            case BonusType.GemStackSpecial:
                // Stack types ignore inventoryItemId and use fixed ids. A plain Gem with no id
                // adds nothing. The loop collects bonusNumber copies, so a legendary-chest stack
                // of 5 collects five gems with the same id.
                string gemId = bonusObject.inventoryItemId;
                if (bonusObject.bonusType == BonusType.GemStackPower) {
                    gemId = "0:1";
                } else if (bonusObject.bonusType == BonusType.GemStackSpecial) {
                    gemId = "1:1";
                }

                if (gemId != null) {
                    for (int i = 0; i < bonusObject.bonusNumber; i++)
                        InventoryManager.Instance.collectInventoryObject(gemId);
                }
                break;

            case BonusType.BountyChest:
                // Adds exactly one chest whatever bonusNumber is, unlike the arena, mystery,
                // legendary and gold chests, which add bonusNumber.
                ++InventoryManager.Instance.bountyChestNumber;
                // Notify inventory to refresh notifications.
                if (!Cheats.Instance.testRun)
                    InventoryScreen.Instance.updateTabNotificationsPending = true;
                break;

            case BonusType.ArenaGoldChest:
                InventoryManager.Instance.arenaGoldChestNumber += (long)bonusObject.bonusNumber;
                break;
            case BonusType.ArenaSilverChest:
                InventoryManager.Instance.arenaSilverChestNumber += (long)bonusObject.bonusNumber;
                break;
            case BonusType.ArenaBronzeChest:
                InventoryManager.Instance.arenaBronzeChestNumber += (long)bonusObject.bonusNumber;
                break;

            case BonusType.MysteryChest:
                InventoryManager.Instance.mysteryChestNumber += (long)bonusObject.bonusNumber;
                break;

            case BonusType.LegendaryChest:
                InventoryManager.Instance.legendaryChestNumber += (long)bonusObject.bonusNumber;
                break;

            case BonusType.GoldChest:
                // Adds bonusNumber gold chests and then opens that many at once. Each NewGoldChest
                // rolls chest gold and removes one chest while the count is positive, and the gold
                // reaches totalGold through nested Collect calls. For example, 2 chests on a count
                // of 0 raise it to 2 and bring it back to 0.
                InventoryManager.Instance.goldChestNumber += (long)bonusObject.bonusNumber;
                for (int i = 0; i < bonusObject.bonusNumber; ++i)
                {
                    // Collect gold from the gold chest.
                    Collect(NewGoldChest());
                }
                break;

            case BonusType.GoldBoost:
                InventoryManager.Instance.AddGoldBoost(bonusObject.bonusNumber);
                break;

            case BonusType.GoldBoost4:
                InventoryManager.Instance.AddGoldBoost4(bonusObject.bonusNumber);
                break;

            case BonusType.AutoTapBoost:
                InventoryManager.Instance.ActivateAutoTapBoost((int)bonusObject.bonusNumber);
                break;

            case BonusType.DamageBoost:
                InventoryManager.Instance.ActivateDamageBoost();
                break;

            case BonusType.DamageBoost4x:
                InventoryManager.Instance.ActivateDamageBoost4x();
                break;
            case BonusType.DamageBoost8x:
                InventoryManager.Instance.ActivateDamageBoost8x();
                break;

            case BonusType.PremiumDamageBoost:
                InventoryManager.Instance.ActivatePremiumDamageBoost();
                break;

            case BonusType.PremiumDamageBoost2:
                InventoryManager.Instance.ActivatePremiumDamageBoost2();
                break;

            case BonusType.PremiumDamageBoost3:
                InventoryManager.Instance.ActivatePremiumDamageBoost3();
                break;

            case BonusType.PremiumDamageBoost4:
                InventoryManager.Instance.ActivatePremiumDamageBoost4();
                break;

            case BonusType.LifeBoost2x:
                InventoryManager.Instance.ActivateLifeBoost2x();
                break;
            case BonusType.LifeBoost4x:
                InventoryManager.Instance.ActivateLifeBoost4x();
                break;
            case BonusType.LifeBoost8x:
                InventoryManager.Instance.ActivateLifeBoost8x();
                break;

            case BonusType.AbilityDurationBoost:
                InventoryManager.Instance.ActivateAbilityBoost();
                break;

            case BonusType.ResetAbilityTimers:
                // Recharges all ability timers once per unit of bonusNumber.
                for (int i = 0; i < bonusObject.bonusNumber; i++)
                    InventoryManager.Instance.RechargeAbilityTimers();
                break;

            case BonusType.DoubleDamage:
                InventoryManager.Instance.doubleDamageCount += (int)bonusObject.bonusNumber;
                break;

            case BonusType.DoubleLife:
                InventoryManager.Instance.doubleLifeCount += (int)bonusObject.bonusNumber;
                break;

            case BonusType.Offering:
                // inventoryItemId has to be "offering_tier" followed by a number, and that number
                // minus one indexes totalCatalysts. So "offering_tier3" adds bonusNumber to
                // totalCatalysts[2].
                int offeringTier = bonusObject.inventoryItemId.Replace(
                    "offering_tier", string.Empty).IntValue();
                InventoryManager.Instance.totalCatalysts[offeringTier - 1] += (int)bonusObject.bonusNumber;
                break;

            // Timed bonuses stack their duration. An absent or expired entry restarts at now plus
            // bonusDuration minutes, while a running one is extended from its current expiry. For
            // example, collecting 30 minutes with 10 minutes left sets the expiry 40 minutes from
            // now. Local time from DateTime.Now is used throughout.
            case BonusType.GoldBoostTimed:
            case BonusType.WeaponDamageTimed:
            case BonusType.LifeBoostTimed:
            case BonusType.MinionSpeedTimed:
            case BonusType.MonsterLifeTimed:
            case BonusType.MinionDamageTimed:
            case BonusType.MonsterGoldTimed:
                // Timed bonus. Handled by BonusManager.
                if (timedBonusExpiryDates.ContainsKey(bonusObject.bonusType))
                {
                    if (timedBonusExpiryDates[bonusObject.bonusType] < System.DateTime.Now)
                    {
                        timedBonusExpiryDates[bonusObject.bonusType]
                            = System.DateTime.Now.AddMinutes(bonusObject.bonusDuration);
                    }
                    else
                    {
                        timedBonusExpiryDates[bonusObject.bonusType]
                            = timedBonusExpiryDates[bonusObject.bonusType]
                            .AddMinutes(bonusObject.bonusDuration);
                    }
                }
                else
                {
                    timedBonusExpiryDates[bonusObject.bonusType]
                        = System.DateTime.Now.AddMinutes(bonusObject.bonusDuration);
                }
                NotificationCenter.PostNotification("timedBoostChanged");
                break;

            case BonusType.ProfilePortrait:
                // The whole bonus is passed on, and the avatar manager reads what it needs from
                // it.
                GraphicsManager.Instance.avatars.Unlock(bonusObject);
                break;

            case BonusType.VipPoints:
                VipManager.Instance.currentVipPoints += (long)bonusObject.bonusNumber;
                break;

            default:
                break;
        }

        // Charge the ability.
        if (softCurrencyAbility != null)
        {
            // A charge bonus first recharges once more if the ability is cooling down, then once
            // per charge. Two charges on an ability in cooldown therefore make three BonusRecharge
            // calls.
            if (softCurrencyAbility.GetRemainingCooldownTime() > 0) {
                softCurrencyAbility.BonusRecharge();
            }
            // Charge ability.
            for (int chargeNum = 0; chargeNum < bonusObject.bonusNumber; chargeNum++) {
                softCurrencyAbility.BonusRecharge();
            }
        }

        // The bonus is marked collected even when bonusCollected is false. With cleanupObject
        // false, it stays in the level list and its graphics stay alive.
        bonusObject.isCollected = true;
        if (cleanupObject)
            CleanupBonus(bonusObject);

        return bonusCollected;
    }

    /// <summary>
    /// Destroys the bonus and removes it from the display list.
    /// </summary>
    public void CleanupBonus(BonusObject bonusObject)
    {
        // Handles a bonus without graphics and a null level list. Removing a bonus that is not in
        // the list does nothing.
        if (bonusObject.GraphicalObject != null)
            bonusObject.GraphicalObject.CleanupGraphicalObject();
        if (bonusObjects != null)
            bonusObjects.Remove(bonusObject);
    }

    /// <summary>
    /// Called at the end of the game. Collects all bonus objects, allowing the
    /// player to collect these pesky unclaimed bonuses.
    /// </summary>
    public void CollectAllBonusObjects()
    {
        // Each Collect with cleanup removes an entry, so the count drops on every pass and the
        // loop ends once the list is empty. Taking the last entry avoids shifting the remaining
        // items.
        while (bonusObjects.Count > 0)
        {
            Collect(bonusObjects[bonusObjects.Count - 1], onlyIfLocked : false, cleanupObject : true);
        }
    }

    /// <summary>
    /// Called sometimes, launches collecting the bonuses (if any still exist).
    /// </summary>
    public void LaunchCollectForAllBonusObjects()
    {
        for (int i = bonusObjects.Count - 1; i >= 0; i--)
        {
            bonusObjects[i].LaunchCollect();
        }
    }

    /// <summary>
    /// The list is walked with foreach, so no bonus may be added or removed during an Update call;
    /// otherwise the enumerator throws InvalidOperationException.
    /// </summary>
    public void UpdateBonusObjects(float time)
    {
        foreach (BonusObject bonusObject in bonusObjects)
        {
            bonusObject.Update(time);
        }
    }

    public double GetGoldValueForChestType(BonusType chestType)
    {
        double goldValue = 0;
        // The base gold comes from GameManager. Gold-tier arena, mystery and legendary chests
        // share one value, and any other type starts from 0.
        switch (chestType)
        {
            case BonusType.BountyChest:
                goldValue = GameManager.Instance.GoldFromBountyChest;
                break;
            case BonusType.GoldChest:
                goldValue = GameManager.Instance.GoldFromGoldChest;
                break;
            case BonusType.FreeChest:
                goldValue = GameManager.Instance.GoldFromFreeChest;
                break;
            case BonusType.ArenaGoldChest:
            case BonusType.MysteryChest:
            case BonusType.LegendaryChest:
                goldValue = GameManager.Instance.GoldFromArenaChestGold;
                break;
            case BonusType.ArenaSilverChest:
                goldValue = GameManager.Instance.GoldFromArenaChestSilver;
                break;
            case BonusType.ArenaBronzeChest:
                goldValue = GameManager.Instance.GoldFromArenaChestBronze;
                break;
        }

        // The base is scaled by the current gold multiplier and then, when unlocked, by 1 +
        // CurrentValue/100 from the chest artefact. For example, base 1000 with multiplier 2 and
        // the artefact locked gives 2000, unless MinGoldFromChest is larger.
        goldValue *= GameManager.Instance.CurrentGoldMultiplier;

        // Apply artefact multiplier if available.
        Artefact chestArtefact = InventoryManager.Instance.artefactsDictionary["gold_chest_artefact"];
        if (chestArtefact.IsUnlocked) {
            goldValue *= (1 + chestArtefact.CurrentValue/100);
        }

        // Apply minimum gold setting from the game configs.
        if (goldValue < GameManager.Instance.MinGoldFromChest) {
            // The floor applies last, so a type with base 0 yields MinGoldFromChest whenever that
            // floor is above zero.
            goldValue = GameManager.Instance.MinGoldFromChest;
        }

        return goldValue;
    }

    public double GetEnergyValueForChestType(BonusType chestType)
    {
        double value = 0;
        // Only gold-tier arena, mystery, legendary, silver and bronze chests set a base. Other
        // types stay at 0, because every later step multiplies.
        switch (chestType)
        {
            case BonusType.ArenaGoldChest:
            case BonusType.MysteryChest:
            case BonusType.LegendaryChest:
                value = GameManager.Instance.energyFromGoldChest;
                break;
            case BonusType.ArenaSilverChest:
                value = GameManager.Instance.energyFromSilverChest;
                break;
            case BonusType.ArenaBronzeChest:
                value = GameManager.Instance.energyFromBronzeChest;
                break;
        }

        // Apply skill multiplier.
        Skill skill;
        // The multipliers chain in this order: energyBoost skill percent, energy artefact percent
        // if unlocked, VIP EnergyBoostPermanent percent, then the multiplayer multiplier. For
        // example, base 10 with skill value 20, a locked artefact, no VIP bonus and multiplier 1
        // gives 10 × 1.2 = 12.
        skill = InventoryManager.Instance.allSkills["energyBoost"];
        if (skill != null) {
            value *= (1 + skill.value/100d);
        }

        // Apply artefact multiplier if available.
        Artefact energyArtefact = InventoryManager.Instance.artefactsDictionary["energy_artefact"];
        if (energyArtefact.IsUnlocked) {
            value *= (1 + energyArtefact.CurrentValue/100);
        }

        // Apply VIP bonus.
        value *= (1 + VipManager.Instance.VipBonusValue(BonusType.EnergyBoostPermanent) / 100d);

        // Apply multiplayer multiplier (accumulates daily if the user lost daily arenas).
        value *= MultiplayerManager.Instance.GetCurrentEnergyMultiplier();

        return value;
    }

    /// <summary>
    /// Returns a random bonus object with the given type.
    /// </summary>
    public BonusObject GetRandomBonusObjectOfType(BonusType type, BonusType chestType)
    {
        // Fills a bonus of the rolled type with an amount or item id suited to chestType. Some
        // cases replace the whole object when nothing fits. Missing equipment or legendary items
        // fall back to chest gold, and artefacts fall back by chest type. No fallback leads back
        // to the type that called it, so the recursion always ends.
        BonusObject bonusObject = new BonusObject();
        bonusObject.bonusType = type;
        switch (type)
        {
            case BonusType.Gold:
                bonusObject.bonusNumber = GetGoldValueForChestType(chestType);
                break;
            case BonusType.Energy:
                bonusObject.bonusNumber = GetEnergyValueForChestType(chestType);
                break;
            case BonusType.Credits:
                bonusObject.bonusNumber = bountyChestCreditsValue;
                break;
            case BonusType.Shards:
                // A fixed 50 shards; NewLegendaryChest overrides this amount in its tutorial
                // chests.
                bonusObject.bonusNumber = 50;
                break;
            case BonusType.Gem:
                // A legendary chest gives a stack of five power or special gems, split by a
                // threshold of 50 on the random chance. Other chests give one random level-1 gem,
                // or an Invalid bonus if none exists, which Collect then ignores.
                if (chestType == BonusType.LegendaryChest) {
                    if (CommonUtils.GetRandomChance() < 50)
                        bonusObject.bonusType = BonusType.GemStackPower;
                    else
                        bonusObject.bonusType = BonusType.GemStackSpecial;
                    bonusObject.bonusNumber = 5;
                } else {
                    int tier = 1;
                    Gem gem = InventoryManager.Instance.GetRandomGemOfLevel(tier);
                    if (gem != null) {
                        // Either 1-level gem.
                        bonusObject.inventoryItemId = gem.ItemId;
                        bonusObject.bonusNumber = 1;
                    } else {
                        // If gems are disabled.
                        bonusObject.bonusType = BonusType.Invalid;
                    }
                }
                break;

            case BonusType.Object:
                UpgradableObject equipment = null;
                // A forced tier applies to this one roll only.
                if (forcedTierForNextObject > 0)
                {
                    equipment = InventoryManager.Instance.GetRandomEquipmentOfTierAndType(forcedTierForNextObject, forceObjectType);
                    forcedTierForNextObject = 0;
                }
                else
                {
                    equipment = InventoryManager.Instance.GetRandomEquipment();
                }
                if (equipment != null)
                {
                    bonusObject.inventoryItemId = equipment.ItemId;
                    bonusObject.bonusNumber = 1;
                }
                else
                {
                    // No equipment available: the whole object is replaced by a chest gold bonus.
                    bonusObject = GetRandomBonusObjectOfType(BonusType.Gold, chestType);
                }
                break;

            case BonusType.Artefact:
                Artefact artefact = InventoryManager.Instance.GetRandomArtefact();
                // ShouldSwitchArtefactForAnotherBonus can veto the artefact. With none available
                // or the pick vetoed, mystery chests get equipment, legendary chests an offering
                // and every other chest gold.
                bool shouldReplace = false;
                if (artefact != null)
                    shouldReplace = InventoryManager.Instance.ShouldSwitchArtefactForAnotherBonus(artefact);
                if (artefact == null || shouldReplace) {
                    // All artefacts are unlocked.

                    if (chestType == BonusType.MysteryChest) {
                        bonusObject = GetRandomBonusObjectOfType(BonusType.Object, chestType);
                    } else if (chestType == BonusType.LegendaryChest) {
                        bonusObject = GetRandomBonusObjectOfType(BonusType.Offering, chestType);
                    } else {
                        bonusObject = GetRandomBonusObjectOfType(BonusType.Gold, chestType);
                    }
                } else {
                    bonusObject.inventoryItemId = artefact.ItemId;
                    bonusObject.bonusNumber = 1;
                }
                break;

            case BonusType.AbilityCharge:

                // Picks evenly among unlocked abilities, since the int overload of Random.Range
                // excludes its upper bound, and gives one charge. With no ability unlocked, the
                // bonus becomes chest gold.
                List<Ability> unlockedAbilities = new List<Ability>();
                foreach (Ability ability in InventoryManager.Instance.abilities) {
                    if (ability.IsUnlocked) {
                        unlockedAbilities.Add(ability);
                    }
                }

                if (unlockedAbilities.Count > 0) {
                    Ability ability = unlockedAbilities[Random.Range(0, unlockedAbilities.Count)];
                    bonusObject.bonusType = BonusTypeForAbility(ability.ItemId, true);
                    bonusObject.bonusNumber = 1;
                } else {
                    // No ability unlocked, return gold.
                    bonusObject.bonusType = BonusType.Gold;
                    bonusObject.bonusNumber = GetGoldValueForChestType(chestType);
                }

                break;
            case BonusType.Offering:
                // Indexes offeringTierChances by the player's highest tier ever, so that tier
                // needs a row. The rolled tier becomes an id such as "offering_tier2", which
                // Collect parses back into a catalyst index.
                int maxTier = InventoryManager.Instance.GetMaxUnlockedTierEver();
                var chances = offeringTierChances[maxTier];
                int offeringTier = CommonUtils.GetObjectFromChancesInDictionary(chances);
                bonusObject.inventoryItemId = "offering_tier" + offeringTier;
                bonusObject.bonusNumber = 1;
                break;

            case BonusType.LegendaryObject:
                UpgradableObject legendaryObject = InventoryManager.Instance.GetRandomLegendaryItemDrop();
                if (legendaryObject != null)
                {
                    bonusObject.inventoryItemId = legendaryObject.ItemId;
                    bonusObject.bonusNumber = 1;
                }
                else
                {
                    bonusObject = GetRandomBonusObjectOfType(BonusType.Gold, chestType);
                }
                break;

            case BonusType.ProfilePortrait:
                ProfileAvatarManager avManager = GraphicsManager.Instance.avatars;
                List<ProfileAvatar> lockedLegendaryAvatars =
                    avManager.GetAvatarsForCategory(
                        ProfileAvatar.Category.LegendaryChest, lockedOnly: true);

                // With no locked legendary-chest avatar left, only a warning is logged and the
                // bonus keeps no id. NewLegendaryChest turns such rolls into Object before calling
                // here.
                if (lockedLegendaryAvatars.Count == 0) {
                    Debug.LogWarning("[BonusManager] Shouldn't reach this phase of generating" +
                                     " a ProfileAvatar if there's no avatars left to unlock.");
                }
                else {
                    var randomLockedAvatar =
                        lockedLegendaryAvatars[UnityEngine.Random.Range(0, lockedLegendaryAvatars.Count)];
                    bonusObject.inventoryItemId = randomLockedAvatar.id;
                }
                break;
            default:
                // Types with no case of their own get an amount of 1 and no item id.
                bonusObject.bonusNumber = 1;
                break;
        }
        return bonusObject;
    }

    // Generate a random Mystery chest.
    public Chest NewMysteryChest()
    {
        // Rolls three slots from mysteryChestItem_1 to mysteryChestItem_3. Invalid slots are
        // skipped, so a chest can hold fewer than three items. Artefacts become equipment until
        // the artefacts feature is unlocked.
        Chest chest = new Chest();
        for (int i = 1; i <= 3; ++i)
        {
            BonusType chestDrop = BonusType.Invalid;
            string chestItemKey = string.Format("mysteryChestItem_{0}", i);

            chestDrop = chestItemChances[chestItemKey].GetNextDrop();

            if (chestDrop == BonusType.Invalid)
                continue;

            if (chestDrop == BonusType.Artefact && !GameManager.Instance.IsFeatureUnlocked("artefacts"))
                chestDrop = BonusType.Object;

            BonusObject bonus = GetRandomBonusObjectOfType(chestDrop, BonusType.MysteryChest);
            chest.chestItems.Add(bonus);
        }
        return chest;
    }

    // Generate a random Legendary chest.
    public Chest NewLegendaryChest() {
        Chest chest = new Chest();

        // While the legendaryChest or offerings tutorial is current, the chest is scripted: a gem
        // stack or an offering, shards priced as an Uncommon or Epic blessing at the highest tier,
        // and a legendary item. tutorialCompleted is posted before the chest is returned.
        string currentTutorial = TutorialManager.Instance.GetCurrentTutorial();
        if (!String.IsNullOrEmpty(currentTutorial))
        {
            if (currentTutorial.Equals("legendaryChest"))
            {
                BonusObject bonus;

                bonus = GetRandomBonusObjectOfType(BonusType.Gem, BonusType.LegendaryChest);
                chest.chestItems.Add(bonus);

                int tierToShow = InventoryManager.Instance.GetMaxUnlockedTierEver();
                // The cast drops any fraction of the blessing shard price.
                int shardAmount = (int)BlessingManager.GetBlessingShardPrice(BlessingData.Type.Uncommon, tierToShow);
                bonus = GetRandomBonusObjectOfType(BonusType.Shards, BonusType.LegendaryChest);
                bonus.bonusNumber = shardAmount;
                chest.chestItems.Add(bonus);

                bonus = GetRandomBonusObjectOfType(BonusType.LegendaryObject, BonusType.LegendaryChest);
                chest.chestItems.Add(bonus);

                NotificationCenter.PostNotification("tutorialCompleted", currentTutorial);

                return chest;
            } else if (currentTutorial.Equals("offerings"))
            {
                BonusObject bonus;

                // Set bonus to catalyst.
                bonus = GetRandomBonusObjectOfType(BonusType.Offering, BonusType.LegendaryChest);
                int maxTier = InventoryManager.Instance.GetMaxUnlockedTierEver();
                // Replaces the rolled offering tier with the highest tier ever unlocked, so the
                // tutorial always shows that tier.
                bonus.inventoryItemId = "offering_tier" + maxTier;
                chest.chestItems.Add(bonus);

                int shardAmount = (int)BlessingManager.GetBlessingShardPrice(BlessingData.Type.Epic, maxTier);
                bonus = GetRandomBonusObjectOfType(BonusType.Shards, BonusType.LegendaryChest);
                bonus.bonusNumber = shardAmount;
                chest.chestItems.Add(bonus);

                bonus = GetRandomBonusObjectOfType(BonusType.LegendaryObject, BonusType.LegendaryChest);
                chest.chestItems.Add(bonus);

                NotificationCenter.PostNotification("tutorialCompleted", currentTutorial);

                return chest;
            }
        }

        // Regular rolls use the same three-slot, skip-on-Invalid and artefact-gating rules as the
        // mystery chest.
        for (int i = 1; i <= 3; ++i) {
            BonusType chestDrop = BonusType.Invalid;
            string chestItemKey = string.Format("legendaryChestItem_{0}", i);

            chestDrop = chestItemChances[chestItemKey].GetNextDrop();

            if (chestDrop == BonusType.Invalid)
                continue;

            if (chestDrop == BonusType.Artefact && !GameManager.Instance.IsFeatureUnlocked("artefacts"))
                chestDrop = BonusType.Object;

            // A portrait roll with no locked legendary-chest avatar left becomes equipment, so
            // GetRandomBonusObjectOfType never reaches its empty-list warning from here.
            if (chestDrop == BonusType.ProfilePortrait) {
                var avManager = GraphicsManager.Instance.avatars;
                List<ProfileAvatar> lockedLegendaryAvatars =
                    avManager.GetAvatarsForCategory(
                        ProfileAvatar.Category.LegendaryChest, lockedOnly: true);
                if (lockedLegendaryAvatars.Count == 0)
                    chestDrop = BonusType.Object;
            }

            BonusObject bonus = GetRandomBonusObjectOfType(chestDrop, BonusType.LegendaryChest);
            chest.chestItems.Add(bonus);
        }
        return chest;
    }

    // Generate a random Bounty chest.
    public Chest NewBountyChest()
    {
        // The index is incremented before the lookup, so with a counter of 0 the first chest reads
        // fixed entry 1. Indices without a fixed entry roll from bounty_item_1 to bounty_item_3.
        GameManager.Instance.bountyChestIndex++;
        Chest chest = new Chest();

        List<KeyValuePair<BonusType, object>> currentHardcodedChest = null;
        if (hardcodedBountyChests.ContainsKey(GameManager.Instance.bountyChestIndex)) {
            currentHardcodedChest = hardcodedBountyChests[GameManager.Instance.bountyChestIndex];
        }

        for (int i = 1; i <= 3; ++i)
        {
            BonusType chestDrop = BonusType.Invalid;
            // Handle hardcoded chests.
            if (currentHardcodedChest != null)
            {
                // A fixed Object or Gem slot is built directly from the stored value. Other fixed
                // types, such as Gold or Credits, continue to GetRandomBonusObjectOfType so their
                // amounts scale with the game, and an Invalid slot is skipped.
                var itemDescription = currentHardcodedChest[i - 1];
                chestDrop = itemDescription.Key;
                if (chestDrop == BonusType.Object || chestDrop == BonusType.Gem)
                {
                    BonusObject bonus = new BonusObject();
                    bonus.bonusType = chestDrop;
                    if (chestDrop == BonusType.Object)
                    {
                        string objectId = itemDescription.Value as string;
                        // The token dupeEquippedWeapon is replaced by the id of the currently
                        // equipped weapon.
                        if (objectId.Equals("dupeEquippedWeapon")) {
                            objectId = InventoryManager.Instance.currentWeapon.ItemId;
                        }
                        bonus.inventoryItemId = objectId;
                        bonus.bonusNumber = 1;
                    }
                    else
                    {
                        int gemLevel = 1;
                        // Fixed gems are always level 1, of the stored GemType.
                        GemType gemType = (GemType)itemDescription.Value;

                        string gemId = InventoryManager.Instance.GetGemIdForLevelAndType(gemLevel, gemType);
                        bonus.inventoryItemId = gemId;
                        bonus.bonusNumber = 1;
                    }

                    chest.chestItems.Add(bonus);
                    continue;
                }
            }
            else {
                string chestItemKey = string.Format("bounty_item_{0}", i);

                chestDrop = chestItemChances[chestItemKey].GetNextDrop();
            }

            if (chestDrop == BonusType.Invalid)
                continue;

            BonusObject bounty = GetRandomBonusObjectOfType(chestDrop, BonusType.BountyChest);
            chest.chestItems.Add(bounty);
        }

        return chest;
    }

    // Generate a free daily chest.
    public Chest NewFreeChest() {
        Chest chest = new Chest();

        for (int i = 1; i <= 3; ++i) {
            string chestItemKey = string.Format("free_item_{0}", i);

            BonusType chestDrop = chestItemChances[chestItemKey].GetNextDrop();

            // Gem rolls become gold when the player has no gems.
            if (chestDrop == BonusType.Gem)
            {
                if (!InventoryManager.Instance.HasGems())
                {
                    chestDrop = BonusType.Gold;
                }
            }

            if (chestDrop == BonusType.Invalid)
                continue;

            BonusObject bonus = GetRandomBonusObjectOfType(chestDrop, BonusType.FreeChest);

            chest.chestItems.Add(bonus);
        }

        // Opening resets the countdown. Clearing freeChestDate lets UpdateFreeChestTimers, called
        // right after, start a new wait of freeChestWaitTime from now, provided there is internet
        // and the clock is not tampered with.
        freeChestAvailable = false;
        freeChestDate = default(DateTime);

        UpdateFreeChestTimers();

        NotificationCenter.PostNotification("shopItemsChanged");

        return chest;
    }

    public Chest NewArenaChest(BonusType arenaChestTier)
    {
        // Incremented before the lookup, as with bounty chests, so each arena chest opened
        // advances the fixed-chest sequence.
        GameManager.Instance.arenaChestIndex++;

        Chest chest = new Chest();

        List<KeyValuePair<BonusType, object>> currentHardcodedChest = null;
        if (hardcodedArenaChests.ContainsKey(GameManager.Instance.arenaChestIndex))
        {
            currentHardcodedChest = hardcodedArenaChests[GameManager.Instance.arenaChestIndex];
        }

        // The tier label forms keys such as arenaSilverChestItem_2. Any other tier leaves the
        // label null, and string.Format renders null as empty, giving "arenaChestItem_2".
        string chestType = null;
        switch (arenaChestTier)
        {
            case BonusType.ArenaBronzeChest:
                chestType = "Bronze";
                break;
            case BonusType.ArenaSilverChest:
                chestType = "Silver";
                break;
            case BonusType.ArenaGoldChest:
                chestType = "Gold";
                if (InventoryManager.Instance.arenaGoldChestNumber > 0
                    && !Cheats.Instance.testRun)
                {
                    //reset chest tracker
                    InventoryScreen.Instance.updateTabNotificationsPending = true;
                }
                break;
            default:
                break;
        }

        for (int i = 1; i <= 3; ++i)
        {
            BonusType chestDrop = BonusType.Invalid;
            // Handle hardcoded chests.
            if (currentHardcodedChest != null)
            {
                var itemDescription = currentHardcodedChest[i - 1];
                chestDrop = itemDescription.Key;
                // In a fixed arena chest only Artefact slots use the stored id. Other fixed types
                // roll normally for arenaChestTier, and Invalid slots are skipped.
                if (chestDrop == BonusType.Artefact)
                {
                    BonusObject bonus = new BonusObject();
                    bonus.bonusType = chestDrop;
                    string artefactId = itemDescription.Value as string;
                    bonus.inventoryItemId = artefactId;
                    bonus.bonusNumber = 1;
                    chest.chestItems.Add(bonus);
                    continue;
                }
            }
            else
            {
                string chestItemKey = string.Format("arena{0}ChestItem_{1}", chestType, i);

                chestDrop = chestItemChances[chestItemKey].GetNextDrop();
            }

            if (chestDrop == BonusType.Invalid)
                continue;

            BonusObject chestBonus = GetRandomBonusObjectOfType(chestDrop, arenaChestTier);
            chest.chestItems.Add(chestBonus);
        }

        return chest;
    }

    /// <summary>
    /// Rolls chest gold and uses up one held gold chest if there is any; the count never goes below
    /// zero here.
    /// </summary>
    public BonusObject NewGoldChest()
    {
        BonusObject goldBonus = GetRandomBonusObjectOfType(BonusType.Gold, BonusType.GoldChest);

        if (InventoryManager.Instance.goldChestNumber > 0)
            InventoryManager.Instance.goldChestNumber--;

        return goldBonus;
    }

    public void Update(float delta)
    {
        // Called every frame: advances the free chest countdown, then expires timed bonuses, which
        // also ticks the daily ad timers.
        UpdateFreeChestTimers();
        UpdateTimedBonuses();
    }

    private void UpdateFreeChestTimers()
    {
        // Without internet, or with a tampered clock, the countdown neither starts nor completes.
        if (!NetworkWatcher.Instance.hasInternet
            || NetworkWatcher.Instance.IsTimeTampered())
        {
            // Internet or time issue: bail, no need to update timers,
            // we're anyway not showing them on UI.
            return;
        }

        if (!freeChestAvailable)
        {
            // A default date means no countdown yet, so one starts and nothing else is checked
            // this call.
            if (freeChestDate.CompareTo(default(DateTime)) == 0)
            {
                // Begin the timer.
                freeChestDate = DateTime.Now + freeChestWaitTime;
                NotificationsManager.Instance.RefreshFreeChestNotification();
                return;
            }

            // freeChestDate is kept once it passes, so no new countdown starts until NewFreeChest
            // clears it.
            if (freeChestDate.CompareTo(DateTime.Now) < 0)
            {
                // 'Can now' open a free chest.
                freeChestAvailable = true;

                // Notify the shop screen to refresh item states.
                NotificationCenter.PostNotification("shopItemsChanged");
            }
        }
    }

    public void UpdateTimedBonuses()
    {
        // Expired keys are gathered first and removed afterwards, because removing from a
        // Dictionary while enumerating it throws. A single timedBoostChanged notification covers
        // every expiry found in one pass.
        List<BonusType> expiredBonuses = new List<BonusType>();
        bool atLeastOneExpired = false;
        foreach (KeyValuePair<BonusType, DateTime> timePair in timedBonusExpiryDates)
        {
            if (timePair.Value < System.DateTime.Now)
            {
                expiredBonuses.Add(timePair.Key);
                atLeastOneExpired = true;
            }
        }

        // Expire bonuses.
        foreach (BonusType expiredBonus in expiredBonuses)
        {
            Debug.Log(string.Format("Timed bonus expired:{0}", expiredBonus.ToString()));
            timedBonusExpiryDates.Remove(expiredBonus);
        }

        if (atLeastOneExpired)
        {
            NotificationCenter.PostNotification("timedBoostChanged");
        }

        // Update daily ads timers.
        DailyAdsManager.Instance.UpdateTimers();
    }

    public System.DateTime GetExpirationTime(BonusType type)
    {
        // MinValue stands for no timer, and it always compares as earlier than now.
        if (timedBonusExpiryDates == null)
            return System.DateTime.MinValue;

        if (timedBonusExpiryDates.ContainsKey(type))
            return timedBonusExpiryDates[type];

        return System.DateTime.MinValue;
    }

    public bool IsTimedBonusActive(BonusType type)
    {
        // A tampered clock disables every timed bonus, whatever expiry is stored.
        if (NetworkWatcher.Instance.IsTimeTampered())
        {
            // Ignore this -- time issue.
            return false;
        }
        return GetExpirationTime(type) > System.DateTime.Now;
    }

    /// <summary>
    /// Used by other managers. Used during load and when the bonus is collected to
    /// set a start location for the collect animation.
    /// </summary>
    public void SetCollectPoint(Vector2 point, BonusType bonusType, int objectType)
    {
        // Instant ability types share the point of their charge type. Object, LegendaryObject and
        // Gem keep a nested map keyed by objectType, because one type has several targets. Every
        // other type stores a single boxed Vector2.
        if (bonusCollectPoints == null)
            bonusCollectPoints = new Dictionary<BonusType, object>();

        // Use charge instead of instant bonus for instant bonuses.
        if (bonusType == BonusType.ExtraDPT) {
            bonusType = BonusType.ExtraDPTCharge;
        } else if (bonusType == BonusType.ExtraCC) {
            bonusType = BonusType.ExtraCCCharge;
        } else if (bonusType == BonusType.AutoFire) {
            bonusType = BonusType.AutoFireCharge;
        } else if (bonusType == BonusType.Shield) {
            bonusType = BonusType.ShieldCharge;
        }

        if (bonusType == BonusType.Object || bonusType == BonusType.LegendaryObject || bonusType == BonusType.Gem) {
            if (!bonusCollectPoints.ContainsKey(bonusType)) {
                bonusCollectPoints[bonusType] = new Dictionary<int, Vector2>();
            }
            ((Dictionary<int, Vector2>)bonusCollectPoints[bonusType])[objectType] = point;
        } else {
            bonusCollectPoints[bonusType] = point;
        }
    }

    /// <summary>
    /// Used by the BonusGraphicalObject when it wants to animate to starting position.
    /// </summary>
    public Vector2 GetCollectPoint(BonusType bonusType, int objectType)
    {
        Vector2 position = new Vector2(0, 0);

        // Before any SetCollectPoint call, every lookup returns the origin.
        if (bonusCollectPoints == null)
            return position;

        // BonusType charge is kept as the object type for points.
        if (bonusType == BonusType.ExtraDPT) {
            bonusType = BonusType.ExtraDPTCharge;
        } else if (bonusType == BonusType.ExtraCC) {
            bonusType = BonusType.ExtraCCCharge;
        } else if (bonusType == BonusType.AutoFire) {
            bonusType = BonusType.AutoFireCharge;
        } else if (bonusType == BonusType.Shield) {
            bonusType = BonusType.ShieldCharge;
        }

        // Types without a point of their own use the Gold point, so a Gold point must be set
        // before an unregistered type is looked up. For the nested types, the requested objectType
        // must also have been set.
        if (!bonusCollectPoints.ContainsKey(bonusType))
            bonusType = BonusType.Gold;

        if (bonusType == BonusType.Object || bonusType == BonusType.LegendaryObject || bonusType == BonusType.Gem) {
            position = ((Dictionary<int, Vector2>)bonusCollectPoints[bonusType])[objectType];
        } else {
            position = (Vector2)bonusCollectPoints[bonusType];
        }
        return position;
    }

    public void SetForcedTierForNextObject(int tier, ItemType type)
    {
        // A pending forced tier wins, and later requests are dropped until an Object roll consumes
        // it.
        if (forcedTierForNextObject > 0)
            return;
        forcedTierForNextObject = tier;
        forceObjectType = type;
    }

    public void GuaranteeLegendary(int nbRolls)
    {
        // Tries the three legendary chest slots in order and stops at the first DropItem that
        // accepts the guarantee for nbRolls.
        for (int i = 1; i <= 3; ++i)
        {
            var chestItemKey = string.Format("legendaryChestItem_{0}", i);
            if (chestItemChances[chestItemKey].GuaranteeBonus(BonusType.LegendaryObject, nbRolls))
                return;
        }
    }

    public static bool IsTimedBonus(BonusType bType)
    {
        // GoldBoost, GoldBoost4 and AutoTapBoost are also reported as timed, yet Collect hands
        // them to InventoryManager instead of timedBonusExpiryDates, so a true result does not
        // mean an expiry entry exists here.
        if (bType == BonusType.GoldBoost
            || bType == BonusType.GoldBoost4
            || bType == BonusType.AutoTapBoost
            || bType == BonusType.GoldBoostTimed
            || bType == BonusType.WeaponDamageTimed
            || bType == BonusType.LifeBoostTimed
            || bType == BonusType.MinionSpeedTimed
            || bType == BonusType.MonsterLifeTimed
            || bType == BonusType.MinionDamageTimed
            || bType == BonusType.MonsterGoldTimed)
            return true;

        return false;
    }
}
