/*
 * Drives the in-game store screen. It shows chest, boost, credit, special-offer and bundle panels,
 * and it turns button presses into chest openings, confirmation windows and purchases. Awake
 * adjusts the scroll layout and subscribes to the purchase notification. OnEnable rebuilds the
 * offer and bundle panels and restores the scroll content height, and Update then spreads the
 * refresh work over a seven-frame cycle. Timer and count labels are rewritten only when a cached
 * value changes; the caches start at -1 so the first check always writes. Chest and boost
 * purchases go through confirmation windows whose close callbacks check credits, spend them and
 * hand chests to the open-chest screens.
 */
using Logic;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A MonoBehaviour that reads state from the store, inventory, bonus, VIP, guild, tutorial and
/// bundle singletons and writes it into inspector-assigned UI. It owns the special-offer and bundle
/// panel instances it creates under the scroll content.
/// </summary>
public class StoreScreen : MonoBehaviour
{
    #region fields and properties

    // inspector
    public Text[] boostCostLabels;
    /// <summary>
    /// boostCostLabels and boostNameLabels are indexed by boost rank, from 0 up to StoreManager's
    /// boost count, so each array needs at least that many entries. thirdBoostIconRoot holds the
    /// icon of rank 2 only, and that icon is rebuilt whenever the boost labels are rebuilt.
    /// </summary>
    public Text[] boostNameLabels;
    public RectTransform thirdBoostIconRoot;

    // regular chests
    public GameObject freeChestParent;
    /// <summary>
    /// Each chest kind has a parent object plus count and availability labels. Each UpdateChests
    /// pass activates exactly one of the seven chest parents and deactivates the other six.
    /// </summary>
    public GameObject freeChestOpenButton;
    public GameObject freeChestReadyPanel;
    public GameObject freeChestTimerPanel;
    public Text freeChestTimerLabel;
    public GameObject bountyChestParent;
    public Text bountyChestNumberLabel;
    public Text bountyChestAvailable;
    public GameObject goldChestParent;
    public Text goldChestNumberLabel;
    public Text goldChestAvailable;
    public GameObject silverChestParent;
    public Text silverChestNumberLabel;
    public Text silverChestAvailable;
    public GameObject bronzeChestParent;
    public Text bronzeChestNumberLabel;
    public Text bronzeChestAvailable;
    public GameObject mysteryChestParent;
    public Text mysteryChestNumberLabel;
    public Text mysteryChestAvailable;
    public GameObject legendaryChestParent;
    public Text legendaryChestNumberLabel;
    public Text legendaryChestAvailable;
    /// <summary>
    /// Cost labels are written by UpdateStrings and recoloured by UpdateChests, according to
    /// whether the player's credits cover the cost.
    /// </summary>
    public Text mysteryChestCostLabel;
    public Text mysteryChestBundleText;
    public Text legendaryChestCostLabel;
    public Text legendaryChestBundleText;
    /// <summary>
    /// Shown only while the legendaryChest or offerings tutorial is current; pressing the legendary
    /// chest then grants a chest instead of asking for credits.
    /// </summary>
    public GameObject openLegendaryChestButton;

    // gold chest
    public GameObject goldChestOpen;
    /// <summary>
    /// goldChestOpen and goldChestPrice are never shown together: the first is shown when
    /// goldChestNumber is positive, the second when it is zero or below.
    /// </summary>
    public GameObject goldChestPrice;
    public Text goldChestCostLabel;
    public Text goldChestAmountLabel;
    public Text goldChestBundleText;

    /// <summary>
    /// Bundle text for resetting ability timers, filled only during the full boost rebuild in
    /// UpdateBoosts.
    /// </summary>
    public Text resetAbilityTimersBundleText;

    // boosts
    public GameObject autoTapBoostBuyButton;
    /// <summary>
    /// The buy button and the active marker swap when the auto tap boost becomes active; the
    /// time-left label counts down only while the boost is active.
    /// </summary>
    public GameObject autoTapBoostActiveMarker;
    public Text autoTapBoostTimeLeftLabel;
    public Text autoTapBoostBundleText;

    public GameObject damageBoostBuyButton;

    // scroll
    public RectTransform chestPanel;
    /// <summary>
    /// Scroll targets for ScrollTo; their anchored y positions decide the normalized scroll
    /// position.
    /// </summary>
    public RectTransform creditsPanel;
    public GuildGiftsPanel guildGifts;
    public CreditsPanel creditsView;
    public DailyCreditsPanel dailyCreditsPanel;
    public DailySpecialsPanel dailySpecialsPanel;
    /// <summary>
    /// Its content holds the vertical layout group that receives the safe-area padding, and it is
    /// also the parent of every created offer and bundle panel.
    /// </summary>
    public ScrollRect _scrollRect;
    /// <summary>
    /// Added to a target's anchored y before conversion, which moves the computed scroll position
    /// by 90 content units toward the top.
    /// </summary>
    const float ScrollVerticalOffset = 90f;

    public Text refreshOfferCostLabel;
    public Text freeChestDescriptionLabel;
    public Text freeChestDescriptionLabelCollected;

    // private
    private int currentOfferIndex = -1;

    /// <summary>
    /// Panels instantiated from Resources prefabs while their offer is active, null when none has
    /// been created. UpdateSpecialOfferPanel receives these fields by ref so it can assign a new
    /// instance to them.
    /// </summary>
    private StorePanel starterPackPanel;
    private StorePanel arenaPackPanel;
    private StorePanel tier2PackPanel;
    private StorePanel tier3PackPanel;
    private StorePanel tier4PackPanel;
    private StorePanel xmassPackPanel;
    private BundlePanel bundlePanel;

    /// <summary>
    /// Seconds component of the last time written to each offer or bundle timer label; -1 forces
    /// the next check to write. The comparison uses TimeSpan.Seconds (0 to 59). For example,
    /// 1:05:30 followed by another 1:05:30 writes nothing, and 1:05:29 rewrites the label.
    /// </summary>
    private int _starterPackSeconds = -1;
    private int _arenaPackSeconds = -1;
    private int _xmassPackSeconds = -1;
    private int _bundleSeconds = -1;

    /// <summary>
    /// While true, UpdateBoosts only recolours the cost labels. ForceRefresh sets it to false, so
    /// the next UpdateBoosts rewrites costs, names, the third icon and the bundle texts, then sets
    /// it back to true. Because it starts at true, the first full pass waits for the first
    /// ForceRefresh.
    /// </summary>
    private bool _boostsInitialized = true;
    private int _autoTapSeconds = -1;

    /// <summary>
    /// Scroll content height captured in Awake and restored on every OnEnable.
    /// </summary>
    private float originalScrollContentSize;
    /// <summary>
    /// Mirrors StoreManager.productsInitialized as of the last InitializeCreditsInfo call;
    /// UpdateCredits keeps calling InitializeCreditsInfo while it is false.
    /// </summary>
    public bool creditsPricesInfoInitialized = false;

    /// <summary>
    /// Last written timer seconds for tier offers 2, 3 and 4, at indices 0, 1 and 2; the array is
    /// created lazily in UpdateSpecialOffers.
    /// </summary>
    int[] _tierOfferSeconds;
    /// <summary>
    /// VIP bonus values cached by InitializeCreditsInfo; UpdateCredits reinitializes when either
    /// live value differs from its cache.
    /// </summary>
    double _vipCreditsBoost;
    double _vipPointsBoost;

    // old chest numbers, dirty-checked per-frame to avoid setting texts each frame
    private int freeChestTimerSeconds = -1;
    /// <summary>
    /// Each starts at -1, below any real count, so the labels are written the first time that chest
    /// type is shown. A value is kept while another chest type takes over the slot.
    /// </summary>
    long oldBountyChestNumber = -1;
    long oldGoldChestNumber = -1;
    long oldSilverChestNumber = -1;
    long oldBronzeChestNumber = -1;
    long oldMysteryChestNumber = -1;
    long oldLegendaryChestNumber = -1;
    /// <summary>
    /// Last gold amount written to goldChestAmountLabel. Because it starts at 0, the label is first
    /// written once the bonus manager reports a non-zero amount.
    /// </summary>
    double _goldChestAmount = 0;

    #endregion

    /// <summary>
    /// Runs once per instance. The safe-area padding is added here so it is applied a single time,
    /// and the content height is read after that call for OnEnable to restore. The observer lets a
    /// completed purchase add or remove offer panels at once instead of waiting for the Update
    /// cycle.
    /// </summary>
    void Awake()
    {
        MoveScreenTopToSafeArea();
        originalScrollContentSize = _scrollRect.content.sizeDelta.y;

        NotificationCenter.AddObserver(OnPurchaseNotification, "onPurchase");
    }

    void MoveScreenTopToSafeArea()
    {
        // The safe area's y offset is added to both the top and the bottom padding, truncated to
        // an int; for example, 44.7 adds 44 on each side. Padding accumulates, so a second call
        // would add the offset again.
        Rect safeArea = GraphicsManager.Instance.GetSafeArea();

        VerticalLayoutGroup layout = _scrollRect.content.GetComponent<VerticalLayoutGroup>();
        layout.padding.top += (int) safeArea.y;
        layout.padding.bottom += (int)safeArea.y;
    }

    void OnPurchaseNotification(Notification note)
    {
        // Re-evaluates every special offer: a panel whose offer is no longer active is removed,
        // and an offer that became active gets a panel.
        UpdateSpecialOfferPanels();
    }

    void OnDestroy()
    {
        // Unregisters the handler added in Awake, using the same method and event name.
        NotificationCenter.RemoveObserver(OnPurchaseNotification, "onPurchase");
    }

    public void ForceRefresh()
    {
        // Marks the boosts for a full rebuild on the next UpdateBoosts call, which runs on frame 3
        // of the cycle.
        _boostsInitialized = false;
        // Uses only the Hours component of the wait time, so a wait of 4 h 30 min is shown as 4.
        // The collected variant copies the same text.
        freeChestDescriptionLabel.text = Locale.GetString("EVERY_X_HOURS", BonusManager.Instance.freeChestWaitTime.Hours).ToUpper();

        freeChestDescriptionLabelCollected.text = freeChestDescriptionLabel.text;
    }

    void OnEnable()
    {
        // A chest scroll cut off by the screen's deactivation ended with its coroutine.
        scrollingStarted = false;

        // Products are initialized lazily the first time the store is shown, if the store manager
        // has not done so already.
        if (!StoreManager.Instance.productsInitialized)
        {
            StoreManager.Instance.InitializeProducts();
        }

        TutorialManager.Instance.HideNewBundlePrompt();

        // Offer panels are re-evaluated and the bundle panel refreshed with force before the
        // content height is reset.
        UpdateSpecialOfferPanels();
        UpdateBundlePanel(true);

        // Restores the height captured in Awake and keeps the current width.
        _scrollRect.content.sizeDelta = new Vector2(_scrollRect.content.sizeDelta.x, originalScrollContentSize);

        // strings
        UpdateStrings();

        // A remote resource attribute chooses where the monthly card panel sits, and sibling order
        // is its vertical place in the layout group. 'top' makes it the first child, and 'middle'
        // moves it to one less than creditsPanel's current index. Any other value, including the
        // default 'bottom', makes it the last child. Panels created later with SetAsFirstSibling
        // shift these indices.
        string monthlyCardPosition = SwrveManager.Instance.GetSwrveResourceAttribute<string>("monthlycard_position","position","bottom");
           
        if (monthlyCardPosition == "top")
        {
            dailyCreditsPanel.transform.SetAsFirstSibling();
        }
        else if (monthlyCardPosition == "middle")
        {
            dailyCreditsPanel.transform.SetSiblingIndex(creditsPanel.transform.GetSiblingIndex() - 1);
        }
        else
        {
            dailyCreditsPanel.transform.SetAsLastSibling();
        }
    }

    public void UpdateStrings()
    {
        // Costs are formatted with FormatNumber, and each bundle text combines the bundle count
        // and bundle cost through BUNDLE_TEXT. This runs from OnEnable, so prices changed while
        // the screen is hidden appear the next time it opens.
        mysteryChestCostLabel.text = CommonUtils.FormatNumber(StoreManager.Instance.mysteryChestCost, true);
        mysteryChestBundleText.text = Locale.GetString("BUNDLE_TEXT", StoreManager.Instance.mysteryChestBundleNumber, StoreManager.Instance.mysteryChestBundleCost);
        legendaryChestCostLabel.text = CommonUtils.FormatNumber(StoreManager.Instance.legendaryChestCost, true);
        legendaryChestBundleText.text = Locale.GetString("BUNDLE_TEXT", StoreManager.Instance.legendaryChestBundleNumber, StoreManager.Instance.legendaryChestBundleCost);
        goldChestCostLabel.text = CommonUtils.FormatNumber(StoreManager.Instance.goldChestCost, true);
        goldChestBundleText.text = Locale.GetString("BUNDLE_TEXT", StoreManager.Instance.goldChestBundleNumber, StoreManager.Instance.goldChestBundleCost);
    }

    public StorePanel LoadStorePanel(string prefabName)
    {
        // Loads the prefab from Resources under Hud/StorePanels and instantiates it under the
        // scroll content with worldPositionStays false, so it takes the layout's local placement.
        // As the first sibling, it appears at the top of the list.
        StorePanel storePrefab = Resources.Load<StorePanel>("Hud/StorePanels/" + prefabName);
        StorePanel panel = Instantiate(storePrefab, _scrollRect.content, false);
        panel.transform.SetAsFirstSibling();
        return panel;
    }

    /// <summary>
    /// Creates a panel only when the offer is active and no panel exists yet, so repeated calls
    /// leave an existing panel untouched. The ref parameter writes a new instance back into the
    /// caller's field.
    /// </summary>
    void UpdateSpecialOfferPanel(ref StorePanel panel, SpecialOffer offer, string prefabName, string productName)
    {
        if (offer.IsActive())
        {
            if (panel == null)
            {
                panel = LoadStorePanel(prefabName);
                UpdateSpecialOffersIcons(productName, panel);

                // The multiplier label is optional per prefab. The value is truncated to an int,
                // so 2.5 shows as x2 and 3 as x3.
                if (panel.multiplier != null)
                {
                    panel.multiplier.text = string.Format("x{0}", (int)StoreManager.Instance.GetOfferMultiplier(productName));
                }

                // The listener captures productName and prefabName, so the info button opens the
                // window for the offer this panel was built for.
                panel.infoButton.onClick.AddListener(delegate
                {
                    GameplayScene.Instance.ShowOfferWindow(productName, prefabName);
                });
            }
        }
        else if (panel != null)
        {
            // When the offer is inactive, an existing panel's GameObject is destroyed.
            GameObject.Destroy(panel.gameObject);
        }
    }

    public void UpdateBundlePanel(bool force = false)
    {
        // Reloads the bundle data if it changed before asking for the active bundle, so the panel
        // reflects the latest definition.
        BundlesManager.Instance.ReloadBundleIfChanged();
        
        Bundle bundle = BundlesManager.Instance.GetActiveBundle();
        // With no active bundle, the panel is destroyed and the field cleared, so a later bundle
        // gets a fresh panel.
        if (bundle == null)
        {
            if (bundlePanel != null)
            {
                GameObject.Destroy(bundlePanel.gameObject);
                bundlePanel = null;
            }

            return;
        }

        if (bundlePanel == null)
        {
            // Created on demand at the top of the scroll content, like the offer panels.
            BundlePanel bundlePrefab = Resources.Load<BundlePanel>("Hud/StorePanels/Bundle");
            bundlePanel = Instantiate(bundlePrefab, _scrollRect.content, false);
            bundlePanel.transform.SetAsFirstSibling();
        }

        // force is passed through: OnEnable passes true, and the Update cycle uses the default
        // false.
        bundlePanel.UpdateBundlePanel(bundle, force);
    }

    /// <summary>
    /// Panels are created and removed only here, from OnEnable, the onPurchase notification and
    /// UpdateSpecialOffers (an offer can start while the screen is open). Each new panel
    /// becomes the first sibling, so offers loaded later in this method end up higher in the list.
    /// </summary>
    public void UpdateSpecialOfferPanels()
    {
        {
            // Each block fetches an offer and its product key and hands both, with the prefab
            // name, to UpdateSpecialOfferPanel.
            SpecialOffer tempStarter = StoreManager.Instance.GetStarterPackOffer();
            UpdateSpecialOfferPanel(ref starterPackPanel, tempStarter, "StarterOffer", StoreManager.Instance.GetStarterPackKey());
        }
        {
            SpecialOffer arenaOffer = StoreManager.Instance.GetArenaPackOffer();
            UpdateSpecialOfferPanel(ref arenaPackPanel, arenaOffer, "ArenaOffer", StoreManager.Instance.GetArenaPackKey());
        }
        {
            // Tier offers 2, 3 and 4 use the prefabs TierOffer2 to TierOffer4 and each tier's own
            // pack key.
            SpecialOffer tier2Offer = StoreManager.Instance.GetTierOffer(2);
            UpdateSpecialOfferPanel(ref tier2PackPanel, tier2Offer, "TierOffer2", StoreManager.Instance.GetTierPackKey(2));
            
            SpecialOffer tier3Offer = StoreManager.Instance.GetTierOffer(3);
            UpdateSpecialOfferPanel(ref tier3PackPanel, tier3Offer, "TierOffer3", StoreManager.Instance.GetTierPackKey(3));
            
            SpecialOffer tier4Offer = StoreManager.Instance.GetTierOffer(4);
            UpdateSpecialOfferPanel(ref tier4PackPanel, tier4Offer, "TierOffer4", StoreManager.Instance.GetTierPackKey(4));
        }
        {
            SpecialOffer tempXMass = StoreManager.Instance.GetXMassOffer();
            // The xmass panel is created or removed only while the remote xmass_pack flag is
            // enabled; while the flag is off, this call leaves xmassPackPanel as it is.
            bool xmassPackEnabled = SwrveManager.Instance.GetSwrveResourceAttribute<bool>("xmass_pack", "enabled", false);
            if (xmassPackEnabled)
            {
                UpdateSpecialOfferPanel(ref xmassPackPanel, tempXMass, "XMassOffer", StoreManager.Instance.GetXmassPackKey());
            }
        }
    }

    private void UpdateSpecialOffersIcons(string productKey, StorePanel panel)  
    {
        // Prefabs without icon roots skip the lookup entirely.
        if(panel.iconRoots.Length == 0)
        {
            return;
        }

        BonusObject[] offerObjects = StoreManager.Instance.GetSpecialOfferObjects(productKey);

        // The first three bonus objects of the offer fill the first three icon roots in order, and
        // the graphics manager creates each icon under its root.
        for (int i = 0; i < 3; ++i) 
        {
            BonusObject bonusObject = offerObjects[i];
            GraphicsManager.Instance.GetBonusSpriteForType( bonusObject.bonusType,
                                                            bonusObject.inventoryItemId,
                                                            panel.iconRoots[i], true );
        }
    }

    private void InitializeCreditsInfo()
    {
        // Copies the store's product state. While products are not initialized, the flag stays
        // false and UpdateCredits calls this again on its next turn.
        creditsPricesInfoInitialized = StoreManager.Instance.productsInitialized;

        // Cached so that UpdateCredits can detect a change in either VIP bonus and redo this
        // initialization.
        _vipCreditsBoost = VipManager.Instance.VipBonusValue(BonusType.CreditBoostPermanent);
        _vipPointsBoost = VipManager.Instance.VipBonusValue(BonusType.VipPointsBoost);

        creditsView.Refresh();
        dailyCreditsPanel.Refresh();
    }

    void Update()
    {
        // Work is spread round-robin over seven frames, so each task runs once every seventh
        // frame, about 8.6 times a second at 60 fps. Frame 1 of the cycle does nothing.
        int frame = Time.frameCount % 7;
        if (frame == 0)
        {
            UpdateChests();
        }
        else if (frame == 1)
        {
            return;
        }
        else if (frame == 2) 
        {
            UpdateCredits();
        }
        else if (frame == 3)
        {
            UpdateBoosts();
        }
        else if (frame == 4) 
        {
            UpdateSpecialOffers();
        }
        else if (frame == 5) 
        {
            // The guild gifts panel is shown and refreshed only while the player is in a guild;
            // otherwise it is hidden.
            if(GuildManager.Instance.activeGuild != null)
            {
                guildGifts.gameObject.SetActive(true);
                guildGifts.UpdateContent();
            }
            else
            {
                guildGifts.gameObject.SetActive(false);
            }
        }
        else if (frame == 6) 
        {
            UpdateBundle();
        }
    }

    void UpdateSpecialOffers() 
    {
        // Panels are created or removed first, so the timer writes below find a panel for each
        // active offer that has one.
        UpdateSpecialOfferPanels();
        SpecialOffer offer = StoreManager.Instance.GetStarterPackOffer();
        if (offer.IsActive()) 
        {
            // The label is rewritten only when nothing has been written yet or the seconds
            // component has changed.
            TimeSpan offerExpireTime = offer.TimeLeft();
            if (_starterPackSeconds < 0 || offerExpireTime.Seconds != _starterPackSeconds) 
            {
                starterPackPanel.timerLabel.text = CommonUtils.StringFromTimeInterval(offerExpireTime);
                _starterPackSeconds = offerExpireTime.Seconds;
            }
        }

        offer = StoreManager.Instance.GetArenaPackOffer();
        if (offer.IsActive())
        {
            TimeSpan offerExpireTime = offer.TimeLeft();
            if (_arenaPackSeconds < 0 || offerExpireTime.Seconds != _arenaPackSeconds)
            {
                arenaPackPanel.timerLabel.text = CommonUtils.StringFromTimeInterval(offerExpireTime);
                _arenaPackSeconds = offerExpireTime.Seconds;
            }
        }

        // Created lazily with -1 in every slot, so the first timer check for each tier writes its
        // label.
        if (_tierOfferSeconds == null)
        {
            _tierOfferSeconds = new int[3];
            _tierOfferSeconds[0] = -1;
            _tierOfferSeconds[1] = -1;
            _tierOfferSeconds[2] = -1;
        }

        // i runs over tiers 2 to 4, and i - 2 maps them to slots 0 to 2; GetOfferPanel returns the
        // matching panel field.
        for (int i = 2; i <= 4; ++i)
        {
            offer = StoreManager.Instance.GetTierOffer(i);
            StorePanel panel = GetOfferPanel(i);
            if (offer.IsActive())
            {
                TimeSpan offerExpireTime = offer.TimeLeft();
                if (_tierOfferSeconds[i - 2] < 0 || offerExpireTime.Seconds != _tierOfferSeconds[i - 2])
                {
                    panel.timerLabel.text = CommonUtils.StringFromTimeInterval(offerExpireTime);
                    _tierOfferSeconds[i - 2] = offerExpireTime.Seconds;
                }
            }
        }

        offer = StoreManager.Instance.GetXMassOffer();
        if (offer.IsActive()) 
        {
            // The timer is written only while the remote flag is on, matching
            // UpdateSpecialOfferPanels, which creates the xmass panel only then.
            bool xmassPackEnabled = SwrveManager.Instance.GetSwrveResourceAttribute<bool>("xmass_pack", "enabled", false);
            if (xmassPackEnabled)
            {
                TimeSpan offerExpireTime = offer.TimeLeft();
                if (_xmassPackSeconds < 0 || offerExpireTime.Seconds != _xmassPackSeconds)
                {
                    xmassPackPanel.timerLabel.text = CommonUtils.StringFromTimeInterval(offerExpireTime);
                    _xmassPackSeconds = offerExpireTime.Seconds;
                }
            }
        }
    }

    private void UpdateBundle() 
    {
        // Requires both an active bundle and bundle.IsActive(). A missing panel is created through
        // UpdateBundlePanel, and its timer waits for the next turn of the cycle.
        Bundle bundle = BundlesManager.Instance.GetActiveBundle();
        if(bundle != null && bundle.IsActive())
        {
            if(bundlePanel == null)
            {
                UpdateBundlePanel();
                return;
            }

            // Refreshes the panel contents on every turn, then rewrites the expiry text only when
            // its seconds component changes.
            bundlePanel.UpdateBundlePanel(bundle);

            TimeSpan expireTime = bundle.TimeLeft();
            if (_bundleSeconds < 0 || expireTime.Seconds != _bundleSeconds)
            {
                bundlePanel.expirationText.text = Locale.GetString("BUNDLE_TIMER", CommonUtils.StringFromTimeInterval(expireTime));
                _bundleSeconds = expireTime.Seconds;
            }
        }
        else if (bundlePanel != null)
        {
            // With no usable bundle but an existing panel, UpdateBundlePanel reloads the bundle
            // data and destroys the panel when no active bundle remains.
            UpdateBundlePanel();
        }
    }

    StorePanel GetOfferPanel(int tier) 
    {
        // Maps tiers 2, 3 and 4 to their panel fields. Any other tier, and any tier whose panel
        // was never created, gives null.
        if (tier == 2) 
        {
            return tier2PackPanel;
        }
        else if (tier == 3) 
        {
            return tier3PackPanel;
        }
        else if (tier == 4) 
        {
            return tier4PackPanel;
        }

        return null;
    }

    void UpdateBoosts() 
    {
        // Full rebuild, done once after each ForceRefresh.
        if(!_boostsInitialized)
        {
            for (int i = 0; i < StoreManager.Instance.GetBoostNumber(); i++)
            {
                double newCost = StoreManager.Instance.GetBoostCostAtRank(i);
                // The cost is truncated to an int for display, so 149.9 shows as 149, while the
                // colour check compares the untruncated cost.
                boostCostLabels[i].text = ((int)newCost).ToString();
                if (InventoryManager.Instance.totalCredits >= newCost)
                {
                    boostCostLabels[i].color = CommonUtils.ColorEnoughCredits;
                }
                else
                {
                    boostCostLabels[i].color = CommonUtils.ColorNoCredits;
                }

                BonusObject boostObject = StoreManager.Instance.GetCurrentBoostAtRank(i);

                boostNameLabels[i].text = CommonUtils.GetBonusObjectNameLocalized(boostObject, true).ToUpper();

                if (i == 2) // third boost can change dynamically, different icon
                {
                    if (thirdBoostIconRoot.childCount > 0)
                    {
                        Destroy(thirdBoostIconRoot.GetChild(0).gameObject); // get rid of the old one
                    }

                    GraphicsManager.Instance.GetBonusSpriteForType(boostObject.bonusType, boostObject.inventoryItemId, thirdBoostIconRoot);
                }
            }

            // The bundle amount is formatted with no decimals plus 'h', so 24.0 becomes 24h, then
            // placed into BUNDLE_TEXT with the auto tap bundle cost.
            double autoTapBundleHours = StoreManager.Instance.GetBundleAmountForBonus(BonusType.AutoTapBoost);
            string autoTapBundleHoursText = autoTapBundleHours.ToString("F0") + "h";
            autoTapBoostBundleText.text = Locale.GetString("BUNDLE_TEXT", autoTapBundleHoursText, StoreManager.Instance.autoTapBundleCost);
            resetAbilityTimersBundleText.text = Locale.GetString("BUNDLE_TEXT", StoreManager.Instance.GetBundleAmountForBonus(BonusType.ResetAbilityTimers), StoreManager.Instance.rechargeAbilitiesBundleCost);
            _boostsInitialized = true;
        }
        else
        {
            // just refresh color codes for current boost costs
            for (int i = 0; i < StoreManager.Instance.GetBoostNumber(); i++)
            {
                double newCost = StoreManager.Instance.GetBoostCostAtRank(i);
                if (InventoryManager.Instance.totalCredits >= newCost)
                {
                    boostCostLabels[i].color = CommonUtils.ColorEnoughCredits;
                }
                else
                {
                    boostCostLabels[i].color = CommonUtils.ColorNoCredits;
                }
            }
        }

        // Whatever the rebuild flag, the auto tap state is checked on every turn. While the boost
        // is active, the buy button is hidden and a countdown to the expiry date is shown,
        // measured against local DateTime.Now.
        if (InventoryManager.Instance.AutoTapBoostActive)
        {
            autoTapBoostBuyButton.SetActive(false);
            autoTapBoostActiveMarker.SetActive(true);

            TimeSpan expireTime = InventoryManager.Instance.autoTapBoostExpiryDate - DateTime.Now;
            if (_autoTapSeconds < 0 || expireTime.Seconds != _autoTapSeconds)
            {
                autoTapBoostTimeLeftLabel.text = CommonUtils.StringFromTimeInterval(expireTime);
                _autoTapSeconds = expireTime.Seconds;
            }
        }
        else
        {
            autoTapBoostBuyButton.SetActive(true);
            autoTapBoostActiveMarker.SetActive(false);
        }
    }

    void UpdateCredits() 
    {
        // Initializes on the first turn and keeps retrying until the store's products are ready.
        if (!creditsPricesInfoInitialized)
        {
            InitializeCreditsInfo();
        }

        // A change in either VIP bonus value since the last initialization triggers another
        // initialization.
        if(_vipCreditsBoost != VipManager.Instance.VipBonusValue(BonusType.CreditBoostPermanent) ||
           _vipPointsBoost != VipManager.Instance.VipBonusValue(BonusType.VipPointsBoost))
        {        
            InitializeCreditsInfo();
        }

        // Both panels are refreshed on every turn; on a turn that also initialized, they are
        // refreshed twice.
        creditsView.Refresh();
        dailyCreditsPanel.Refresh();
    }

    void UpdateChests() 
    {
        // update credits costs labels colors
        if (InventoryManager.Instance.totalCredits >= StoreManager.Instance.mysteryChestCost)
        {
            mysteryChestCostLabel.color = CommonUtils.ColorEnoughCredits;
        }
        else
        {
            mysteryChestCostLabel.color = CommonUtils.ColorNoCredits;
        }

        if (InventoryManager.Instance.totalCredits >= StoreManager.Instance.legendaryChestCost)
        {
            legendaryChestCostLabel.color = CommonUtils.ColorEnoughCredits;
        }
        else
        {
            legendaryChestCostLabel.color = CommonUtils.ColorNoCredits;
        }

        // The free chest is either ready, showing the open button and the ready panel, or counting
        // down to freeChestDate. In the countdown case, the label is rewritten when its seconds
        // component changes.
        if (BonusManager.Instance.freeChestAvailable)
        {
            freeChestOpenButton.SetActive(true);
            freeChestReadyPanel.SetActive(true);
            freeChestTimerPanel.SetActive(false);
        }
        else
        {
            freeChestOpenButton.SetActive(false);
            freeChestReadyPanel.SetActive(false);
            freeChestTimerPanel.SetActive(true);

            TimeSpan freeChestTime = BonusManager.Instance.freeChestDate - DateTime.Now;

            if (freeChestTimerSeconds < 0 || freeChestTime.Seconds != freeChestTimerSeconds)
            {
                freeChestTimerLabel.text = CommonUtils.StringFromTimeInterval(freeChestTime);
                freeChestTimerSeconds = freeChestTime.Seconds;
            }
        }

        // Exactly one chest slot is shown, chosen by priority: arena gold, arena silver, arena
        // bronze, mystery, legendary, bounty, and finally the free chest when every count is zero
        // or below. For example, with 2 silver and 5 mystery chests, only the silver slot is
        // shown.
        if (InventoryManager.Instance.arenaGoldChestNumber > 0)
        {
            goldChestParent.SetActive(true);
            silverChestParent.SetActive(false);
            bronzeChestParent.SetActive(false);
            mysteryChestParent.SetActive(false);
            bountyChestParent.SetActive(false);
            freeChestParent.SetActive(false);
            legendaryChestParent.SetActive(false);

            // The count and its wording are written only when the count changes. A count of 1 uses
            // CHEST_AVAILABLE and any other count uses CHESTS_AVAILABLE; the same pattern repeats
            // for each chest type below.
            if (oldGoldChestNumber < 0 || oldGoldChestNumber != InventoryManager.Instance.arenaGoldChestNumber)
            {
                goldChestNumberLabel.text = InventoryManager.Instance.arenaGoldChestNumber.ToString();
                if (InventoryManager.Instance.arenaGoldChestNumber == 1)
                {
                    goldChestAvailable.text = Locale.GetString("CHEST_AVAILABLE");
                }
                else
                {
                    goldChestAvailable.text = Locale.GetString("CHESTS_AVAILABLE");
                }

                oldGoldChestNumber = InventoryManager.Instance.arenaGoldChestNumber;
            }
        }
        else if (InventoryManager.Instance.arenaSilverChestNumber > 0)
        {
            goldChestParent.SetActive(false);
            silverChestParent.SetActive(true);
            bronzeChestParent.SetActive(false);
            mysteryChestParent.SetActive(false);
            bountyChestParent.SetActive(false);
            freeChestParent.SetActive(false);
            legendaryChestParent.SetActive(false);

            if (oldSilverChestNumber < 0 || oldSilverChestNumber != InventoryManager.Instance.arenaSilverChestNumber)
            {
                silverChestNumberLabel.text = InventoryManager.Instance.arenaSilverChestNumber.ToString();
                if (InventoryManager.Instance.arenaSilverChestNumber == 1)
                {
                    silverChestAvailable.text = Locale.GetString("CHEST_AVAILABLE");
                }
                else
                {
                    silverChestAvailable.text = Locale.GetString("CHESTS_AVAILABLE");
                }

                oldSilverChestNumber = InventoryManager.Instance.arenaSilverChestNumber;
            }
        }
        else if (InventoryManager.Instance.arenaBronzeChestNumber > 0)
        {
            goldChestParent.SetActive(false);
            silverChestParent.SetActive(false);
            bronzeChestParent.SetActive(true);
            mysteryChestParent.SetActive(false);
            bountyChestParent.SetActive(false);
            freeChestParent.SetActive(false);
            legendaryChestParent.SetActive(false);

            if (oldBronzeChestNumber < 0 || oldBronzeChestNumber != InventoryManager.Instance.arenaBronzeChestNumber)
            {
                bronzeChestNumberLabel.text = InventoryManager.Instance.arenaBronzeChestNumber.ToString();
                if (InventoryManager.Instance.arenaBronzeChestNumber == 1)
                {
                    bronzeChestAvailable.text = Locale.GetString("CHEST_AVAILABLE");
                }
                else
                {
                    bronzeChestAvailable.text = Locale.GetString("CHESTS_AVAILABLE");
                }

                oldBronzeChestNumber = InventoryManager.Instance.arenaBronzeChestNumber;
            }
        }
        else if (InventoryManager.Instance.mysteryChestNumber > 0)
        {
            goldChestParent.SetActive(false);
            silverChestParent.SetActive(false);
            bronzeChestParent.SetActive(false);
            mysteryChestParent.SetActive(true);
            bountyChestParent.SetActive(false);
            freeChestParent.SetActive(false);
            legendaryChestParent.SetActive(false);

            if (oldMysteryChestNumber < 0 || oldMysteryChestNumber != InventoryManager.Instance.mysteryChestNumber)
            {
                mysteryChestNumberLabel.text = InventoryManager.Instance.mysteryChestNumber.ToString();
                if (InventoryManager.Instance.mysteryChestNumber == 1)
                {
                    mysteryChestAvailable.text = Locale.GetString("CHEST_AVAILABLE");
                }
                else
                {
                    mysteryChestAvailable.text = Locale.GetString("CHESTS_AVAILABLE");
                }

                oldMysteryChestNumber = InventoryManager.Instance.mysteryChestNumber;
            }
        }
        else if (InventoryManager.Instance.legendaryChestNumber > 0)
        {
            goldChestParent.SetActive(false);
            silverChestParent.SetActive(false);
            bronzeChestParent.SetActive(false);
            mysteryChestParent.SetActive(false);
            bountyChestParent.SetActive(false);
            freeChestParent.SetActive(false);
            legendaryChestParent.SetActive(true);

            if (oldLegendaryChestNumber < 0 || oldLegendaryChestNumber != InventoryManager.Instance.legendaryChestNumber)
            {
                legendaryChestNumberLabel.text = InventoryManager.Instance.legendaryChestNumber.ToString();

                if (InventoryManager.Instance.legendaryChestNumber == 1)
                {
                    legendaryChestAvailable.text = Locale.GetString("CHEST_AVAILABLE");
                }
                else
                {
                    legendaryChestAvailable.text = Locale.GetString("CHESTS_AVAILABLE");
                }

                oldLegendaryChestNumber = InventoryManager.Instance.legendaryChestNumber;
            }
        }
        else if (InventoryManager.Instance.bountyChestNumber > 0)
        {
            goldChestParent.SetActive(false);
            silverChestParent.SetActive(false);
            bronzeChestParent.SetActive(false);
            mysteryChestParent.SetActive(false);
            bountyChestParent.SetActive(true);
            freeChestParent.SetActive(false);
            legendaryChestParent.SetActive(false);

            if (oldBountyChestNumber < 0 || oldBountyChestNumber != InventoryManager.Instance.bountyChestNumber)
            {
                bountyChestNumberLabel.text = InventoryManager.Instance.bountyChestNumber.ToString();
                if (InventoryManager.Instance.bountyChestNumber == 1)
                {
                    bountyChestAvailable.text = Locale.GetString("CHEST_AVAILABLE");
                }
                else
                {
                    bountyChestAvailable.text = Locale.GetString("CHESTS_AVAILABLE");
                }

                oldBountyChestNumber = InventoryManager.Instance.bountyChestNumber;
            }
        }
        else
        {
            // With no chest of any counted type owned, only the free chest slot remains visible,
            // and no count label is touched.
            goldChestParent.SetActive(false);
            silverChestParent.SetActive(false);
            bronzeChestParent.SetActive(false);
            mysteryChestParent.SetActive(false);
            bountyChestParent.SetActive(false);
            freeChestParent.SetActive(true);
            legendaryChestParent.SetActive(false);
        }

        // the gold chest
        if (InventoryManager.Instance.goldChestNumber <= 0)
        {
            // With no gold chest owned, the price is shown and coloured by affordability;
            // otherwise the open control replaces the price.
            goldChestOpen.SetActive(false);
            goldChestPrice.SetActive(true);

            if (InventoryManager.Instance.totalCredits >= StoreManager.Instance.goldChestCost)
            {
                goldChestCostLabel.color = CommonUtils.ColorEnoughCredits;
            }
            else
            {
                goldChestCostLabel.color = CommonUtils.ColorNoCredits;
            }
        }
        else
        {
            goldChestOpen.SetActive(true);
            goldChestPrice.SetActive(false);
        }

        // The gold value for the chest type is compared with the cached amount, and the label is
        // rewritten only when the two differ.
        if (_goldChestAmount != BonusManager.Instance.GetGoldValueForChestType(BonusType.GoldChest))
        {
            _goldChestAmount = BonusManager.Instance.GetGoldValueForChestType(BonusType.GoldChest);
            goldChestAmountLabel.text = Locale.GetString("GOLD_AMOUNT", CommonUtils.FormatNumber(_goldChestAmount, true));
        }

        // legendary chest enabled during tutorial
        string currentActiveTutorial = TutorialManager.Instance.GetCurrentTutorial();
        // The legendary open button is shown only during the legendaryChest or offerings tutorial;
        // a null or empty tutorial name, or any other tutorial, hides it.
        if (!string.IsNullOrEmpty(currentActiveTutorial))
        {
            if (currentActiveTutorial.Equals("legendaryChest") || currentActiveTutorial.Equals("offerings"))
            {
                openLegendaryChestButton.SetActive(true);
            }
            else
            {
                openLegendaryChestButton.SetActive(false);
            }
        }
        else
        {
            openLegendaryChestButton.SetActive(false);
        }
    }

    #region scroll funcs

    public void ScrollToChests()
    {
        // Stopping every coroutine cancels any scroll still waiting out its two frames, so only
        // the latest request runs. scrollingStarted needs no clearing here, because the new
        // coroutine sets it before its first yield.
        StopAllCoroutines();
        StartCoroutine(ScrollToChestsDelayed());
    }

    /// <summary>
    /// Set by ScrollToChestsDelayed for its whole wait, and cleared right after ScrollTo starts the
    /// tween.
    /// </summary>
    bool scrollingStarted = false;
    /// <summary>
    /// True from a chest scroll request until its tween ends; another scroll request, or the
    /// screen showing again after a deactivation, drops a request still waiting. Only the chest
    /// scroll sets the flag; the other scrolls are seen only once their tween runs.
    /// </summary>
    public bool IsScrolling()
    {
        if(scrollingStarted)
        {
            return true;
        }

        // Once the tween is running, LeanTween reports this GameObject as tweening until the tween
        // ends.
        return LeanTween.isTweening(base.gameObject);
    }

    IEnumerator ScrollToChestsDelayed() 
    {
        scrollingStarted = true;
        // Waits until two frames have ended before reading the target's position, so the read
        // comes after the layout work of those frames.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        ScrollTo(chestPanel);
        scrollingStarted = false;
    }

    public void ScrollToCredits() 
    {
        StopAllCoroutines();
        // The stopped chest coroutine can no longer clear the flag, so it is cleared here.
        scrollingStarted = false;
        StartCoroutine(ScrollToCreditsDelayed());
    }

    IEnumerator ScrollToCreditsDelayed() 
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        ScrollTo(creditsPanel);
    }
    
    public void ScrollToMonthlyCard() 
    {
        StopAllCoroutines();
        // Cleared for the same reason as in ScrollToCredits.
        scrollingStarted = false;
        StartCoroutine(ScrollToMonthlyCardDelayed());
    }

    IEnumerator ScrollToMonthlyCardDelayed()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        // The monthly card panel's RectTransform is the scroll target, and its position depends on
        // the sibling placement chosen in OnEnable.
        ScrollTo(dailyCreditsPanel.GetComponent<RectTransform>());
    }

    private void ScrollTo(RectTransform target)
    {
        // The normalized position is 1 + (anchored y + 90) / (content height - reference screen
        // height). With content 3000 and reference height 1920, the difference is 1080. A panel at
        // anchored y -630 then gives y -540 and a position of 1 - 0.5 = 0.5, halfway down, since 1
        // is the top of a vertical ScrollRect.
        float y = target.anchoredPosition.y + ScrollVerticalOffset;
        float sizeDiff = _scrollRect.content.sizeDelta.y - GameplayScene.Instance.GetScreenReferenceResolution().y;
        ScrollToPosAnimated(1 + y / sizeDiff);
    }

    void ScrollToPosAnimated(float position) 
    {
        // Any running scroll tween is cancelled first, so two tweens never write the position at
        // once. When the target already matches the current position within Mathf.Epsilon, no
        // tween starts.
        LeanTween.cancel(this.gameObject);
        if (Mathf.Abs(_scrollRect.verticalNormalizedPosition - position) > Mathf.Epsilon)
        {
            // Tweens from the current position to the target over 0.4 seconds with quadratic
            // ease-out, and each step goes through UpdateScroll.
            LeanTween.value(base.gameObject, _scrollRect.verticalNormalizedPosition, position, 0.4f).setEaseOutQuad().setOnUpdate(UpdateScroll);
        }
    }

    void UpdateScroll(float position)
    {
        // Called on each tween step; writes the value straight into the scroll rect.
        _scrollRect.verticalNormalizedPosition = position;
    }

    #endregion

    #region chest / boost open buttons / purchase func

    void OnOpenBountyChest()
    {
        // Returns when no bounty chest is owned. Otherwise all owned chests are queued on the
        // bounty open screen, with the long count narrowed to int.
        if (InventoryManager.Instance.bountyChestNumber <= 0)
        {
            return;
        }
        
        GameplayScene.Instance.openBountyChestScreen.chestsToOpen = (int)InventoryManager.Instance.bountyChestNumber;
        GameplayScene.Instance.openBountyChestScreen.OpenChest(BonusType.BountyChest, "bounty", false);
    }

    public void OnOpenArenaGoldChest()
    {
        if (InventoryManager.Instance.arenaGoldChestNumber <= 0)
        {
            return;
        }

        // Every owned chest of this type is passed as chestsToOpen before OpenChest. The silver,
        // bronze, mystery and legendary handlers below follow the same pattern, all with the
        // source 'saved_chests'.
        GameplayScene.Instance.openArenaGoldChestScreen.chestsToOpen = (int)InventoryManager.Instance.arenaGoldChestNumber;
        GameplayScene.Instance.openArenaGoldChestScreen.OpenChest(BonusType.ArenaGoldChest, "saved_chests", false);
    }

    public void OnOpenArenaSilverChest()
    {
        if (InventoryManager.Instance.arenaSilverChestNumber <= 0)
        {
            return;
        }

        GameplayScene.Instance.openArenaSilverChestScreen.chestsToOpen = (int)InventoryManager.Instance.arenaSilverChestNumber;
        GameplayScene.Instance.openArenaSilverChestScreen.OpenChest(BonusType.ArenaSilverChest, "saved_chests", false);
    }

    public void OnOpenArenaBronzeChest()
    {
        if (InventoryManager.Instance.arenaBronzeChestNumber <= 0)
        {
            return;
        }

        GameplayScene.Instance.openArenaBronzeChestScreen.chestsToOpen = (int)InventoryManager.Instance.arenaBronzeChestNumber;
        GameplayScene.Instance.openArenaBronzeChestScreen.OpenChest(BonusType.ArenaBronzeChest, "saved_chests", false);
    }
    
    public void OnOpenMysteryChest()
    {
        if (InventoryManager.Instance.mysteryChestNumber <= 0)
        {
            return;
        }

        GameplayScene.Instance.openMysteryChestScreen.chestsToOpen = (int)InventoryManager.Instance.mysteryChestNumber;
        GameplayScene.Instance.openMysteryChestScreen.OpenChest(BonusType.MysteryChest, "saved_chests", false);
    }

    public void OnOpenLegendaryChest()
    {
        if (InventoryManager.Instance.legendaryChestNumber <= 0)
        {
            return;
        }

        GameplayScene.Instance.openLegendaryChestScreen.chestsToOpen = (int)InventoryManager.Instance.legendaryChestNumber;
        GameplayScene.Instance.openLegendaryChestScreen.OpenChest(BonusType.LegendaryChest, "saved_chests", false);
    }

    void OnGetMysteryChest()
    {
        SoundManager.Instance.PlayInterfaceTapSound();
        // Only plays the tap sound and opens the confirmation; the purchase itself happens in
        // OnMysteryChestConfirmClosed after the player answers.
        GameplayScene.Instance.chestConfirmation.Show(OnMysteryChestConfirmClosed, BonusType.MysteryChest);
    }

    void OnGetLegendaryChest()
    {
        SoundManager.Instance.PlayInterfaceTapSound();
        GameplayScene.Instance.chestConfirmation.Show(OnLegendaryChestConfirmClosed, BonusType.LegendaryChest);
    }

    public void OnOpenGoldChest()
    {
        if (InventoryManager.Instance.goldChestNumber <= 0)
        {
            return;
        }

        // Collects a freshly created gold chest bonus; the count check above limits this to
        // players who own a gold chest.
        BonusObject goldChestObject = BonusManager.Instance.NewGoldChest();
        BonusManager.Instance.Collect(goldChestObject, false, true);
    }

    void OnGetGoldChest()
    {
        SoundManager.Instance.PlayInterfaceTapSound();
        // The purchase itself happens in OnGoldChestConfirmClosed.
        GameplayScene.Instance.goldChestConfirmation.Show(OnGoldChestConfirmClosed);
    }

    void ShowPurchaseConfirmation( BonusObject bonusObject, double price, double priceBundle )
    {
        // Null objects show nothing. Objects and artefacts go to the equipment confirmation, which
        // receives only the single price; every other bonus type goes to the bonus confirmation
        // with both prices. Both windows report back to OnBonusConfirmClosed.
        if (bonusObject == null) 
        {
            return;
        }

        switch (bonusObject.bonusType) 
        {
        case BonusType.Object:
        case BonusType.Artefact:
            GameplayScene.Instance.equipmentConfirmation.ShowForItem(bonusObject.inventoryItemId, price, OnBonusConfirmClosed);
            break;
         
        default:
            GameplayScene.Instance.bonusConfirmation.ShowForBonusObject( bonusObject, price, priceBundle, OnBonusConfirmClosed );
            break;
        }
    }

    public void OnGetDailyCredits()
    {
        // Claims only when a monthly card has days left and today's free credits are available. It
        // then requires internet access and an untampered clock, and shows an error window
        // otherwise.
        int daysLeft = StoreManager.Instance.DaysLeftFromMonthlyCard;

        if (daysLeft <= 0)
        {
            return;
        }

        if (!StoreManager.Instance.FreeCreditsAvailable)
        {
            return;
        }

        ConfirmationWindow window = GameplayScene.Instance.confirmationWindow;
        if (!NetworkWatcher.Instance.hasInternet)
        {

            window.ShowWithTitle(Locale.GetString("ERROR").ToUpper(), Locale.GetString("FEATURE_LOCKED_NETWORK"), true);
            return;
        }
        if (NetworkWatcher.Instance.IsTimeTampered())
        {
            window.ShowWithTitle(Locale.GetString("TIME_ERROR").ToUpper(), Locale.GetString("FEATURE_LOCKED_TAMPERED"), true);
            return;
        }

        // Credits come from the monthly card's pack amount and are added directly, and the next
        // claim date is set to the next day.
        int creditsGained = StoreManager.Instance.GetCreditsAmountForCreditsPack(StoreManager.Instance.GetMonthlyCardKey());
        InventoryManager.Instance.totalCredits += creditsGained;
        SoundManager.Instance.PlayPurchaseWithCreditsSound();
        AnalyticsManager.Instance.SendRewardClaimedEvent(BonusType.Credits, creditsGained, "monthlyCard", string.Empty);
        StoreManager.Instance.freeCreditsDate = StoreManager.Instance.GetNextDayDate();
        if (daysLeft == 1) //makes no sense getting daily credits if you have already claimed them today in case of activating a new monthly card after one already finished
        {
            StoreManager.Instance.dateOfMonthlyCardPurchase = default(DateTime);
            NotificationManager.CancelLocalNotification("freeCredits");
        }
        else
        {
            NotificationsManager.Instance.RefreshFreeCreditsNotification();
        }

        // The tutorial notification is posted only while the dailyCredits tutorial is pending,
        // whereas shopItemsChanged is posted on every successful claim.
        if (TutorialManager.Instance.TutorialPending("dailyCredits"))
        {
            NotificationCenter.PostNotification("dailyCreditsCollected", this);
        }
            
        NotificationCenter.PostNotification("shopItemsChanged", null);
    }

    #endregion

    #region chest / boost / credit purchase buttons

    public void OnBountyChestPressed()
    {
        OnOpenBountyChest();
    }

    public void OnMysteryChestPressed()
    {
        OnGetMysteryChest();
    }
    
    public void OnLegendaryChestPressed()
    {
        // During the legendaryChest or offerings tutorial, a chest is added to the inventory and
        // opened without spending credits, and tutorialCompleted is posted with the tutorial's
        // name. Every other case goes to the paid confirmation.
        string currentActiveTutorial = TutorialManager.Instance.GetCurrentTutorial();
        if (!string.IsNullOrEmpty(currentActiveTutorial))
        {
            if ( currentActiveTutorial.Equals("legendaryChest") ||
                                                                    currentActiveTutorial.Equals("offerings") )
            {
                InventoryManager.Instance.legendaryChestNumber++;
                GameplayScene.Instance.openLegendaryChestScreen.OpenChest(BonusType.LegendaryChest, "store", false);
                SoundManager.Instance.PlayPurchaseWithCreditsSound();
                NotificationCenter.PostNotification("tutorialCompleted", currentActiveTutorial);
            }
            else
            {
                OnGetLegendaryChest();
            }
        }
        else
        {
            OnGetLegendaryChest();
        }
    }

    public void OnGoldChestPressed()
    {
        // Owning a gold chest opens one; otherwise the purchase confirmation is shown.
        if (InventoryManager.Instance.goldChestNumber > 0)
        {
            OnOpenGoldChest();
        }
        else
        {
            OnGetGoldChest();
        }
    }

    public void OnFreeChestPressed()
    {
        // Needs the free chest to be ready, internet access and an untampered clock. The chest
        // screen opens before freeChestAvailable is cleared, and UpdateChests switches to the
        // timer panel on its next turn.
        if (!BonusManager.Instance.freeChestAvailable)
        {
            return;
        }

        ConfirmationWindow window = GameplayScene.Instance.confirmationWindow;
        if (!NetworkWatcher.Instance.hasInternet)
        {

            window.ShowWithTitle(Locale.GetString("ERROR").ToUpper(), Locale.GetString("FEATURE_LOCKED_NETWORK"), true);
            return;
        }
        if (NetworkWatcher.Instance.IsTimeTampered())
        {
            window.ShowWithTitle(Locale.GetString("TIME_ERROR").ToUpper(), Locale.GetString("FEATURE_LOCKED_TAMPERED"), true);
            return;
        }

        SoundManager.Instance.PlayInterfaceTapSound();
        GameplayScene.Instance.openFreeChestScreen.OpenChest(BonusType.FreeChest, "store", false);
        BonusManager.Instance.freeChestAvailable = false;
    }

    public void OnBuyBoostPressed(int index)
    {
        SoundManager.Instance.PlayInterfaceTapSound();

        BonusObject currentBoostObject = StoreManager.Instance.GetCurrentBoostAtRank(index);
        // Resetting ability timers is refused when no ability is unlocked, and no purchase
        // confirmation is shown.
        if (currentBoostObject.bonusType == BonusType.ResetAbilityTimers && !GameplayScene.Instance.abilityBar.IsAnyAbilityUnlocked())
        {
            GameplayScene.Instance.confirmationWindow.ShowWithTitle(Locale.GetString("BONUS_TIMERS_RESET"), Locale.GetString("NOTHING_TO_RESET"), true);
            return;
        }

        double currentPrice = StoreManager.Instance.GetBoostCostAtRank(index);
        double currentBundlePrice = StoreManager.Instance.GetBoostBundleCostAtRank(index);
        ShowPurchaseConfirmation(currentBoostObject, currentPrice, currentBundlePrice);
        // Stores the boost rank plus 3, and OnBonusConfirmClosed treats any value of 3 or more as
        // a boost and subtracts 3. For example, rank 1 is stored as 4 and read back as 1; -1 means
        // nothing is pending.
        currentOfferIndex = index + 3;
    }

    public void OnBuyMonthlyCardPressed()
    {
        // Does nothing while a card still has days left.
        if (StoreManager.Instance.DaysLeftFromMonthlyCard > 0)
        {
            return;
        }

        SoundManager.Instance.PlayInterfaceTapSound();

        try
        {
            // Prefers the SKU held by the daily credits panel, reached through the inventory
            // screen. If that SKU is null, or anything in the chain throws, the standard monthly
            // card key is used; a thrown exception is also logged.
            string offerSKU = InventoryScreen.Instance.storeScreen.dailyCreditsPanel.offerSKU;
            if (offerSKU != null)
            {
                StoreManager.Instance.LaunchInAppPurchaseWithKey(offerSKU, String.Empty);
                return;
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("[StoreScreen] Could not launch in app purchase for offer. Exception: " + e.Message);
        }

        StoreManager.Instance.LaunchInAppPurchaseWithKey(StoreManager.Instance.GetMonthlyCardKey(), String.Empty);
    }
    #endregion

    // purchase logic happens in confirmation windows
    void OnMysteryChestConfirmClosed(bool optionYESChosen)
    {
        if (optionYESChosen)
        {
            // The bundle flag of the shared chest confirmation picks the single or the bundle
            // price, and the comparison converts the cost to ProtectedDouble.
            int chestCost = StoreManager.Instance.mysteryChestCost;
            if (GameplayScene.Instance.chestConfirmation.bundleChosen)
            {
                chestCost = StoreManager.Instance.mysteryChestBundleCost;
            }

            if (InventoryManager.Instance.totalCredits < (ProtectedDouble)chestCost)
            {
                // With too few credits, the not-enough-credits window is shown; answering yes
                // there scrolls to the credits panel through OnNotEnoughCreditsClosed.
                GameplayScene.Instance.notEnoughCredits.ShowWithDelegate(OnNotEnoughCreditsClosed);
                SoundManager.Instance.PlayInterfaceErrorSound();
            }
            else
            {
                // Chests are added and the open screen started before the credits are deducted. A
                // bundle adds the bundle number and sets chestsToOpen to it, while a single
                // purchase adds one chest and flags the inventory tab notifications for update.
                if (GameplayScene.Instance.chestConfirmation.bundleChosen)
                {
                    InventoryManager.Instance.mysteryChestNumber += StoreManager.Instance.mysteryChestBundleNumber;
                    GameplayScene.Instance.openMysteryChestScreen.chestsToOpen = StoreManager.Instance.mysteryChestBundleNumber;
                }
                else
                {
                    InventoryManager.Instance.mysteryChestNumber++;
                    InventoryScreen.Instance.updateTabNotificationsPending = true;
                }

                GameplayScene.Instance.openMysteryChestScreen.OpenChest(BonusType.MysteryChest, "store", false);

                InventoryManager.Instance.totalCredits -= chestCost;
                SoundManager.Instance.PlayPurchaseWithCreditsSound();

                if (GameplayScene.Instance.chestConfirmation.bundleChosen)
                {
                    // Bundle and single purchases are reported under different item names with the
                    // cost actually charged.
                    AnalyticsManager.Instance.SendCreditsSpendEvent(chestCost, "chest", "mysteryChestBundle", "Store");
                }
                else
                {
                    AnalyticsManager.Instance.SendCreditsSpendEvent(chestCost, "chest", "mysteryChest", "Store");
                }

                // Any successful chest purchase completes a pending spendCredits tutorial; the
                // same check ends the legendary and gold handlers.
                if (TutorialManager.Instance.TutorialPending("spendCredits"))
                {
                    NotificationCenter.PostNotification("tutorialCompleted", "spendCredits");
                }
            }
        }
    }
    void OnLegendaryChestConfirmClosed(bool optionYESChosen)
    {
        if (optionYESChosen)
        {
            // Same flow as the mystery chest, reading the same chestConfirmation bundle flag.
            int chestCost = StoreManager.Instance.legendaryChestCost;
            if (GameplayScene.Instance.chestConfirmation.bundleChosen)
            {
                chestCost = StoreManager.Instance.legendaryChestBundleCost;
            }

            if (InventoryManager.Instance.totalCredits < (ProtectedDouble)chestCost)
            {
                GameplayScene.Instance.notEnoughCredits.ShowWithDelegate(OnNotEnoughCreditsClosed);
                SoundManager.Instance.PlayInterfaceErrorSound();
            }
            else
            {
                if (GameplayScene.Instance.chestConfirmation.bundleChosen)
                {
                    InventoryManager.Instance.legendaryChestNumber += StoreManager.Instance.legendaryChestBundleNumber;
                    // A bundle also asks the bonus manager to guarantee legendaries for as many
                    // chests as the bundle contains.
                    BonusManager.Instance.GuaranteeLegendary(StoreManager.Instance.legendaryChestBundleNumber);
                    GameplayScene.Instance.openLegendaryChestScreen.chestsToOpen = StoreManager.Instance.legendaryChestBundleNumber;
                }
                else
                {
                    InventoryManager.Instance.legendaryChestNumber++;
                    InventoryScreen.Instance.updateTabNotificationsPending = true;
                }
                GameplayScene.Instance.openLegendaryChestScreen.OpenChest(BonusType.LegendaryChest, "store", false);

                InventoryManager.Instance.totalCredits -= chestCost;
                SoundManager.Instance.PlayPurchaseWithCreditsSound();

                if (GameplayScene.Instance.chestConfirmation.bundleChosen)
                {
                    AnalyticsManager.Instance.SendCreditsSpendEvent(chestCost, "chest", "legendaryChestBundle", "Store");
                }
                else
                {
                    AnalyticsManager.Instance.SendCreditsSpendEvent(chestCost, "chest", "legendaryChest", "Store");
                }

                if (TutorialManager.Instance.TutorialPending("spendCredits"))
                {
                    NotificationCenter.PostNotification("tutorialCompleted", "spendCredits");
                }
            }
        }
    }

    void OnGoldChestConfirmClosed(bool optionYESChosen)
    {
        if (optionYESChosen)
        {
            // Reads goldChestConfirmation's bundle flag, not the shared chest confirmation's.
            int chestCost = StoreManager.Instance.goldChestCost;
            if (GameplayScene.Instance.goldChestConfirmation.bundleChosen)
            {
                chestCost = StoreManager.Instance.goldChestBundleCost;
            }

            if (InventoryManager.Instance.totalCredits < (ProtectedDouble)chestCost)
            {
                GameplayScene.Instance.notEnoughCredits.ShowWithDelegate(OnNotEnoughCreditsClosed);
                SoundManager.Instance.PlayInterfaceErrorSound();
            }
            else
            {
                // Unlike the other chests, credits are deducted first, and the gold is granted
                // directly by collecting bonus objects rather than through an open screen.
                InventoryManager.Instance.totalCredits -= chestCost;

                if (GameplayScene.Instance.goldChestConfirmation.bundleChosen)
                {
                    // One gold chest object is created and collected goldChestBundleNumber times.
                    BonusObject goldChestObject = BonusManager.Instance.NewGoldChest();
                    for (int i = 0; i < StoreManager.Instance.goldChestBundleNumber; ++i)
                    {
                        BonusManager.Instance.Collect(goldChestObject, false, true);
                    }

                    AnalyticsManager.Instance.SendCreditsSpendEvent(chestCost, "chest", "goldBoxBundle", "Store");
                }
                else
                {
                    BonusObject goldChestObject = BonusManager.Instance.NewGoldChest();
                    BonusManager.Instance.Collect(goldChestObject, false, true);

                    AnalyticsManager.Instance.SendCreditsSpendEvent(chestCost, "chest", "goldBox", "Store");
                }

                SoundManager.Instance.PlayPurchaseWithCreditsSound();

                if (TutorialManager.Instance.TutorialPending("spendCredits"))
                {
                    NotificationCenter.PostNotification("tutorialCompleted", "spendCredits");
                }
            }
        }
    }

    void OnBonusConfirmClosed(bool optionYESChosen)
    {
        if (!optionYESChosen) return; // return, nothing else to do

        bool isBoost = false;

        // Decodes the value stored by OnBuyBoostPressed: 3 or more marks a boost and yields the
        // rank. Lower values leave isBoost false and end in the warning below.
        if( currentOfferIndex >= 3 ) 
        { 
            currentOfferIndex -= 3;
            isBoost = true;
        }
        Logic.BonusType bonusType = StoreManager.Instance.GetCurrentBoostAtRank(currentOfferIndex).bonusType;
        // Timed bonuses need internet access and an untampered clock before anything is bought.
        if (BonusManager.IsTimedBonus(bonusType))
        {
            ConfirmationWindow window = GameplayScene.Instance.confirmationWindow;
            if (!NetworkWatcher.Instance.hasInternet)
            {

                window.ShowWithTitle(Locale.GetString("ERROR").ToUpper(), Locale.GetString("FEATURE_LOCKED_NETWORK"), true);
                return;
            }
            if (NetworkWatcher.Instance.IsTimeTampered())
            {
                window.ShowWithTitle(Locale.GetString("TIME_ERROR").ToUpper(), Locale.GetString("FEATURE_LOCKED_TAMPERED"), true);
                return;

            }
        }
        if (isBoost)
        {
            // The bonus confirmation's bundle flag chooses between the rank's bundle cost and its
            // single cost.
            bool bundle = GameplayScene.Instance.bonusConfirmation.bundleChosen;

            double currentPrice = bundle ? StoreManager.Instance.GetBoostBundleCostAtRank(currentOfferIndex) : StoreManager.Instance.GetBoostCostAtRank(currentOfferIndex);

            if (InventoryManager.Instance.totalCredits < (ProtectedDouble)currentPrice)
            {
                GameplayScene.Instance.notEnoughCredits.ShowWithDelegate(OnNotEnoughCreditsClosed);
                SoundManager.Instance.PlayInterfaceErrorSound();
            }
            else
            {
                // After the purchase, the boost objects are regenerated, and ForceRefresh
                // schedules a full boost label rebuild for the next UpdateBoosts.
                StoreManager.Instance.BuyBoostAtRank(currentOfferIndex);
                StoreManager.Instance.GenerateBoostObjects();
                ForceRefresh();
            }
        }
        else
        {
            Debug.LogWarning("This shouldn't happen. This code handles boosts only now.");
        }

        // Clears the pending index once the purchase path finishes.
        currentOfferIndex = -1;
    }

    public void OnNotEnoughCreditsClosed( bool optionYESChosen ) 
    {
        // Serves every not-enough-credits window opened on this screen; a yes answer scrolls to
        // the credits panel.
        if (optionYESChosen)
        {
            ScrollToCredits();
        }
    }
}
