/*
 * Converts gameplay, economy, guild and screen moments into analytics calls. Most public senders
 * read live values from manager singletons such as GameManager, InventoryManager,
 * MultiplayerManager, GuildManager and ChallengeManager. They then format GameAnalytics event
 * strings and, for many events, a nested DravaRio payload. The payload blocks come from a handful
 * of Get...JSON builders that make new dictionaries from current state on every call, so a payload
 * describes the game at the moment its sender runs. DravaRio custom events are routed through
 * SendTPCustomEvent, while currency, progression, ad, store and connect events call the SDK's
 * dedicated tracking methods directly. The class itself holds only the lazily built instance and
 * the last reported boss hunt id.
 */
using Facebook.Unity;
using GameAnalyticsSDK;
using System;
using System.Collections.Generic;
using DravaRio;
using UnityEngine;

/// <summary>
/// Builds analytics payloads from live manager state and sends them to GameAnalytics, DravaRio
/// and the Facebook SDK. Most senders return early when Cheats.Instance.testRun is set, so a test
/// run produces no reports from them.
/// </summary>
public class AnalyticsManager
{
    /// <summary>
    /// Created on first read of Instance and cleared by ResetInstance. Because the constructor is
    /// private, the Instance getter is the only way to obtain an object.
    /// </summary>
    private static AnalyticsManager _instance;

    /// <summary>
    /// Id of the boss hunt most recently reported by SendGuildHuntResultEvent, used to drop a
    /// repeat report. Only one id is held, so reporting hunts A, then B, then A again sends A
    /// twice, while A followed directly by A sends it once. The field is public, so other code can
    /// read or overwrite it and change that behaviour.
    /// </summary>
    public string bossHuntIdSent;

    /// <summary>
    /// Empty private constructor: every field starts at its default, so bossHuntIdSent begins as
    /// null and the first hunt result is always sent.
    /// </summary>
    private AnalyticsManager()
	{
	}

	public static AnalyticsManager Instance
	{
		get
		{
			// A new object is built on the first access and on the first access after
			// ResetInstance; later reads return the same object.
			if (_instance == null)
			{
				_instance = new AnalyticsManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Drops the shared object so the next Instance read builds a new one. That also forgets
    /// bossHuntIdSent, so the most recent hunt result can be reported again afterwards.
    /// </summary>
    public static void ResetInstance()
    {
        _instance = null;
    }

    /// <summary>
    /// Pushes the player snapshot to DravaRio as string properties. If totalCredits has a
    /// fraction, the cast to long drops it, so 1234.9 is sent as "1234".
    /// </summary>
    public void UpdatePlayerProperties()
    {
        // Every value is turned into a string because SetPlayerCustomProperties takes a
        // string-to-string dictionary. arena_world is the zero-based highest unlocked tier index
        // plus one, so index 0 is sent as "1". max_level converts the highest bounty level reached
        // into its display form, while level is the current display level.
        Dictionary<string, string> customProperties = new Dictionary<string, string>
        {
            { "hc_balance", ((long)InventoryManager.Instance.totalCredits).ToString() },
            { "sc_balance", InventoryManager.Instance.totalGold.ToString() },
            { "max_level", GameManager.Instance.GetDisplayLevelForBountyLevel(GameManager.Instance.maxBountyLevelReached).ToString() },
            { "level", GameManager.Instance.DisplayLevel.ToString() },
            { "stage", GameManager.Instance.evolutionStage.ToString() },
            { "arena_world", (MultiplayerManager.Instance.GetMaxUnlockedArenaTierIndex() + 1).ToString() },
            { "trophy", MultiplayerManager.Instance.arenaPoints.ToString() },
            { "energy", InventoryManager.Instance.TotalEnergy.ToString() },
            { "vip", VipManager.Instance.currentVipPoints.ToString() },
            { "shards", InventoryManager.Instance.TotalShards.ToString() }
        };

        DravaRioSDK.SetPlayerCustomProperties(customProperties);

        // The loop only builds the debug text, for example "[ hc_balance:1234 ][ sc_balance:50 ]",
        // and it runs after the SDK call, so the log lists exactly the dictionary that was passed.
        string props = String.Empty;
        foreach (KeyValuePair<string, string> item in customProperties)
        {
            props += String.Format("[ {0}:{1} ]", item.Key, item.Value);
        }

        Debug.Log(String.Format("AnalyticsManager DravaRioSDK UpdatePlayerProperties: {0}", props));
    }

    /// <summary>
    /// Builds the player_stats block that most DravaRio payloads in this class embed. Unlike
    /// UpdatePlayerProperties, most values keep their numeric types; trophy is the exception and is
    /// sent as a string. A new dictionary is made on every call, so a caller can add to or hold on
    /// to the result without touching later snapshots.
    /// </summary>
    public System.Object GetPlayerStatsJSON()
    {
        // skill_points reads indexes 0, 1 and 2 of skillPointsAssigned, so that collection needs
        // at least three entries, and it appends the unassigned skillPoints as a fourth value.
        // boosts is copied into an array at this moment.
        Dictionary<string, System.Object> customData = new Dictionary<string, System.Object>
        {
            { "hc_balance", (long)InventoryManager.Instance.totalCredits },
            { "max_level", GameManager.Instance.GetDisplayLevelForBountyLevel(GameManager.Instance.maxBountyLevelReached) },
            { "level", GameManager.Instance.DisplayLevel },
            { "stage", GameManager.Instance.evolutionStage },
            { "arena_world",  MultiplayerManager.Instance.GetMaxUnlockedArenaTierIndex() + 1 },
            { "skill_points", new List<int>
                {
                    InventoryManager.Instance.skillPointsAssigned[0], 
                    InventoryManager.Instance.skillPointsAssigned[1], 
                    InventoryManager.Instance.skillPointsAssigned[2], 
                    InventoryManager.Instance.skillPoints
                }
            },
            { "trophy", MultiplayerManager.Instance.arenaPoints.ToString() },
            { "energy", (long)InventoryManager.Instance.TotalEnergy },
            { "vip", VipManager.Instance.currentVipPoints },
            { "shards", (long)InventoryManager.Instance.TotalShards },
            { "boosts", InventoryManager.Instance.GetActiveBoosts().ToArray() }
        };

        // The event fields are filled only when a current event exists and its status is Active.
        // With no event, or an event in any other state, all three keys still exist with empty
        // strings, so the payload keeps the same keys. cup_balance therefore holds the player's
        // score in one case and an empty string in the other.
        if (GameEventsManager.Instance.currentEvent != null && GameEventsManager.Instance.currentEvent.status == GameEvent.Status.Active)
        {
            customData["lte_id"] = GameEventsManager.Instance.currentEvent.id;
            customData["lte_name"] = GameEventsManager.Instance.currentEvent.GetEventName();
            customData["cup_balance"] = GameEventsManager.Instance.currentEvent.GetPlayerScore();
        }
        else
        {
            customData["lte_id"] = String.Empty;
            customData["lte_name"] = String.Empty;
            customData["cup_balance"] = String.Empty;
        }

        // The guild id comes from lastGuildId rather than activeGuild and gets a "G" prefix, so
        // "42" becomes "G42". A null or empty id gives an empty string instead.
        if (!string.IsNullOrEmpty(GuildManager.Instance.lastGuildId))
        {
            customData["guild_id"] = "G" + GuildManager.Instance.lastGuildId;
        }
        else
        {
            customData["guild_id"] = String.Empty;
        }

        return customData;
    }

    /// <summary>
    /// Snapshot of the active guild for the guild_stats block. With no active guild it returns an
    /// empty string instead of a dictionary, so payloads that add guild_stats still carry the key,
    /// holding "".
    /// </summary>
    public System.Object GetGuildStatsJSON()
    {
        if (GuildManager.Instance.activeGuild == null)
            return String.Empty;

        Guild guild = GuildManager.Instance.activeGuild;
        string leaderID = String.Empty;
        // If GetLeader finds no leader, leaderID stays an empty string rather than null.
        GuildMember leader = guild.GetLeader();
        if (leader != null)
        {
            leaderID = leader.userID;
        }
        // Any privacy value other than Open is reported as "Closed".
        string privacy = "Open";
        if (guild.privacy != Guild.Privacy.Open)
        {
            privacy = "Closed";
        }

        // Two keys, "local rank" and "world rank", contain a space, unlike the other keys;
        // anything reading this payload has to use those exact names. guild_id carries the same
        // "G" prefix as in player_stats.
        Dictionary<string, System.Object> customData = new Dictionary<string, System.Object>
        {
            { "guild_id", "G" + guild.id },
            { "leader", leaderID },
            { "mem_count", guild.memberCount },
            { "entry_pwr", guild.levelRequirement },
            { "privacy", privacy },
            { "guild_pwr", guild.totalPower },
            { "local rank", guild.localRank },
            { "world rank", guild.globalRank },
            { "hunts_won", guild.bossHuntsWon }
        };
        // The three multipliers are read by ItemType key only when guildBonuses is set; a null
        // bonus set reports 0 for each, so dmg_x, life_x and minion_x are present in both cases.
        if (guild.guildBonuses != null)
        {
            customData["dmg_x"] = guild.guildBonuses[ItemType.Weapon];
            customData["life_x"] = guild.guildBonuses[ItemType.Armor];
            customData["minion_x"] = guild.guildBonuses[ItemType.Robot];
        }
        else
        {
            customData["dmg_x"] = 0;
            customData["life_x"] = 0;
            customData["minion_x"] = 0;
        }
        return customData;
    }

    /// <summary>
    /// Summarizes owned gems by kind and level. Special gems are "blue" and every other type "red",
    /// with the level appended, so a Special gem at level 3 becomes "blue_3". Each entry holds the
    /// unequipped stack size and the equipped count. Two gems of the same kind and level share a
    /// key, so the later one in the list replaces the earlier entry. An empty gem list gives an
    /// empty dictionary.
    /// </summary>
    public System.Object GetGemWalletJSON()
    {
        Dictionary<string, System.Object> gemWalletData = new Dictionary<string, System.Object>();
        foreach (Gem gem in InventoryManager.Instance.gems)
        {
            string gemId = "red";
            if (gem.gemType == GemType.Special)
                gemId = "blue";
            gemId = gemId + "_" + gem.level.ToString();

            gemWalletData[gemId] = new Dictionary<string, System.Object>
            {
                { "unequipped", gem.stackSize },
                { "equipped", gem.equippedGemsNumber }
            };
        }
        return gemWalletData;
    }

    /// <summary>
    /// Describes the three equipped item slots, keyed as weapon, armor and minion. For each slot it
    /// records the item id, rarity, blessing fields and three gem sockets. It uses empty strings
    /// when there is no blessing or gem, so each slot carries the same set of keys.
    /// </summary>
    public System.Object GetEquipmentJSON()
    {
        Dictionary<string, System.Object> equipmentData = new Dictionary<string, System.Object>();

        // Casts 0, 1 and 2 to ItemType and names them in the switch. A value that matches none of
        // the three cases leaves itemName empty, so that slot's keys would begin with "_".
        for (int i = 0; i < 3; ++i)
        {
            ItemType itemType = (ItemType)i;
            string itemName = String.Empty;
            switch (itemType)
            {
                case ItemType.Weapon:
                    itemName = "weapon";
                    break;
                case ItemType.Armor:
                    itemName = "armor";
                    break;
                case ItemType.Robot:
                    itemName = "minion";
                    break;
            }

            // currentObject is dereferenced without a null check, so each of the three types has
            // to have a current object when this runs.
            UpgradableObject currentObject = InventoryManager.Instance.GetCurrentObjectOfType(itemType);

            equipmentData[itemName] = currentObject.ItemId;
            // Rarity has two values: "legendary" when isLegendary is set and "common" otherwise.
            if (currentObject.isLegendary)
                equipmentData[itemName + "_rarity"] = "legendary";
            else
                equipmentData[itemName + "_rarity"] = "common";

            if (currentObject.blessing != null)
            {
                equipmentData[itemName + "_buff"] = currentObject.blessing.id;

                // Blessing rarity maps Epic and Legendary to their names and every other type to
                // "common". SendBlessingRollEvent uses the same mapping.
                String buffLevel = "common";
                if (currentObject.blessing.type == BlessingData.Type.Epic)
                    buffLevel = "epic";
                else if (currentObject.blessing.type == BlessingData.Type.Legendary)
                    buffLevel = "legendary";
                equipmentData[itemName + "_buff_rarity"] = buffLevel;

                // Permanent blessings are reported with "global" scope and the rest with
                // "equipped" scope, matching the action values in SendBlessingRollEvent.
                if (currentObject.blessing.data.permanent)
                    equipmentData[itemName + "_buff_scope"] = "global";
                else
                    equipmentData[itemName + "_buff_scope"] = "equipped";

                equipmentData[itemName + "_buff_value"] = currentObject.blessing.Value;
            }
            else
            {
                equipmentData[itemName + "_buff"] = string.Empty;
                equipmentData[itemName + "_buff_rarity"] = string.Empty;
                equipmentData[itemName + "_buff_value"] = string.Empty;
                equipmentData[itemName + "_buff_scope"] = string.Empty;
            }

            Dictionary<string, System.Object> gemData = new Dictionary<string, System.Object>();

            // Reads sockets 0 to 2, so gems must have at least three slots. An empty socket gives
            // "", and a filled one gets the same colour_level id as GetGemWalletJSON, for example
            // {"gem0":"red_2","gem1":"","gem2":"blue_1"}.
            for (int j = 0; j < 3; ++j)
            {
                if (currentObject.gems[j] != null)
                {
                    string gemId = "red";
                    if (currentObject.gems[j].gemType == GemType.Special)
                        gemId = "blue";
                    gemId = gemId + "_" + currentObject.gems[j].level.ToString();

                    gemData["gem" + j] =  gemId;
                }
                else
                {
                    gemData["gem" + j] = string.Empty;
                }
            }

            equipmentData[itemName + "_gems"] = gemData;
        }

        return equipmentData;
    }

    /// <summary>
    /// Sets the ad_watched player property to "true". This method has no test-run check, and
    /// nothing in this class sets the property back.
    /// </summary>
    public void UpdateAdWatchedProperty()
    {
        DravaRioSDK.SetPlayerCustomProperty("ad_watched", "true");
        Debug.Log("AnalyticsManager DravaRioSDK UpdateAdWatchedProperty: true");
    }

    /// <summary>
    /// Starts a GameAnalytics progression with the stage as the first tier and the zero-padded
    /// bounty as the second. Stage 2 and bounty 37 give "Stage 2" and "Bounty 0037". The D4 format
    /// pads to at least four digits, so 12345 stays "Bounty 12345".
    /// </summary>
    public void SendLevelStartEvent()
    {
        if (Cheats.Instance.testRun)
            return;

        string bounty = String.Format("Bounty {0:D4}", GameManager.Instance.BountyLevel);
        string stage = String.Format("Stage {0}", GameManager.Instance.evolutionStage);

        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, stage, bounty);
        Debug.Log(String.Format("AnalyticsManager GameAnalytics GAProgressionStatus.Start {0}:{1}", stage, bounty));
    }

    /// <summary>
    /// The tier strings are rebuilt from current GameManager state, so they match the start event
    /// only if BountyLevel and evolutionStage have not changed since SendLevelStartEvent ran.
    /// </summary>
    public void SendLevelCompletedEvent()
    {
        if (Cheats.Instance.testRun)
            return;

        string bounty = String.Format("Bounty {0:D4}", GameManager.Instance.BountyLevel);
        string stage = String.Format("Stage {0}", GameManager.Instance.evolutionStage);

        // Completion goes to both services. The DravaRio checkpoint joins the two tiers, for
        // example "Stage 2:Bounty 0037".
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, stage, bounty);
        Debug.Log(String.Format("AnalyticsManager GameAnalytics GAProgressionStatus.Complete {0}:{1}", stage, bounty));

        string checkpointName = String.Format("{0}:{1}", stage, bounty);
        DravaRioSDK.Instance.TrackGameProgression(checkpointName, null, true);
        Debug.Log(String.Format("AnalyticsManager DravaRioSDK TrackGameProgression {0}", checkpointName));
    }

    /// <summary>
    /// Failure uses the caller's levelNumber rather than GameManager state, and it reports only a
    /// bounty tier with no stage tier. monsterIndex is passed as the event score, so level 37 and
    /// monster 4 give "Bounty 0037" with score 4.
    /// </summary>
    public void SendLevelFailedEvent(int levelNumber, int monsterIndex)
    {
        if (Cheats.Instance.testRun)
            return;

        string bounty = String.Format("Bounty {0:D4}", levelNumber);

        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Fail, bounty, monsterIndex);
        Debug.Log(String.Format("AnalyticsManager GameAnalytics GAProgressionStatus.Fail {0} monster {1}", bounty, monsterIndex));
    }

    /// <summary>
    /// The GameAnalytics design event "intro:&lt;introStep&gt;" is sent for every step. On the
    /// DravaRio side, step 0 is reported as FTUE completion, and any other value, negative ones
    /// included, is reported as an FTUE step with version 1. A caller therefore marks the end of
    /// the tutorial by passing 0, not the last step number.
    /// </summary>
    public void SendIntroEvent(string introStep, int step)
    {
        if (Cheats.Instance.testRun)
            return;

        string introStr = String.Format("intro:{0}", introStep);
        GameAnalytics.NewDesignEvent(introStr);
        Debug.Log(String.Format("AnalyticsManager GameAnalytics SendIntroEvent {0} ", introStr));

        if (step == 0)
        {
            DravaRioSDK.Instance.TrackFtueCompleted(null, true);
            Debug.Log("AnalyticsManager DravaRioSDK TrackFtueCompleted");
        }
        else
        {
            DravaRioSDK.Instance.TrackFtueStep(introStep, step, 1, null, true);
            Debug.Log(String.Format("AnalyticsManager DravaRioSDK TrackFtueStep {0} step {1} version 1",introStep, step));
        }
    }

    /// <summary>
    /// Picks an ad label. Location "guild" takes priority and gives "guild_accelerate" without
    /// reading bonusObject. Otherwise Gold and GoldBig share "gold", Credits and Shards have fixed
    /// labels, and every other type uses BonusManager's name. location must be non-null because
    /// Equals is called on it.
    /// </summary>
    public void SendAdShownEvent(BonusObject bonusObject, string location, bool accepted)
    {
        if (Cheats.Instance.testRun)
            return;

        string adString = null;

        if (location.Equals("guild"))
        {
            adString = "guild_accelerate";
        }
        else
        {
            switch (bonusObject.bonusType)
            {
                case BonusType.Gold:
                case BonusType.GoldBig:
                    adString = "gold";
                    break;
                case BonusType.Credits:
                    adString = "credits";
                    break;
                case BonusType.Shards:
                    adString = "shards";
                    break;
                default:
                    adString = BonusManager.Instance.BonusStringFromBonusType(bonusObject.bonusType);
                    break;
            }
        }
        
        // For example, a gold ad at location "shop" gives "ads:shown:gold:shop" with value 1 when
        // accepted and 0 when declined. Declined views are reported only here.
        string eventStr = String.Format("ads:shown:{0}:{1}", adString, location);
        GameAnalytics.NewDesignEvent(eventStr, accepted ? 1 : 0);
        Debug.Log(String.Format("AnalyticsManager GameAnalytics SendAdShownEvent {0} accepted {1}", eventStr, (accepted ? 1 : 0)));

        // A Facebook content-view event is logged only for accepted ads, with the ad location as
        // the content id.
        if (accepted)
        {
            Dictionary<string, System.Object> parameters = new Dictionary<string, System.Object>();
            parameters["fb_content_type"] = "ad_view";
            parameters["fb_content_id"] = location;
            FB.LogAppEvent("fb_mobile_content_view", null, parameters);
        }
    }

    /// <summary>
    /// Reports a store purchase to GameAnalytics as a Google Play business event. Purchases on
    /// DravaRio test devices are skipped.
    /// </summary>
    public void SendPurchaseEvent(StoreProduct product, string receipt, string transactionID)
    {
        // Checked in order: a test run first, then a DravaRio test device. Either one ends the
        // method before the receipt is read.
        if (Cheats.Instance.testRun)
            return;

        if (DravaRioSDK.Instance.IsTestDevice)
            return;

        try
        {
            // The receipt is JSON whose "Payload" field is itself a JSON string holding
            // "signature" and "json", so both layers are parsed before the values are used. A
            // missing key, or a value that is not an object or string, ends in an exception that
            // the catch below handles.
            Dictionary<string, System.Object> wrapper = Json.Deserialize(receipt) as Dictionary<string, System.Object>;
            string payload = wrapper["Payload"] as string;
            Dictionary<string, System.Object> details = Json.Deserialize(payload) as Dictionary<string, System.Object>;
            string signature = details["signature"] as string;
            string json = details["json"] as string;
            // The price is converted to whole cents by a truncating cast, so 4.5 becomes 450 and
            // any fraction of a cent is dropped.
            int priceCents = (int)(product.price * 100);
            GameAnalytics.NewBusinessEventGooglePlay(product.currency, priceCents, "CreditsPack", product.id, "Store", json, signature);
            Debug.Log(String.Format("AnalyticsManager GameAnalytics NewBusinessEventGooglePlay currency: {0}, price: {1}, product.id: {2}", product.currency, product.price, product.id));
        }
        catch (Exception e)
        {
            // On any exception the raw receipt and the message are logged and no business event is
            // sent; the exception does not reach the caller.
            Debug.Log("Error deserializing json: " + receipt + "\nException: " + e.Message);
        }
    }

    /// <summary>
    /// Skipped on test runs and when StoreManager's funnyPlayer flag is set. The energy reward,
    /// credits spend, energy spend, offer and upgrade senders check the same two flags.
    /// </summary>
    public void SendCreditsRewardEvent(int amount, string rewardType)
    {
        if (Cheats.Instance.testRun)
            return;

        if (StoreManager.Instance.funnyPlayer)
            return;

        // Credits count as a GameAnalytics source with the "reward" item type. For DravaRio
        // they are a hard-currency change.
        GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "credits", amount, "reward", rewardType);
        Debug.Log(String.Format("AnalyticsManager GameAnalytics NewResourceEvent credits amount {0} rewardType {1}", amount, rewardType));

        List<EconomyWrapper> econChanges = new List<EconomyWrapper>();
        econChanges.Add(EconomyWrapper.CreateHardCurrency("credits", amount));

        // The three snapshot blocks are built at send time. guild_stats holds "" when no guild is
        // active.
        Dictionary<string, object> customData = new Dictionary<string, object>
        {
            { "player_stats", GetPlayerStatsJSON() },
            { "player_gem_wallet", GetGemWalletJSON() },
            { "guild_stats", GetGuildStatsJSON() }
        };

        // The DravaRio reason is rewardType. Item id, item amount and location are left empty or
        // zero.
        DravaRioSDK.Instance.TrackGameCurrencyChange(rewardType, econChanges, string.Empty, 0, string.Empty, customData);
        Debug.Log(String.Format("AnalyticsManager DravaRioSDK TrackGameCurrencyChange credits won amount {0}", amount));
    }

    /// <summary>
    /// Same flow as SendCreditsRewardEvent for energy: a GameAnalytics source with item type
    /// "reward", then a DravaRio currency change with the same three snapshot blocks.
    /// </summary>
    public void SendEnergyRewardEvent(int amount, string rewardType)
    {
        if (Cheats.Instance.testRun)
            return;

        if (StoreManager.Instance.funnyPlayer)
            return;

        GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "energy", amount, "reward", rewardType);
        Debug.Log(String.Format("AnalyticsManager GameAnalytics NewResourceEvent energy amount {0} rewardType {1}", amount, rewardType));

        List<EconomyWrapper> econChanges = new List<EconomyWrapper>();
        // Energy is reported to DravaRio as soft currency, not hard currency.
        econChanges.Add(EconomyWrapper.CreateSoftCurrency("energy", amount));

        Dictionary<string, object> customData = new Dictionary<string, object>
        {
            { "player_stats", GetPlayerStatsJSON() },
            { "player_gem_wallet", GetGemWalletJSON() },
            { "guild_stats", GetGuildStatsJSON() }
        };

        DravaRioSDK.Instance.TrackGameCurrencyChange(rewardType, econChanges, string.Empty, 0, string.Empty, customData);
        Debug.Log(String.Format("AnalyticsManager DravaRioSDK TrackGameCurrencyChange energy won amount {0}", amount));
    }

    /// <summary>
    /// Reports a claimed reward to DravaRio as one item named by BonusManager with
    /// rewardBonusNumber units. This sender checks only funnyPlayer and calls TrackClaimedReward
    /// directly rather than through SendTPCustomEvent.
    /// </summary>
    public void SendRewardClaimedEvent(BonusType rewardBonusType, long rewardBonusNumber, string rewardType, string rewardId)
    {
        if (StoreManager.Instance.funnyPlayer)
            return;

        List<EconomyWrapper> econChanges = new List<EconomyWrapper>();
        econChanges.Add(EconomyWrapper.CreateItem(BonusManager.Instance.BonusStringFromBonusType(rewardBonusType), rewardBonusNumber));

        Dictionary<string, object> customData = new Dictionary<string, object>
        {
            { "player_stats", GetPlayerStatsJSON() },
            { "player_gem_wallet", GetGemWalletJSON() },
            { "guild_stats", GetGuildStatsJSON() }
        };

        DravaRioSDK.Instance.TrackClaimedReward(rewardType, rewardId, econChanges, 0, customData, true);
    }

    /// <summary>
    /// Purchased credits are recorded only as a GameAnalytics source with item type "purchase" and
    /// purchaseId as the item id; no DravaRio currency change is sent from here.
    /// </summary>
    public void SendCreditsPurchaseEvent(int amount, string purchaseId)
    {
        if (Cheats.Instance.testRun)
            return;

        if (StoreManager.Instance.funnyPlayer)
            return;

        GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "credits", amount, "purchase", purchaseId);
        Debug.Log(String.Format("AnalyticsManager GameAnalytics NewResourceEvent credits amount {0} purchaseType {1}", amount, purchaseId));
    }

    /// <summary>
    /// Records credits spent on an item. itemAmount defaults to 1 and energy to 0, and the energy
    /// received in the same spend is added as a soft-currency entry only when it is positive.
    /// </summary>
    public void SendCreditsSpendEvent(long price, string itemType, string itemId, string location,
        int itemAmount = 1, long energy = 0)
    {
        if (Cheats.Instance.testRun)
            return;

        if (StoreManager.Instance.funnyPlayer)
            return;

        // A spend is a GameAnalytics sink of the positive price. DravaRio gets the negative
        // value, so a price of 50 is recorded as -50.
        GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "credits", price, itemType, itemId);
        Debug.Log(String.Format("AnalyticsManager GameAnalytics NewResourceEvent credits spend amount {0} itemType {1} itemId {2}", price, itemType, itemId));

        // Change list order is credits (negative), then optional energy, then the item. Price 50,
        // energy 10, itemId "x" and amount 2 give credits -50, energy +10 and x ×2.
        List<EconomyWrapper> econChanges = new List<EconomyWrapper>();
        econChanges.Add(EconomyWrapper.CreateHardCurrency("credits", -price));
        if (energy > 0)
        {
            econChanges.Add(EconomyWrapper.CreateSoftCurrency("energy", energy));
        }
        econChanges.Add(EconomyWrapper.CreateItem(itemId, itemAmount));

        Dictionary<string, object> customData = new Dictionary<string, object>
        {
            { "player_stats", GetPlayerStatsJSON() },
            { "player_gem_wallet", GetGemWalletJSON() },
            { "guild_stats", GetGuildStatsJSON() }
        };

        // For itemType "fight_now" the itemId is also stored under guild_fight_id, the key
        // SendGuildFightResultEvent fills. itemType must be non-null because Equals is called on
        // it.
        if (itemType.Equals("fight_now"))
        {
            customData.Add("guild_fight_id", itemId);
        }

        // Unlike the reward senders, this call fills the item id, amount and location.
        DravaRioSDK.Instance.TrackGameCurrencyChange(itemType, econChanges, itemId, itemAmount, location, customData);
        Debug.Log(String.Format("AnalyticsManager DravaRioSDK TrackGameCurrencyChange credits spend amount {0} itemType {1} itemId {2} energy {3}", 
                                                                                                    price,      itemType,     itemId,      energy));
    }

    /// <summary>
    /// GameAnalytics gets a sink with an empty item type. DravaRio gets -amount of energy as soft
    /// currency plus one unit of itemId, so amount 30 gives energy -30 and itemId ×1.
    /// </summary>
    public void SendEnergySpendEvent(long amount, string itemId)
    {
        if (Cheats.Instance.testRun)
            return;

        if (StoreManager.Instance.funnyPlayer)
            return;

        GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "energy", amount, string.Empty, itemId);
        Debug.Log(String.Format("AnalyticsManager GameAnalytics NewResourceEvent energy spend amount {0} itemId {1}", amount, itemId));

        List<EconomyWrapper> econChanges = new List<EconomyWrapper>();
        econChanges.Add(EconomyWrapper.CreateSoftCurrency("energy", -amount));
        econChanges.Add(EconomyWrapper.CreateItem(itemId, 1));

        Dictionary<string, object> customData = new Dictionary<string, object>
        {
            { "player_stats", GetPlayerStatsJSON() },
            { "player_gem_wallet", GetGemWalletJSON() },
            { "guild_stats", GetGuildStatsJSON() }
        };

        // The DravaRio reason is always "upgradeArtefact" and the item type is always
        // "energy", whatever itemId is.
        DravaRioSDK.Instance.TrackGameCurrencyChange("upgradeArtefact", econChanges, "energy", 0, string.Empty, customData);
        Debug.Log(String.Format("AnalyticsManager DravaRioSDK TrackGameCurrencyChange energy spend amount {0} itemId {1}", amount, itemId));
    }

    /// <summary>
    /// Sends only the GameAnalytics design event "featureUsed:&lt;featureName&gt;", with no value
    /// and no DravaRio call.
    /// </summary>
    public void SendFeatureUsedEvent(string featureName)
    {
        if (Cheats.Instance.testRun)
            return;

        string featureStr = String.Format("featureUsed:{0}", featureName);
        GameAnalytics.NewDesignEvent(featureStr);
        Debug.Log(String.Format("AnalyticsManager GameAnalytics SendFeatureUsedEvent {0}", featureStr));
    }

    /// <summary>
    /// timesShown goes into the event name and accepted is the event value, so timesShown 2 and
    /// accepted 1 give "promptShown:rating:timeShown2" with value 1.
    /// </summary>
    public void SendGameRatingPromptEvent(int timesShown, int accepted)
    {
        if (Cheats.Instance.testRun)
            return;

        string eventStr = String.Format("promptShown:rating:timeShown{0}", timesShown);
        GameAnalytics.NewDesignEvent(eventStr, accepted);
        Debug.Log(String.Format("AnalyticsManager GameAnalytics SendGameRatingPromptEvent {0} accepted {1}", eventStr, accepted));
    }

    /// <summary>
    /// The current evolution stage goes into the name, so stage 3 gives
    /// "promptShown:notifications:stage_3"; accepted is the value.
    /// </summary>
    public void SendNotificatonsPromptEvent(int accepted)
    {
        if (Cheats.Instance.testRun)
            return;

        string eventStr = String.Format("promptShown:notifications:stage_{0}", GameManager.Instance.evolutionStage);
        GameAnalytics.NewDesignEvent(eventStr, accepted);
        Debug.Log(String.Format("AnalyticsManager GameAnalytics SendNotificatonsPromptEvent {0} accepted {1}", eventStr, accepted));
    }

    /// <summary>
    /// Same pattern as the notifications prompt: stage 3 gives "promptShown:cloud_save:stage_3"
    /// with accepted as the value.
    /// </summary>
    public void SendCloudSavePromptEvent(int accepted)
    {
        if (Cheats.Instance.testRun)
            return;

        string eventStr = String.Format("promptShown:cloud_save:stage_{0}", GameManager.Instance.evolutionStage);
        GameAnalytics.NewDesignEvent(eventStr, accepted);
        Debug.Log(String.Format("AnalyticsManager GameAnalytics SendCloudSavePromptEvent {0} accepted {1}", eventStr, accepted));
    }

    /// <summary>
    /// Sends one of two fixed event names, "cloud_save:enabled" or "cloud_save:disabled", with no
    /// value.
    /// </summary>
    public void SendCloudSaveEnableEvent(bool enabled)
    {
        if (Cheats.Instance.testRun)
            return;

        string eventStr = null;
        if (enabled)
        {
            eventStr = "cloud_save:enabled";
        }
        else
        {
            eventStr = "cloud_save:disabled";
        }
        
        GameAnalytics.NewDesignEvent(eventStr);
        Debug.Log(String.Format("AnalyticsManager GameAnalytics SendCloudSaveEnableEvent {0} enabled {1}", eventStr, enabled));
    }

    /// <summary>
    /// firstTime picks the prefix, offerViewFirst or offerView. Convert.ToInt32 turns true into 1
    /// and false into 0 for the event value.
    /// </summary>
    public void SendOfferViewEvent(bool firstTime, bool accepted, string productID)
    {
        if (Cheats.Instance.testRun)
            return;

        if (StoreManager.Instance.funnyPlayer)
            return;

        string eventStr;
        if (firstTime)
            eventStr = String.Format("offerViewFirst:{0}", productID);
        else
            eventStr = String.Format("offerView:{0}", productID);

        GameAnalytics.NewDesignEvent(eventStr, Convert.ToInt32(accepted));
        Debug.Log(String.Format("AnalyticsManager GameAnalytics SendOfferViewEvent {0} accepted {1}", eventStr, accepted));
    }

    /// <summary>
    /// The price is truncated by the int cast, so 9.99 is sent as 9.
    /// </summary>
    public void SendPurchaseEquipmentEvent(string itemId, float price)
    {
        if (Cheats.Instance.testRun)
            return;

        if (StoreManager.Instance.funnyPlayer)
            return;

        string eventStr = String.Format("purchaseEquipment:{0}", itemId);
        GameAnalytics.NewDesignEvent(eventStr, (int)price);
        Debug.Log(String.Format("AnalyticsManager GameAnalytics SendPurchaseEquipmentEvent {0} price {1}", eventStr, price));
    }

    /// <summary>
    /// Returns null when the current tournament has no LTE (lteId 0), and callers add lte_info only
    /// when the result is not null. It reads currentTournament without a null check;
    /// SendTournamentJoinedEvent checks it before calling.
    /// </summary>
    private System.Object GetLTEInfoJSON()
    {
        if (MultiplayerManager.Instance.currentTournament.lteId == 0)
            return null;

        Dictionary<string, System.Object> lte_info = new Dictionary<string, System.Object>
        {
            { "id", MultiplayerManager.Instance.currentTournament.lteId }
        };
        if (MultiplayerManager.Instance.currentTournament.ltePrefix != null)
        {
            // The name is the prefix plus "NAME", upper-cased, so a prefix "summer_" gives
            // "SUMMER_NAME". A null prefix leaves the name key out.
            lte_info["name"] = (MultiplayerManager.Instance.currentTournament.ltePrefix + "NAME").ToUpper();
        }

        return lte_info;
    }

    /// <summary>
    /// Returns before sending anything when no tournament is current. Tier is currentArenaIndex
    /// plus one, so index 0 with model 5 gives "arenaJoined:tier_1:model_5".
    /// </summary>
    public void SendTournamentJoinedEvent()
    {
        if (Cheats.Instance.testRun)
        {
            return;
        }

        if (MultiplayerManager.Instance.currentTournament == null)
        {
            return;
        }

        string arenaJoinedStr = String.Format("arenaJoined:tier_{0}:model_{1}", MultiplayerManager.Instance.currentArenaIndex + 1, MultiplayerManager.Instance.currentTournament.tournamentModel.modelID);

        // The value is the number of minutes left until endDate, measured against local
        // DateTime.Now; 90 minutes left gives 90, and it turns negative once the end has passed.
        // DateTime subtraction ignores DateTimeKind, so endDate must be local time for the count
        // to be right.
        TimeSpan timespan = MultiplayerManager.Instance.currentTournament.endDate - System.DateTime.Now;
        GameAnalytics.NewDesignEvent(arenaJoinedStr, (float)timespan.TotalMinutes);
        Debug.Log(String.Format("AnalyticsManager GameAnalytics SendTournamentJoinedEvent {0} timeInterval {1}", arenaJoinedStr, timespan.TotalMinutes));


        // The condition block holds one key per tournament rule from GetArenaConditionJSON.
        // lte_info is added only when the tournament has an LTE.
        Dictionary<string, System.Object> customData = new Dictionary<string, System.Object>
        {
            { "player_stats", GetPlayerStatsJSON() },
            { "condition", GetArenaConditionJSON() },
        };

        System.Object lte_info = GetLTEInfoJSON();
        if (lte_info != null)
        {
            customData.Add("lte_info", lte_info);
        }

        SendTPCustomEvent("arena.start", customData);
        Debug.Log(String.Format("AnalyticsManager DravaRioSDK arena.start customData {0}", DravaRio.Json.Serialize(customData)));
    }

    /// <summary>
    /// Reported only to GameAnalytics, with the tournament's currentScore as the event value. It
    /// uses the same tier and model naming as the joined event.
    /// </summary>
    public void SendTournamentFinishedEvent()
    {
        if (Cheats.Instance.testRun)
        {
            return;
        }

        if (MultiplayerManager.Instance.currentTournament == null)
        {
            return;
        }

        string arenaFinishedEventStr = String.Format("arenaFinished:tier_{0}:model_{1}", MultiplayerManager.Instance.currentArenaIndex + 1, MultiplayerManager.Instance.currentTournament.tournamentModel.modelID);
        int bossKilled = MultiplayerManager.Instance.currentTournament.currentScore;
        GameAnalytics.NewDesignEvent(arenaFinishedEventStr, bossKilled);
        Debug.Log(String.Format("AnalyticsManager GameAnalytics SendTournamentFinishedEvent {0} score {1}", arenaFinishedEventStr, bossKilled));
    }

    /// <summary>
    /// Tier and item id go into the name, so a tier 3 item gives
    /// "updateEquipment:tier3:&lt;ItemId&gt;". The event has no value.
    /// </summary>
    public void SendItemUpgradedEvent(UpgradableObject item)
    {
        if (Cheats.Instance.testRun)
        {
            return;
        }

        if (StoreManager.Instance.funnyPlayer)
            return;

        string itemStr = String.Format("updateEquipment:tier{0}:{1}", item.tier, item.ItemId);
        GameAnalytics.NewDesignEvent(itemStr);
        Debug.Log(String.Format("AnalyticsManager GameAnalytics SendItemUpgradedEvent {0}", itemStr));
    }

    /// <summary>
    /// Same format as SendItemUpgradedEvent with the prefix updateArtefact.
    /// </summary>
    public void SendArtefactUpgradedEvent(Artefact artefact)
    {
        if (Cheats.Instance.testRun)
        {
            return;
        }

        if (StoreManager.Instance.funnyPlayer)
            return;

        string artefactStr = String.Format("updateArtefact:tier{0}:{1}", artefact.tier, artefact.ItemId);
        GameAnalytics.NewDesignEvent(artefactStr);
        Debug.Log(String.Format("AnalyticsManager GameAnalytics SendArtefactUpgradedEvent {0}", artefactStr));
    }

    /// <summary>
    /// Reported only to DravaRio, as an Open or Close store action with the location.
    /// </summary>
    public void SendStoreScreenEvent(bool opened, string location)
    {
        if (Cheats.Instance.testRun)
        {
            return;
        }

        if (opened)
        {
            DravaRioSDK.Instance.TrackIapStore(DravaRioSDK.IapStoreActions.Open, location, null, true);
        }
        else
        {
            DravaRioSDK.Instance.TrackIapStore(DravaRioSDK.IapStoreActions.Close, location, null, true);
        }
        Debug.Log(String.Format("AnalyticsManager DravaRioSDK TrackIapStore opened {0} location {1}", opened, location));
    }

    /// <summary>
    /// The counters are turned into strings by concatenating them with an empty string, so the
    /// payload carries "12" rather than 12. abilitiesUsed is passed through unchanged. hcDropped is
    /// truncated by the long cast, so 7.9 credits are reported as 7.
    /// </summary>
    public void SendBountyCompletedEvent(int stage, int level, int stageTaps, int minionsKilled, float timeSpent,
        int lossCount, double hcDropped, System.Object abilitiesUsed, string condition)
    {
        if (Cheats.Instance.testRun)
        {
            return;
        }

        Dictionary<string, System.Object> customData = new Dictionary<string, System.Object>
        {
            { "stage", string.Empty + stage },
            { "level", string.Empty + level },
            { "stage_taps", string.Empty + stageTaps},
            { "minions_killed", string.Empty + minionsKilled },
            { "time_spent", string.Empty + timeSpent },
            { "loss_count", string.Empty + lossCount },
            { "abilities_used", abilitiesUsed }
        };

        // The condition key is added only for a non-null condition; an empty string is still
        // added.
        if (condition != null)
        {
            customData.Add("condition", condition);
        }

        customData.Add("player_stats", GetPlayerStatsJSON());
        customData.Add("player_gem_wallet", GetGemWalletJSON());
        customData.Add("equipment", GetEquipmentJSON());

        // The credits dropped in the bounty are the only economy change, recorded as hard
        // currency.
        List<EconomyWrapper> econChanges = new List<EconomyWrapper>();
        econChanges.Add(EconomyWrapper.CreateHardCurrency("credits", (long)hcDropped));

        SendTPCustomEvent("bounty.completed", customData, econChanges);
        Debug.Log(String.Format("AnalyticsManager DravaRioSDK bounty.completed customData {0}", DravaRio.Json.Serialize(customData)));
        // This log line builds a second equipment snapshot of its own.
        Debug.Log(String.Format("Equipment:  {0}", GetEquipmentJSON()));
    }

    /// <summary>
    /// A condition is added only when there is a current level whose boss has an element other than
    /// None and Standard; InventoryManager supplies the element name.
    /// </summary>
    public void SendBountyStartEvent()
    {
        if (Cheats.Instance.testRun)
        {
            return;
        }


        Dictionary<string, System.Object> customData = new Dictionary<string, System.Object>
        {
            { "player_stats", GetPlayerStatsJSON() }
        };

        Level curLevel = GameManager.Instance.currentLevel;
        if (curLevel != null)
        {
            Monster boss = curLevel.boss;
            if (boss != null && boss.monsterElement != ElementType.None && boss.monsterElement != ElementType.Standard)
            {
                string condition = InventoryManager.Instance.ElementStringFromElementType(boss.monsterElement);
                customData.Add("condition", condition);
            }
        }

        SendTPCustomEvent("bounty.start", customData);
        Debug.Log(String.Format("AnalyticsManager DravaRioSDK bounty.start customData {0}", DravaRio.Json.Serialize(customData)));
    }

    /// <summary>
    /// The payload carries only player_stats.
    /// </summary>
    public void SendFugitiveStartEvent()
    {
        if (Cheats.Instance.testRun)
        {
            return;
        }

        Dictionary<string, System.Object> customData = new Dictionary<string, System.Object>
        {
            { "player_stats", GetPlayerStatsJSON() }
        };

        SendTPCustomEvent("fugitive.start", customData);
        Debug.Log(String.Format("AnalyticsManager DravaRioSDK fugitive.start customData {0}", DravaRio.Json.Serialize(customData)));
    }

    /// <summary>
    /// A null network becomes "", which gives the design event "newsfeed:". The DravaRio payload
    /// gets a network key only when the name is non-empty, and player_stats is added after it.
    /// </summary>
    public void SendNewsFeedEvent(string network)
    {
        if (Cheats.Instance.testRun)
        {
            return;
        }

        if (network == null)
            network = string.Empty;

        string eventStr = String.Format("newsfeed:{0}", network);
        GameAnalytics.NewDesignEvent(eventStr);
        Debug.Log(String.Format("AnalyticsManager GameAnalytics Newsfeed event {0}", eventStr));


        Dictionary<string, System.Object> customData = new Dictionary<string, System.Object>
        {
        };

        if (!string.IsNullOrEmpty(network))
        {
            customData.Add("network", network);
        }

        customData.Add("player_stats", GetPlayerStatsJSON());

        SendTPCustomEvent("newsfeed", customData);
        Debug.Log(String.Format("AnalyticsManager DravaRioSDK newsfeed customData {0}", DravaRio.Json.Serialize(customData)));
    }

    /// <summary>
    /// Returns null when no tournament is current. Rules are numbered from 1, so a rulesList of
    /// ["a","b"] gives condition1:"a" and condition2:"b"; an empty list gives an empty dictionary.
    /// </summary>
    private System.Object GetArenaConditionJSON()
    {
        if (MultiplayerManager.Instance.currentTournament == null) 
            return null;

        Dictionary<string, System.Object> customData = new Dictionary<string, System.Object>();

        for (int i = 0; i < MultiplayerManager.Instance.currentTournament.tournamentModel.rulesList.Count; ++i)
        {
            customData["condition" + (i + 1).ToString()] = MultiplayerManager.Instance.currentTournament.tournamentModel.rulesList[i];
        }

        return customData;
    }

    /// <summary>
    /// level is currentScore plus one and boss_killed is currentScore. trophy is arenaPoints plus
    /// the reward's points, so 300 and 25 give "325" with trophy_gained "25". currentTournament is
    /// read without a null check, so a tournament must be current.
    /// </summary>
    public void SendArenaRewardClaimedEvent(ArenaReward reward, string exclusiveItem)
    {
        if (Cheats.Instance.testRun)
        {
            return;
        }

        Dictionary<string, System.Object> customData = new Dictionary<string, System.Object>
        {
            { "world", string.Empty + (MultiplayerManager.Instance.currentArenaIndex + 1) },
            { "level", string.Empty + (MultiplayerManager.Instance.currentTournament.currentScore + 1) },
            { "rank", string.Empty + MultiplayerManager.Instance.currentTournament.currentRank },
            { "boss_killed", string.Empty + MultiplayerManager.Instance.currentTournament.currentScore },
            { "trophy", string.Empty + (MultiplayerManager.Instance.arenaPoints + reward.arenaPoints)},
            { "trophy_gained", string.Empty + reward.arenaPoints },
            { "condition", GetArenaConditionJSON() },
            { "player_stats", GetPlayerStatsJSON() },
            { "player_gem_wallet", GetGemWalletJSON() }
        };

        // Only positive amounts are added. Credits and shards are recorded as items here, not as
        // currency; the chest uses BonusManager's name for chestType.
        List<EconomyWrapper> econChanges = new List<EconomyWrapper>();

        if (reward.chestNumber > 0)
        {
            econChanges.Add(EconomyWrapper.CreateItem(BonusManager.Instance.BonusStringFromBonusType(reward.chestType), reward.chestNumber));
        }

        if (reward.credits > 0)
        {
            econChanges.Add(EconomyWrapper.CreateItem("credits", reward.credits));
        }

        if (reward.shards > 0)
        {
            econChanges.Add(EconomyWrapper.CreateItem("shards", reward.shards));
        }

        if (!string.IsNullOrEmpty(exclusiveItem))
        {
            econChanges.Add(EconomyWrapper.CreateItem(exclusiveItem, 1));
        }

        System.Object lte_info = GetLTEInfoJSON();
        if (lte_info != null)
        {
            customData.Add("lte_info", lte_info);
        }

        SendTPCustomEvent("arena.reward.claimed", customData, econChanges);
        Debug.Log(String.Format("AnalyticsManager DravaRioSDK arena.reward.claimed customData {0}", DravaRio.Json.Serialize(customData)));
    }

    /// <summary>
    /// Level, stage and day are sent as strings. The reward is one item whose bonusNumber is
    /// truncated by the long cast.
    /// </summary>
    public void SendFugitiveKilledEvent(int level, int stage, BonusObject reward, int currentDay)
    {
        if (Cheats.Instance.testRun)
        {
            return;
        }

        Dictionary<string, System.Object> customData = new Dictionary<string, System.Object>
        {
            { "level", string.Empty + level },
            { "stage", string.Empty + stage },
            { "current_day", string.Empty + currentDay }
        };

        List<EconomyWrapper> econChanges = new List<EconomyWrapper>();
        econChanges.Add(EconomyWrapper.CreateItem(BonusManager.Instance.BonusStringFromBonusType(reward.bonusType), (long)reward.bonusNumber));

        customData.Add("player_stats", GetPlayerStatsJSON());

        SendTPCustomEvent("fugitive.killed", customData, econChanges);
        Debug.Log(String.Format("AnalyticsManager DravaRioSDK fugitive.killed customData {0}", DravaRio.Json.Serialize(customData)));
    }

    /// <summary>
    /// rewardsTier is the difference between the target and current stages, so evolving from stage
    /// 3 to 5 sends 2. The double level is turned into a string.
    /// </summary>
    public void SendEvolveEvent(int evolveToStage, int currentStage, double level, int chestCount, string chestType, 
        int doubleDamageBoostNumber, int doubleLifeBoostNumber)
    {
        if (Cheats.Instance.testRun)
        {
            return;
        }

        string evolveStr = String.Format("evolve:stage_{0}", evolveToStage);
        int rewardsTier = evolveToStage - currentStage;
        GameAnalytics.NewDesignEvent(evolveStr, rewardsTier);
        Debug.Log(String.Format("AnalyticsManager GameAnalytics SendEvolveEvent {0} rewardsTier {1}", evolveStr, rewardsTier));

        Dictionary<string, System.Object> customData = new Dictionary<string, System.Object>
        {
            { "evolve_to_stage", string.Empty + evolveToStage},
            { "current_stage", string.Empty + currentStage},
            { "level", string.Empty + level }
        };

        // Three item entries are added even when their counts are zero: the chest, then
        // double-damage boosts, then double-life boosts.
        List<EconomyWrapper> econChanges = new List<EconomyWrapper>();
        econChanges.Add(EconomyWrapper.CreateItem(chestType, chestCount));
        econChanges.Add(EconomyWrapper.CreateItem(BonusManager.Instance.BonusStringFromBonusType(BonusType.DoubleDamage), doubleDamageBoostNumber));
        econChanges.Add(EconomyWrapper.CreateItem(BonusManager.Instance.BonusStringFromBonusType(BonusType.DoubleLife), doubleLifeBoostNumber));

        customData.Add("player_stats", GetPlayerStatsJSON());
        customData.Add("player_gem_wallet", GetGemWalletJSON());

        SendTPCustomEvent("evolve", customData, econChanges);
        Debug.Log(String.Format("AnalyticsManager DravaRioSDK evolve customData {0}", DravaRio.Json.Serialize(customData)));
    }

    /// <summary>
    /// Copies every caller key first, then adds time_spent and player_stats with Add. A caller key
    /// with either of those names makes Add throw ArgumentException before anything is sent.
    /// playerStatistics must be non-null, and time is truncated, so 12.8 seconds become "12".
    /// </summary>
    public void SendCheckStatisticsEvent(Dictionary<string, System.Object> playerStatistics, double time)
    {
        if (Cheats.Instance.testRun)
        {
            return;
        }

        Dictionary<string, System.Object> customData = new Dictionary<string, System.Object>();
        foreach (string key in playerStatistics.Keys)
        {
            customData.Add(key, playerStatistics[key]);
        }

        customData.Add("time_spent",string.Empty + (int)time);

        customData.Add("player_stats", GetPlayerStatsJSON());

        SendTPCustomEvent("check.statistics", customData);
        Debug.Log(String.Format("AnalyticsManager DravaRioSDK check.statistics customData {0}", DravaRio.Json.Serialize(customData)));
    }

    /// <summary>
    /// The only field is the truncated load time; this payload has no player_stats.
    /// </summary>
    public void SendLoadCompletedEvent(double time)
    {
        if (Cheats.Instance.testRun)
        {
            return;
        }

        Dictionary<string, System.Object> customData = new Dictionary<string, System.Object>
        {
            { "time_spent", string.Empty + (int)time }
        };

        SendTPCustomEvent("load.completed", customData);
        Debug.Log(String.Format("AnalyticsManager DravaRioSDK load.completed customData {0}", DravaRio.Json.Serialize(customData)));
    }

    /// <summary>
    /// The chest is recorded as one unit under BonusManager's name, followed by one entry per
    /// opened item with its count. Items {"gold":500,"shards":3} give chest ×1, gold ×500 and
    /// shards ×3.
    /// </summary>
    public void SendChestOpenedEvent(string location, BonusType chestType, Dictionary<string, long> chestItems)
    {
        if (Cheats.Instance.testRun)
        {
            return;
        }

        Dictionary<string, System.Object> customData = new Dictionary<string, System.Object>
        {
        };

        customData.Add("player_stats", GetPlayerStatsJSON());
        customData.Add("player_gem_wallet", GetGemWalletJSON());
        customData.Add("location", location);

        List<EconomyWrapper> econChanges = new List<EconomyWrapper>();
        econChanges.Add(EconomyWrapper.CreateItem(BonusManager.Instance.BonusStringFromBonusType(chestType), 1));
        foreach (string key in chestItems.Keys)
        {
            econChanges.Add(EconomyWrapper.CreateItem(key, chestItems[key]));
        }

        SendTPCustomEvent("chest.opened", customData, econChanges);
        Debug.Log(String.Format("AnalyticsManager DravaRioSDK chest.opened customData {0}", DravaRio.Json.Serialize(customData)));
    }

    /// <summary>
    /// The world number is the highest unlocked tier index plus one, so index 2 gives
    /// "arenaWorldUnlock:world_3"; the same number goes to DravaRio as a string.
    /// </summary>
    public void SendArenaTierUnlockedEvent()
    {
        if (Cheats.Instance.testRun)
        {
            return;
        }

        int arenaWorld =  MultiplayerManager.Instance.GetMaxUnlockedArenaTierIndex() + 1;
        string eventStr = String.Format("arenaWorldUnlock:world_{0}", arenaWorld);
        GameAnalytics.NewDesignEvent(eventStr);
        Debug.Log(String.Format("AnalyticsManager GameAnalytics SendArenaTierUnlockedEvent {0}", eventStr));

        Dictionary<string, System.Object> customData = new Dictionary<string, System.Object>
        {
            { "arena_world", string.Empty + arenaWorld }
        };
        customData.Add("player_stats", GetPlayerStatsJSON());

        SendTPCustomEvent("arena.world.unlock", customData);
        Debug.Log(String.Format("AnalyticsManager DravaRioSDK arenaTierUnlock customData {0}", DravaRio.Json.Serialize(customData)));
    }

    /// <summary>
    /// Sends the truncated time spent checking the LTE, plus player_stats.
    /// </summary>
    public void SendCheckLTEEvent(double time)
    {
        if (Cheats.Instance.testRun)
        {
            return;
        }

        Dictionary<string, System.Object> customData = new Dictionary<string, System.Object>
        {
            { "time_spent", string.Empty + (int)time }
        };

        customData.Add("player_stats", GetPlayerStatsJSON());

        SendTPCustomEvent("check.lte", customData);
        Debug.Log(String.Format("AnalyticsManager DravaRioSDK check.lte customData {0}", DravaRio.Json.Serialize(customData)));
    }

    /// <summary>
    /// An exclusive reward is added only when non-empty, and before the chest entry. lte is read
    /// for its score, id and name, so it must be non-null. cups_gained comes from totalCups and
    /// cup_balance from the event's current score.
    /// </summary>
    public void SendLTERewardClaimedEvent(GameEvent lte, string medal, string chestType, int chestCount, string leaderboardReward, 
        string exclusiveReward, int rank, int totalCups)
    {
        if (Cheats.Instance.testRun)
        {
            return;
        }


        List<EconomyWrapper> econChanges = new List<EconomyWrapper>();
        if (!String.IsNullOrEmpty(exclusiveReward))
        {
            econChanges.Add(EconomyWrapper.CreateItem(exclusiveReward, 1));
        }
        econChanges.Add(EconomyWrapper.CreateItem(chestType, chestCount));

        Dictionary<string, System.Object> lte_rewards = new Dictionary<string, System.Object>
        {
            { "medal", medal },
            { "chest_type", chestType },
            { "leaderboard_reward", leaderboardReward }
        };

        Dictionary<string, System.Object> customData = new Dictionary<string, System.Object>
        {
            { "lte_rewards", lte_rewards },
            { "cups_gained", string.Empty + totalCups },
            { "cup_balance", string.Empty + lte.GetPlayerScore()},
            { "rank", string.Empty + rank }
        };

        Dictionary<string, System.Object> lte_info = new Dictionary<string, System.Object>
        {
            { "id", lte.id }
        };
        lte_info["name"] = lte.GetEventName();

        customData.Add("lte_info", lte_info);

        customData.Add("player_stats", GetPlayerStatsJSON());
        customData.Add("player_gem_wallet", GetGemWalletJSON());

        SendTPCustomEvent("lte.reward.claimed", customData, econChanges);
        Debug.Log(String.Format("AnalyticsManager DravaRioSDK lte.reward.claimed customData {0}", DravaRio.Json.Serialize(customData)));
    }

    /// <summary>
    /// The caller's action string is passed through unchanged next to the player and guild
    /// snapshots.
    /// </summary>
    public void SendGuildUpdateEvent(string action)
    {
        if (Cheats.Instance.testRun)
        {
            return;
        }

        Dictionary<string, System.Object> customData = new Dictionary<string, System.Object>
        {
        };

        customData.Add("player_stats", GetPlayerStatsJSON());
        customData.Add("guild_stats", GetGuildStatsJSON());
        customData.Add("action", action);

        SendTPCustomEvent("guild.update", customData);
        Debug.Log(String.Format("AnalyticsManager DravaRioSDK guild.update customData {0}", DravaRio.Json.Serialize(customData)));
    }

    /// <summary>
    /// The fight id is built only when both an active guild and a current hunt exist, and stays ""
    /// otherwise. Guild 12, hunt "7" and 3 fights give "G12_H7_F3".
    /// </summary>
    public void SendGuildFightResultEvent(bool win)
    {
        if (Cheats.Instance.testRun)
        {
            return;
        }

        Dictionary<string, System.Object> jsonCondition = new Dictionary<string, System.Object>();
        // The boss name is fixed. The tier, challenge and remaining lives come from the current
        // hunt and challenge, and are null without them (the hunt is gone once the guild is left).
        jsonCondition["boss_name"] = "The Yellow King";
        jsonCondition["tier"] = ChallengeManager.Instance.currentBossHunt?.tier;
        jsonCondition["challenge_name"] = ChallengeManager.Instance.currentChallenge?.challengeID;
        jsonCondition["lives_remaining"] = ChallengeManager.Instance.currentBossHunt?.livesLeft;

        string guildFightId = string.Empty;

        if (GuildManager.Instance.activeGuild != null && ChallengeManager.Instance.currentBossHunt != null)
        {
            guildFightId = String.Format("G{0}_H{1}_F{2}",
                GuildManager.Instance.activeGuild.id,
                ChallengeManager.Instance.currentBossHunt.bossHuntID,
                ChallengeManager.Instance.nbFights);
        }

        string action = "win";
        if (!win)
            action = "loss";

        Dictionary<string, System.Object> customData = new Dictionary<string, System.Object>
        {
        };

        customData.Add("player_stats", GetPlayerStatsJSON());
        customData.Add("guild_stats", GetGuildStatsJSON());
        customData.Add("action", action);
        customData.Add("guild_fight_id", guildFightId);
        customData.Add("equipment", GetEquipmentJSON());
        customData.Add("condition", jsonCondition);
        // fightTime is read into the payload and then reset to 0, so the next fight's timer starts
        // from zero; in the opposite order the payload would always carry 0.
        customData.Add("time_spent", string.Empty + ChallengeManager.Instance.fightTime);
        ChallengeManager.Instance.fightTime = 0;

        SendTPCustomEvent("guild.fight_result", customData);
        Debug.Log(String.Format("AnalyticsManager DravaRioSDK guild.fight_result customData {0}", DravaRio.Json.Serialize(customData)));
    }

    /// <summary>
    /// Skipped when the hunt id equals the last one sent. The id is stored before the payload is
    /// built, so a second call for the same hunt sends nothing.
    /// </summary>
    public void SendGuildHuntResultEvent(BossHunt bossHunt)
    {
        if (Cheats.Instance.testRun)
        {
            return;
        }

        if (bossHuntIdSent != null && bossHuntIdSent == bossHunt.bossHuntID)
        {
            return;
        }
        else
        {
            bossHuntIdSent = bossHunt.bossHuntID;
        }



        Dictionary<string, System.Object> huntInfo = new Dictionary<string, System.Object>();
        // Hunt and guild ids get "H" and "G" prefixes; the guild id comes from lastGuildId. status
        // is "success" only for Won, and every other status is reported as "failed".
        huntInfo["hunt_id"] = "H" + bossHunt.bossHuntID;
        huntInfo["guild_id"] = "G" + GuildManager.Instance.lastGuildId;
        huntInfo["status"] = "success";
        if (bossHunt.status != BossHuntStatus.Won)
            huntInfo["status"] = "failed";
        huntInfo["start_time"] = bossHunt.startTime.ToString();
        huntInfo["end_time"] = bossHunt.endTime.ToString();
        huntInfo["difficulty"] = bossHunt.tier;
        huntInfo["lives_left"] = bossHunt.livesLeft;
        huntInfo["total_life"] = bossHunt.totalLives;

        Dictionary<string, System.Object> customData = new Dictionary<string, System.Object>
        {
        };

        customData.Add("player_stats", GetPlayerStatsJSON());
        customData.Add("player_gem_wallet", GetGemWalletJSON());
        customData.Add("guild_stats", GetGuildStatsJSON());
        // huntInfo is added to customData by reference below, so setting kills here still ends up
        // in the payload.
        huntInfo["kills"] = bossHunt.GetCurrentPlayerWins();

        customData.Add("hunt_info", huntInfo);

        // A bonus label is added only for a won hunt whose reward type is Weapon, Armor or Robot.
        // Armor with 10 percent gives "life_10_percent".
        if (bossHunt.status == BossHuntStatus.Won)
        {
            string reward = null;
            switch (bossHunt.rewardType)
            {
                case ItemType.Weapon:
                    reward = "tap_damage_" + bossHunt.rewardPercentage + "_percent";
                    break;
                case ItemType.Armor:
                    reward = "life_" + bossHunt.rewardPercentage + "_percent";
                    break;
                case ItemType.Robot:
                    reward = "minion_damage_" + bossHunt.rewardPercentage + "_percent";
                    break;
            }

            if (reward != null)
            {
                customData.Add("hunt_guild_bonus", reward);
            }
        }

        SendTPCustomEvent("hunt.hunt_result", customData);
        Debug.Log(String.Format("AnalyticsManager DravaRioSDK hunt.hunt_result customData {0}", DravaRio.Json.Serialize(customData)));
    }

    /// <summary>
    /// The shards entry is always added, even for zero. Offerings with a count of zero are skipped,
    /// and tiers are numbered from 1, so offerings [0, 2, 1] give offering_tier2 ×2 and
    /// offering_tier3 ×1.
    /// </summary>
    public void SendHuntRewardClaimedEvent(BossHuntReward bossHuntReward)
    {
        if (Cheats.Instance.testRun)
        {
            return;
        }

        List<EconomyWrapper> econChanges = new List<EconomyWrapper>();
        econChanges.Add(EconomyWrapper.CreateItem("shards", (long)bossHuntReward.shards));
        for (int i = 0; i < bossHuntReward.offerings.Count; i++)
        {
            if (bossHuntReward.offerings[i] != 0)
            {
                econChanges.Add(EconomyWrapper.CreateItem("offering_tier" + (i + 1), (long)bossHuntReward.offerings[i]));
            }
        }

        Dictionary<string, System.Object> customData = new Dictionary<string, System.Object>
        {
        };

        customData.Add("player_stats", GetPlayerStatsJSON());
        customData.Add("player_gem_wallet", GetGemWalletJSON());

        SendTPCustomEvent("hunt.reward.claimed", customData, econChanges);
        Debug.Log(String.Format("AnalyticsManager DravaRioSDK hunt.reward.claimed customData {0}", DravaRio.Json.Serialize(customData)));
    }

    public void SendSNConnectEvent(DravaRioSDK.ConnectedNetworks network)
    {
        string networkStr = string.Empty;
        // Only Facebook has a name in the GameAnalytics event. DravaRio still receives the
        // real network value.
        switch (network)
        {
            case DravaRioSDK.ConnectedNetworks.Facebook:
                networkStr = "Facebook";
                break;
            default:
                networkStr = "Unknown";
                break;
        }

        GameAnalytics.NewDesignEvent("connect:"+networkStr);
        DravaRioSDK.Instance.TrackConnect(network, string.Empty, string.Empty, null, null, true);
    }

    public void SendCustomerCareEvent()
    {
        GameAnalytics.NewDesignEvent("customersupport");
        DravaRioSDK.Instance.TrackCSEvent(DravaRioSDK.CSEventNames.conversation_started, null);
    }

    /// <summary>
    /// The stage and its reset count go into the name, so stage 4 with 2 resets gives
    /// "reset_stage:stage_4:reset_2". This sender has no test-run check.
    /// </summary>
    public void SendRestartStageEvent()
    {
        string eventStr = String.Format("reset_stage:stage_{0}:reset_{1}", GameManager.Instance.evolutionStage, GameManager.Instance.stageResetCount);
        GameAnalytics.NewDesignEvent(eventStr);
        Debug.Log("AnalyticsManager RestartStage " + eventStr);
    }

    /// <summary>
    /// The skip is reported to DravaRio as a completed rewarded-video ad, marked with action
    /// "glasses_skip" and vip_gained "1". Its rewards come from PrepareRewardsForAdView, and the
    /// call goes straight to TrackAdEvent.
    /// </summary>
    public void SendAdSkippedEvent(BonusObject bonusObject, string location)
    {
        List<EconomyWrapper> econChanges = Instance.PrepareRewardsForAdView(bonusObject);

        Dictionary<string, System.Object> customData = new Dictionary<string, System.Object>
        {
            { "player_stats", Instance.GetPlayerStatsJSON() },
            { "vip_gained", "1" },
            { "action", "glasses_skip"}
        };

        DravaRioSDK.Instance.TrackAdEvent(
            DravaRioSDK.AdEvents.ad_completed, DravaRioSDK.AdTypes.RewardedVideo, 
            null, location, string.Empty, econChanges, customData);
        Debug.Log("AnalyticsManager DravaRioSDK SendAdSkippedEvent with TrackAdEvent");
    }

    /// <summary>
    /// Action is "global" for permanent blessings and "equipped" otherwise, and keep_flag is 1 when
    /// the roll is accepted and 0 when not. The shard cost is recorded as negative, and an offering
    /// of the given tier as -1 when the tier is above zero, so cost 20 at tier 2 gives shards -20
    /// and offering_tier2 -1.
    /// </summary>
    public void SendBlessingRollEvent(Blessing blessing, string itemId, bool accepted, int shardsCost, int offeringTier)
    {
        string action = "equipped";
        if (blessing.data.permanent)
            action = "global";

        string rarity = "common";
        if (blessing.type == BlessingData.Type.Epic)
            rarity = "epic";
        else if (blessing.type == BlessingData.Type.Legendary)
            rarity = "legendary";

        int keepFlag = 1;
        if (!accepted)
            keepFlag = 0;

        Dictionary<string, System.Object> customData = new Dictionary<string, System.Object>
        {
        };
        customData.Add("player_stats", GetPlayerStatsJSON());
        customData.Add("action", action);
        customData.Add("product_id", itemId);
        customData.Add("buff", blessing.id);
        customData.Add("keep_flag", keepFlag);
        customData.Add("rarity", rarity);

        List<EconomyWrapper> econChanges = new List<EconomyWrapper>();
        econChanges.Add(EconomyWrapper.CreateItem("shards", -shardsCost));
        if (offeringTier > 0)
        {
            econChanges.Add(EconomyWrapper.CreateItem("offering_tier" + offeringTier, -1));
        }

        SendTPCustomEvent("gacha_roll", customData, econChanges);
        Debug.Log(String.Format("AnalyticsManager DravaRioSDK gacha_roll customData {0}", DravaRio.Json.Serialize(customData)));
    }

    /// <summary>
    /// The gift's content is recorded as one item under BonusManager's name, with bonusNumber
    /// truncated to long.
    /// </summary>
    public void SendGuildGiftOpenEvent(BonusObject bonusObject)
    {
        Dictionary<string, System.Object> customData = new Dictionary<string, System.Object>
        {
        };

        customData.Add("player_stats", GetPlayerStatsJSON());
        customData.Add("player_gem_wallet", GetGemWalletJSON());
        customData.Add("guild_stats", GetGuildStatsJSON());

        List<EconomyWrapper> econChanges = new List<EconomyWrapper>();
        econChanges.Add(EconomyWrapper.CreateItem(BonusManager.Instance.BonusStringFromBonusType(bonusObject.bonusType), (long)bonusObject.bonusNumber));

        SendTPCustomEvent("guild.gift_opened", customData, econChanges);
        Debug.Log(String.Format("AnalyticsManager DravaRioSDK guild.gift_opened customData {0}", DravaRio.Json.Serialize(customData)));
    }

    /// <summary>
    /// The chat text is put into the payload unchanged, next to the player, gem and guild
    /// snapshots.
    /// </summary>
    public void SendGuildChatSentEvent(string chatMessage)
    {
        Dictionary<string, System.Object> customData = new Dictionary<string, System.Object>
        {
        };

        customData.Add("player_stats", GetPlayerStatsJSON());
        customData.Add("player_gem_wallet", GetGemWalletJSON());
        customData.Add("guild_stats", GetGuildStatsJSON());
        customData.Add("chat_message", chatMessage);

        SendTPCustomEvent("guild.chat_sent", customData);
    }

    /// <summary>
    /// A mission that unlocks a feature, or has no reward, records its rewardStr and sends an empty
    /// change list. Any other mission records the bonus name and one item entry of bonusNumber
    /// units.
    /// </summary>
    public void SendMissionRewardClaimed(Mission mission)
    {
        Dictionary<string, System.Object> customData = new Dictionary<string, System.Object>();
        customData.Add("player_stats", GetPlayerStatsJSON());
        customData.Add("player_gem_wallet", GetGemWalletJSON());
        customData.Add("guild_stats", GetGuildStatsJSON());
        customData.Add("mission_level", mission.unlockLevel);

        List<EconomyWrapper> econChanges = new List<EconomyWrapper>();
        if (!mission.unlocksFeature && mission.reward != null)
        {
            customData.Add("mission_rewards", BonusManager.Instance.BonusStringFromBonusType(mission.reward.bonusType));
            econChanges.Add(EconomyWrapper.CreateItem(BonusManager.Instance.BonusStringFromBonusType(mission.reward.bonusType), (long)mission.reward.bonusNumber));
        }
        else
        {
            customData.Add("mission_rewards", mission.rewardStr);
        }

        SendTPCustomEvent("mission.reward.claimed", customData, econChanges);
    }

    /// <summary>
    /// The caller's action string is passed through with the same three snapshot blocks that
    /// SendMissionRewardClaimed uses.
    /// </summary>
    public void SendMissionUpdate(string action)
    {
        Dictionary<string, System.Object> customData = new Dictionary<string, System.Object>();
        customData.Add("player_stats", GetPlayerStatsJSON());
        customData.Add("player_gem_wallet", GetGemWalletJSON());
        customData.Add("guild_stats", GetGuildStatsJSON());
        customData.Add("action", action);

        SendTPCustomEvent("mission.update", customData);
    }

    /// <summary>
    /// Converts an ad reward into DravaRio changes. Credits are hard currency and shards soft
    /// currency. Gold rewards are a single "gold" item whatever their amount. Timed boosts use
    /// their duration, so 300.0 becomes 300, and every other type uses bonusNumber.
    /// </summary>
    public List<EconomyWrapper> PrepareRewardsForAdView(BonusObject bonusObject)
    {
        List<EconomyWrapper> econChanges = new List<EconomyWrapper>();

        switch (bonusObject.bonusType)
        {
            case BonusType.Credits:
                econChanges.Add(EconomyWrapper.CreateHardCurrency("credits", (long)bonusObject.bonusNumber));
                break;
            case BonusType.Shards:
                econChanges.Add(EconomyWrapper.CreateSoftCurrency("shards", (long)bonusObject.bonusNumber));
                break;
            case BonusType.Gold:
            case BonusType.GoldBig:
                econChanges.Add(EconomyWrapper.CreateItem("gold", 1));
                break;
            case BonusType.GoldBoostTimed:
            case BonusType.WeaponDamageTimed:
            case BonusType.LifeBoostTimed:
            case BonusType.MinionSpeedTimed:
            case BonusType.MonsterLifeTimed:
            case BonusType.MinionDamageTimed:
            case BonusType.MonsterGoldTimed:
                econChanges.Add(EconomyWrapper.CreateItem(
                    BonusManager.Instance.BonusStringFromBonusType(bonusObject.bonusType), 
                    (long)bonusObject.bonusDuration));
                break;
            default:
                econChanges.Add(EconomyWrapper.CreateItem(
                    BonusManager.Instance.BonusStringFromBonusType(bonusObject.bonusType),
                    (long)bonusObject.bonusNumber));
                break;
        }

        return econChanges;
    }

    /// <summary>
    /// All DravaRio custom events go through here. Test runs are dropped, and SDK exceptions
    /// are logged instead of reaching the caller.
    /// </summary>
    private void SendTPCustomEvent(string eventName, Dictionary<string, System.Object> customData, 
        List<EconomyWrapper> econChanges = null)
    {
        // Because the test-run check is repeated here, senders without their own check, such as
        // the guild gift, chat, blessing roll and mission senders, also send nothing on a test
        // run.
        if (Cheats.Instance.testRun)
        {
            return;
        }

        try
        {
            DravaRioSDK.Instance.TrackCustomEvent(eventName, customData, econChanges, true);
        }
        catch (System.Exception e)
        {
            // Only exceptions from TrackCustomEvent are caught here. Errors while a caller builds
            // its payload happen before this method runs and still reach that caller.
            Debug.LogError("DravaRio custom event failed for event " + eventName + " with error" + e);
        }
    }
}
