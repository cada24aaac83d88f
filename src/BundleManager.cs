/*
 * Runs timed store bundles, special offers that each hold up to three reward items plus an
 * optional fallback item. BundlesManager is a lazily created singleton that builds Bundle objects
 * from numbered remote Swrve slots or from design CSV files, sorts them by priority and, on
 * Update, starts the first bundle whose conditions pass when no bundle is running. A Bundle passes
 * through activation (activationDate is set), purchase and expiry, which is reached by time or by
 * a purchase cap. At purchase, configured items the player already owns are swapped for the
 * bundle's fallback item or for one of the manager's shared fallbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using LitJson;
using SwrveUnity;
using SwrveUnity.Helpers;
using SwrveUnity.IAP;

/// <summary>
/// Config fields come from LoadBundles or LoadBundlesFromCSV. In all four min/max level and stage
/// fields, 0 means no bound; maxPurchases 0 means unlimited.
/// </summary>
public class Bundle
{           
    public string bundleId;
    public string localePrefix;
    public bool isEnabled;
    /// <summary>
    /// Added to activationDate to give expirationDate. LoadBundles rejects a zero duration.
    /// </summary>
    public TimeSpan duration;    
    /// <summary>
    /// Three slots filled from item parameters 1 to 3; a slot can be null and every reader skips
    /// nulls.
    /// </summary>
    public BonusObject[] items;
    /// <summary>
    /// Used by SafeGetItems for the first configured item the player already owns.
    /// </summary>
    public BonusObject fallbackItem;
    /// <summary>
    /// LoadBundles requires this or storeProductId to be set, so every bundle it loads has a way to
    /// be bought.
    /// </summary>
    public int priceCredits;
    public string storeProductId;
    public int vipPoints;
    public int maxPurchases;
    public int minStage;
    public int maxStage;
    public int minLevel;
    public int maxLevel;
    public int minTierUnlocked;
    /// <summary>
    /// Bundles are sorted ascending on this, so a lower value is tried first by Update and
    /// GetActiveBundle.
    /// </summary>
    public int priority;
    public double multiplier;  

    // Non-settable parameters
    public DateTime activationDate;
    public int nbPurchases;

    /// <summary>
    /// Once true it stays true through the isExpired getter; only the setter can clear it.
    /// </summary>
    private bool _isExpired;

    public Bundle() : base()
    {
        // default(DateTime) is the "never activated" marker checked by expirationDate, IsActive
        // and isExpired.
        activationDate = default(DateTime);
    }

    public string name
    {
        get
        {  
            return Locale.GetString(nameStringId);
        }
    }

    private string nameStringId
    {
        get
        {
            // Example: localePrefix "gold" gives the key "GOLD_BUNDLE".
            return localePrefix.ToUpper() + "_BUNDLE";
        }
    }

    /// <summary>
    /// Any legendary chest among the configured items selects the guaranteed-legendary text; null
    /// slots are skipped. Activate requires this key to exist before it starts the bundle.
    /// </summary>
    private string descriptionStringId
    {
        get
        {
            foreach (BonusObject item in items)
            {
                if (item != null && item.bonusType == BonusType.LegendaryChest)
                {
                    return "LEGENDARY_ITEM_GUARANTEED";
                }
            }

            return "DEFAULT_BUNDLE_DESCRIPTION";
        }
    }

    public string description
    {  
        get
        {
            return Locale.GetString(descriptionStringId);
        }
    }

    /// <summary>
    /// Gives default(DateTime) for a bundle that was never activated, so callers can tell "not
    /// started" from a real end time.
    /// </summary>
    public DateTime expirationDate
    {
        get
        {
            if (activationDate == default(DateTime))
            {
                return default(DateTime);
            }

            return activationDate + duration;
        }
    }

	/// <summary>
	/// Checks run from cheapest to costliest. Any failed check leaves activationDate untouched, so
	/// Update can call this again on a later frame.
	/// </summary>
	public void Activate() 
    {
        // An expired bundle can never restart, and a running one must not restart its timer.
        if (isExpired || IsActive())
        {
            return;
        }

        if (!isEnabled)
        {
            return;
        }

        // Example: minLevel 10 and maxLevel 0 accept any display level of 10 or more.
        if (minLevel > 0 && GameManager.Instance.DisplayLevel < minLevel)
        {
            return;
        }

        if (maxLevel > 0 && GameManager.Instance.DisplayLevel > maxLevel)
        {
            return;
        }

        if (minStage > 0 && GameManager.Instance.evolutionStage < minStage)
        {
            return;
        }

        if (maxStage > 0 && GameManager.Instance.evolutionStage > maxStage)
        {
            return;
        }
            
        // Both locale keys must exist, so the bundle never shows with missing text.
        if (!Locale.StringExists(nameStringId) || !Locale.StringExists(descriptionStringId))
        {            
            return;
        }

        if (minTierUnlocked > 0)
        {
            // Passes when at least one of weapon, armor or robot has an unlocked object at this
            // tier.
            if (!InventoryManager.Instance.AreAnyObjectsUnlockedForItemType(minTierUnlocked, ItemType.Weapon)
                && !InventoryManager.Instance.AreAnyObjectsUnlockedForItemType(minTierUnlocked, ItemType.Armor)
                && !InventoryManager.Instance.AreAnyObjectsUnlockedForItemType(minTierUnlocked, ItemType.Robot))
            {
                return;
            }
        }

        // Local time, matching the DateTime.Now comparisons in IsActive, isExpired and TimeLeft.
        activationDate = DateTime.Now;

        TutorialManager.Instance.ShowNewBundlePrompt();
    }

    /// <summary>
    /// True when the item would still give the player something. Artefacts, objects and portraits
    /// count only while still locked; every other bonus type is always valid.
    /// </summary>
    private bool CheckItemValidForBundle(BonusObject item)
    {
        if (item == null)
        {
            return false;
        }

        if (item.bonusType == BonusType.Artefact || item.bonusType == BonusType.Object)
        {
            InventoryObject invObj = InventoryManager.Instance.GetInventoryItem(item.inventoryItemId);
            return !invObj.IsUnlocked;
        }
        else if (item.bonusType == BonusType.ProfilePortrait)
        {
            return !GraphicsManager.Instance.avatars.GetAvatar(item.inventoryItemId, true).unlocked;
        }

        return true;
    }

    /// <summary>
    /// Builds the list that Purchase actually grants. Each configured item the player already owns
    /// is replaced, and the list keeps the configured order. Example: items [owned artefact, 500
    /// credits, owned portrait] with a gold-boost fallbackItem. The artefact becomes the gold
    /// boost, the credits stay, and the portrait takes the first shared fallback whose type is not
    /// yet listed. That is the auto-tap boost, so the result is [gold boost, 500 credits, auto-tap
    /// boost].
    /// </summary>
    public List<BonusObject> SafeGetItems()
    {        
        List<BonusObject> items = new List<BonusObject>();
        List<BonusObject> fallbacks = BundlesManager.Instance.fallbacks;

        // Take user's equipped weapons/armor/robot/avatar duplicate into account
        bool fallbackTakenIntoAccount = false;
        for (int i = 0; i < this.items.Length; i++)
        {
            if (this.items[i] != null)
            {                
                if (CheckItemValidForBundle(this.items[i]))
                {
                    items.Add(this.items[i]);                                       
                }
                else
                {  
                    // It's a duplicate                  
                    if (CheckItemValidForBundle(fallbackItem) && !fallbackTakenIntoAccount)
                    {
                        items.Add(fallbackItem);
                        fallbackTakenIntoAccount = true;
                    }
                    else
                    {
                        // Add a random fallback, guaranteed to be a new item
                        bool found = false;                   

                        for (int j = 0; j < fallbacks.Count && !found; j++)
                        {
                            // The shared fallbacks are tried in the manager's order. One is taken
                            // only if no item of its bonus type is already in the result, so no
                            // reward type is granted twice.
                            BonusObject alreadyInList = items.Find(x => x != null && x.bonusType == fallbacks[j].bonusType);

                            if (alreadyInList == null)
                            {
                                // Cloned so later changes to the granted item do not reach the
                                // shared fallback template.
                                items.Add(fallbacks[j].Clone());
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            // All fallback types are already present, so the slot is dropped and
                            // the result is shorter than the configured item count.
                            Debug.LogWarning("[Bundle] No valid fallback. :(");
                        }
                    }
                }                
            }
        }
        return items;
    }

    /// <summary>
    /// Grants the SafeGetItems list, counts the purchase, opens chest screens and then notifies
    /// listeners. nbPurchases is raised before the notification, so listeners that call IsActive or
    /// isExpired already see the new count.
    /// </summary>
    public void Purchase()
    {   
        int nbChests = 0;
        List<BonusObject> items = SafeGetItems();
        // Collect items                
        foreach (BonusObject item in items)
        {
            if (item != null)
            {
                if (item.bonusType == BonusType.LegendaryChest)
                {
                    // Only the last legendary chest item in the list sets this; the count is later
                    // passed to GuaranteeLegendary.
                    nbChests = (int)item.bonusNumber;
                }

                BonusManager.Instance.Collect(item, false, true);
            }            
        }

        nbPurchases++;   

        // OpenChests walks the configured items field, not the substituted list granted above.
        OpenChests(nbChests);

        NotificationCenter.PostNotification("onPurchase", this);  
    }

    /// <summary>
    /// Opens at most one chest screen: the first chest type in items that the player currently
    /// holds. chestsToOpen is the player's whole stock of that type, not just the bundle's share.
    /// Null slots are skipped. Inside the switch, continue moves on to the next item.
    /// </summary>
    public void OpenChests(int nbChests)
    {
        // Open bundle's chests
        foreach (BonusObject item in items)
        {
            if (item == null)
            {
                continue;
            }

            switch (item.bonusType)
            {
                case BonusType.MysteryChest:
                    if (InventoryManager.Instance.mysteryChestNumber <= 0)
                    {
                        continue;
                    }

                    GameplayScene.Instance.openMysteryChestScreen.chestsToOpen = (int)InventoryManager.Instance.mysteryChestNumber;
                    GameplayScene.Instance.openMysteryChestScreen.OpenChest(BonusType.MysteryChest, "store_bundle", false);
                    return;

                case BonusType.LegendaryChest:                
                    if (InventoryManager.Instance.legendaryChestNumber <= 0)
                    {
                        continue;
                    }

                    GameplayScene.Instance.openLegendaryChestScreen.chestsToOpen = (int)InventoryManager.Instance.legendaryChestNumber;
                    // Set before the screen opens, so the bundle's legendary count is registered
                    // before the chests are opened.
                    BonusManager.Instance.GuaranteeLegendary(nbChests);
                    GameplayScene.Instance.openLegendaryChestScreen.OpenChest(BonusType.LegendaryChest, "store_bundle", false);
                    return;

                case BonusType.ArenaGoldChest:
                    if (InventoryManager.Instance.arenaGoldChestNumber <= 0)
                    {
                        continue;
                    }

                    GameplayScene.Instance.openArenaGoldChestScreen.chestsToOpen = (int)InventoryManager.Instance.arenaGoldChestNumber;
                    GameplayScene.Instance.openArenaGoldChestScreen.OpenChest(BonusType.ArenaGoldChest, "store_bundle", false);
                    return;
            }
        }
    }

    /// <summary>
    /// True only from activation until expiration, expiration excluded, and while purchases
    /// remain.
    /// </summary>
    public bool IsActive()
    {       
        // Check if max nb purchases reached
        if (maxPurchases != 0 && nbPurchases >= maxPurchases)
        {
            return false;
        }

        if (activationDate == default(DateTime))
        {
            return false;
        }

        DateTime now = DateTime.Now;
        // Example: activated 10 hours ago with a 48-hour duration, this is true and TimeLeft gives
        // about 38 hours.
        if (activationDate <= now && expirationDate > now)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Zero for a bundle that is not running, so callers never get a negative span.
    /// </summary>
    public TimeSpan TimeLeft()
    {
        if (!IsActive())
        {
            return TimeSpan.Zero;
        }

        return expirationDate - DateTime.Now;
    }

    /// <summary>
    /// Unlike IsActive, this latches: once either condition has been seen, later reads return true
    /// at once, even if nbPurchases or the clock would say otherwise.
    /// </summary>
    public bool isExpired
    {
        get
        {
            if (_isExpired)
            {
                return _isExpired;
            }

            // Check if max nb purchases reached
            if (maxPurchases != 0 && nbPurchases >= maxPurchases)
            {
                _isExpired = true;
            }

            // Check if expired
            if (expirationDate != default(DateTime) && expirationDate < DateTime.Now)
            {
                _isExpired = true;
            }

            return _isExpired;
        }

        set
        {
            _isExpired = value;
        }
    }
}

/// <summary>
/// Lazily created singleton. ResetInstance drops it, and the next Instance access builds a fresh
/// one with an empty bundle list.
/// </summary>
public class BundlesManager
{    
    private static BundlesManager _instance;
    public List<Bundle> bundles;
    /// <summary>
    /// Public flag read by ReloadBundleIfChanged, which reloads and then clears it.
    /// </summary>
    public bool bundleReloadPending = false;

    /// <summary>
    /// The shared fallback templates for SafeGetItems. Their order sets which one is picked first.
    /// </summary>
    public List<BonusObject> fallbacks
    {
        get;
        protected set;
    }

    public static BundlesManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new BundlesManager();
            }

            return _instance;
        }
    }

    public static void ResetInstance()
    {
        _instance = null;
    }

    private BundlesManager() : base()
    {
        bundles = new List<Bundle>();
        fallbacks = new List<BonusObject>();
        BonusObject fallback = new BonusObject();
        fallback.bonusType = BonusType.AutoTapBoost;
        fallback.bonusNumber = 1440; // 24H of autotap boost
        fallbacks.Add(fallback);

        fallback = new BonusObject();
        fallback.bonusType = BonusType.GoldBoost;
        fallback.bonusNumber = 1440; // 24H of gold boost
        fallbacks.Add(fallback);

        fallback = new BonusObject();
        fallback.bonusType = BonusType.Credits;
        fallback.bonusNumber = 1000; // 1K credits fallback
        fallbacks.Add(fallback);
    }

    // Backend version
    public void LoadBundles()
    {
        int numSlots = SwrveManager.Instance.GetNumberOfBundleSlots();

        for (int i = 0; i < numSlots; i++)
        {
            try
            {
                string bundleId = SwrveManager.Instance.GetBundleParameter<string>(i, "bundleId", string.Empty);
                if (string.IsNullOrEmpty(bundleId))
                {
                    Debug.Log(string.Format("Bundle slot id invalid for slot {0}", i));
                    continue;
                }

                // The slot is read into a new bundle, so a slot that fails a check below leaves the
                // listed bundle as it was. A listed bundle's fallback and state carry over.
                Bundle listedBundle = GetBundleForBundleId(bundleId);
                Bundle bundle = new Bundle();
                bundle.bundleId = bundleId;
                if (listedBundle != null)
                {
                    bundle.fallbackItem = listedBundle.fallbackItem;
                    bundle.activationDate = listedBundle.activationDate;
                    bundle.nbPurchases = listedBundle.nbPurchases;
                    // Reading isExpired on the listed bundle may latch it first, so an old bundle
                    // that has expired stays expired.
                    bundle.isExpired = listedBundle.isExpired;
                }

                // Parse locale - Mandatory
                bundle.localePrefix = SwrveManager.Instance.GetBundleParameter<string>(i, "localePrefix", string.Empty);
                if (string.IsNullOrEmpty(bundle.localePrefix))
                {
                    Debug.LogError(string.Format("Bundle slot locale invalid for slot {0}", i));
                    continue;
                }

                // Parse rest of parameters - Mandatory
                bundle.duration = TimeSpan.FromHours(SwrveManager.Instance.GetBundleParameter<float>(i, "durationHours", 0));
                // Example: a missing durationHours gives the default 0, which becomes
                // TimeSpan.Zero, and the slot is rejected.
                if (bundle.duration == TimeSpan.Zero)
                {
                    Debug.LogError(string.Format("Bundle slot duration invalid for slot {0}", i));
                    continue;
                }

                bundle.items = new BonusObject[3];
                Boolean itemParseSuccess = true;
                // Four parameter sets: indices 0 to 2 fill items and index 3 is the optional
                // fallback. If slot 4 is empty, the fallback carried over from a listed bundle
                // stays in place.
                for (int j = 0; j < 4; j++)
                {
                    // Item parameters are 1-based
                    string itemTypeParamName = string.Format("itemType_{0}", j + 1);
                    string itemQuantityParamName = string.Format("itemQuantity_{0}", j + 1);
                    BonusType bonusType = BonusManager.Instance.BonusTypeFromBonusString(SwrveManager.Instance.GetBundleParameter<string>(i, itemTypeParamName, string.Empty));
                    if (bonusType == BonusType.None)
                    {
                        // Last item is the fallback item, could be empty
                        if (j == 3)
                        {
                            continue;
                        }

                        // Items 1 to 3 are required. The first invalid one rejects the whole slot.
                        Debug.LogError(string.Format("Bonus type invalid: {0}", SwrveManager.Instance.GetBundleParameter<string>(i, itemTypeParamName, string.Empty)));
                        itemParseSuccess = false;
                        break;
                    }                    
                    BonusObject item = new BonusObject();
                    item.bonusType = bonusType;
                    item.isStaticBonus = true;

                    // 3 of the bonuses require a special type string
                    if (bonusType == BonusType.ProfilePortrait || bonusType == BonusType.Artefact || bonusType == BonusType.Object)
                    {
                        // For these three types the quantity parameter carries an inventory id
                        // instead of a count.
                        item.inventoryItemId = SwrveManager.Instance.GetBundleParameter<string>(i, itemQuantityParamName, string.Empty);
                        if (bonusType == BonusType.ProfilePortrait)
                        {
                            // Check for invalid avatar id
                            if (GraphicsManager.Instance.avatars.GetAvatar(item.inventoryItemId, false).id == "Generic Armor 1")
                            {
                                Debug.LogWarning(string.Format("Cannot find avatar id: " + item.inventoryItemId));
                                itemParseSuccess = false;
                            }
                        }
                        else
                        {
                            // Check for invalid artefact id
                            InventoryObject artefact = InventoryManager.Instance.GetInventoryItem(item.inventoryItemId);
                            if (artefact == null)
                            {
                                Debug.LogWarning(string.Format("Cannot find artefact id: " + item.inventoryItemId));
                                itemParseSuccess = false;
                            }
                        }

                        if (!itemParseSuccess)
                        {
                            break;
                        }
                    }
                    else
                    {
                        // Read as a double, so a quantity such as 1440 boost minutes stays exact.
                        item.bonusNumber = SwrveManager.Instance.GetBundleParameter<double>(i, itemQuantityParamName, 0);
                    }

                    // The last item is the fallback item
                    if (j == 3)
                    {
                        bundle.fallbackItem = item;
                    }
                    else
                    {
                        bundle.items[j] = item;
                    }
                }

                if (!itemParseSuccess)
                {
                    Debug.LogError(string.Format("Bundle slot bonuses invalid for slot {0}", i));
                    continue;
                }

                bundle.priceCredits = SwrveManager.Instance.GetBundleParameter<int>(i, "priceCredits", 0);             
                bundle.storeProductId = SwrveManager.Instance.GetBundleParameter<string>(i, "sku", string.Empty);	                
                if (bundle.storeProductId == "none")
                {
                    // Swrve has no direct support for null strings, by convention we use "none" instead
                    bundle.storeProductId = string.Empty;
                }

                // Check that we have at least one way for purchasing the bundle
                if (string.IsNullOrEmpty(bundle.storeProductId) && bundle.priceCredits == 0)
                {
                    Debug.LogError(string.Format("Bundle slot invalid for slot {0} - neither sku or credit price set", i));
                    continue;
                }

                // Parse the rest (optional)                
                bundle.vipPoints = SwrveManager.Instance.GetBundleParameter<int>(i, "vipPoints", 0);
                bundle.maxPurchases = SwrveManager.Instance.GetBundleParameter<int>(i, "maxPurchases", 0);
                bundle.minStage = SwrveManager.Instance.GetBundleParameter<int>(i, "minStage", 0);
                bundle.maxStage = SwrveManager.Instance.GetBundleParameter<int>(i, "maxStage", 0);
                bundle.minLevel = SwrveManager.Instance.GetBundleParameter<int>(i, "minLevel", 0);
                bundle.maxLevel = SwrveManager.Instance.GetBundleParameter<int>(i, "maxLevel", 0);
                bundle.minTierUnlocked = SwrveManager.Instance.GetBundleParameter<int>(i, "minTierUnlocked", 0);               
                bundle.isEnabled = SwrveManager.Instance.GetBundleParameter<bool>(i, "isEnabled", false);
                bundle.priority = SwrveManager.Instance.GetBundleParameter<int>(i, "priority", 100);                
                // Defaults make a slot with no optional data unlimited, unbounded, disabled and
                // priority 100.
                bundle.multiplier = SwrveManager.Instance.GetBundleParameter<float>(i, "multiplier", 1);

                // All parameters validated: a new bundle is added, a listed one is replaced
                if (listedBundle == null)
                {
                    bundles.Add(bundle);                         
                }
                else
                {
                    // Writes at the listed bundle's own index, so the list order is unchanged
                    // until the sort below.
                    bundles[bundles.IndexOf(listedBundle)] = bundle;
                }        
            }
            catch (Exception ex)
            {
                Debug.LogWarning("[BundlesManager] Cannot load bundle in slot : " + i + ". Exception thrown: " + ex.Message);
            }
        }

        // Sort the bundles by priority
		if (bundles.Count > 1)
		{
			// Ascending: a bundle with priority 1 comes before one with the default 100.
			bundles.Sort((Bundle a, Bundle b) =>
	        {
	            return a.priority.CompareTo(b.priority);
	        });
		}
    }

    /// <summary>
    /// Loads bundles from the design CSV files. A row whose bundle_id is already listed updates
    /// that Bundle in place, keeping its runtime state; new ids are appended. Rows are not
    /// validated the way LoadBundles checks slots, and isEnabled, priority and multiplier are not
    /// read, so new bundles keep the field defaults. The list is not re-sorted.
    /// </summary>
    public void LoadBundlesFromCSV()
    {
        List<CSVData> csvs = CSVLoader.LoadMultiple("GameDesign/bundles");

        foreach (CSVData csv in csvs)
        {
            string id = csv["bundle_id"];
            Bundle bundle = GetBundleForBundleId(id);
            if (bundle == null)
            {
                bundle = new Bundle();
                bundle.bundleId = csv["bundle_id"];
            }

            bundle.localePrefix = csv["locale_prefix"];
            bundle.duration = TimeSpan.FromHours(csv.DoubleValue("duration_hours"));

            bundle.items = new BonusObject[3];

            for (int i = 0; i < 3; i++)
            {
                string itemTypeParamName = string.Format("item_id_{0}", i + 1);
                string itemQuantityParamName = string.Format("item_number_{0}", i + 1);

                // An unknown type leaves that item slot null after logging; the row is still
                // loaded.
                BonusType bonusType = BonusManager.Instance.BonusTypeFromBonusString(csv[itemTypeParamName]);

                if (bonusType != BonusType.None)
                {
                    BonusObject item = new BonusObject();
                    item.bonusType = bonusType;
                    // As in the backend slots, the number column carries the inventory id of these
                    // types.
                    if (bonusType == BonusType.ProfilePortrait || bonusType == BonusType.Artefact || bonusType == BonusType.Object)
                    {
                        item.inventoryItemId = csv[itemQuantityParamName];
                    }
                    else
                    {
                        item.bonusNumber = csv.IntValue(itemQuantityParamName);
                    }
                    item.isStaticBonus = true;
                    bundle.items[i] = item;
                }
                else
                {
                    Debug.LogError(string.Format("Bonus type invalid: {0}", csv[itemTypeParamName]));
                }
            }

            bundle.priceCredits = csv.IntValue("price_credits");
            bundle.storeProductId = csv["sku"];
            bundle.vipPoints = csv.IntValue("vip_points");
            bundle.maxPurchases = csv.IntValue("max_purchases");            
            bundle.minStage = csv.IntValue("min_stage");
            bundle.maxStage = csv.IntValue("max_stage");
            bundle.minLevel = csv.IntValue("min_level");
            bundle.maxLevel = csv.IntValue("max_level");
            bundle.minTierUnlocked = csv.IntValue("tier_unlocked");

            // Looked up again because the bundle created above is not in the list yet. Only new
            // bundles are appended, which keeps ids unique.
            if (GetBundleForBundleId(id) == null)
            {
                bundles.Add(bundle);
            }
        }       
    }

    /// <summary>
    /// Returns the first running bundle in priority order, or null.
    /// </summary>
    public Bundle GetActiveBundle()
    {
        foreach (Bundle bundle in bundles)
        {
            if (bundle.IsActive())
            {
                return bundle;
            }
        }

        return null;
    }

    /// <summary>
    /// First match wins. Bundles that use credits only keep an empty product id after LoadBundles.
    /// </summary>
    public Bundle GetBundleForProductId(string productId)
    {
        foreach (Bundle bundle in bundles)
        {
            if (bundle.storeProductId == productId)
            {
                return bundle;
            }
        }

        return null;
    }

    public Bundle GetBundleForBundleId(string id)
    {
        foreach (Bundle bundle in bundles)
        {
            if (bundle.bundleId == id)
            {
                return bundle;
            }
        }

        return null;
    }

    /// <summary>
    /// Keeps at most one bundle started per call. When none is running, bundles are tried in
    /// priority order and the loop stops at the first that activates; each successful Activate
    /// shows the new-bundle prompt.
    /// </summary>
    public void Update()
    {
        // If bundle is currently active, do not update
        Bundle activeBundle = GetActiveBundle();
        if (activeBundle == null)
        {
            // Attempt to activate each bundle until one succeeds
            foreach (Bundle bundle in bundles)
            {
                bundle.Activate();
                if (bundle.IsActive())
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Reloads and then runs Update in the same call, so a newly loaded bundle can start at once.
    /// The flag is cleared only after both steps.
    /// </summary>
    public void ReloadBundleIfChanged()
    {
        if (bundleReloadPending)
        {
            LoadBundles();
            Update();

            bundleReloadPending = false;
        }        
    }
}
