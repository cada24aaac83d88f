/*
 * Opens a chest of a given type, lays out its rewards, waits for the opening animation, then
 * grants the rewards on a tap, after an auto-continue countdown, or when the app pauses or quits.
 * OpenChest asks BonusManager for a new chest, creates one graphical item per reward in the
 * rewardPositions slots, restarts the "open_chest" animation and may start the countdown.
 * OnAnimationEnded sets chestOpen, and CollectChest does nothing until it is set. CollectChest
 * grants or spawns each reward, lowers the stored chest count, sends analytics, and then either
 * calls OpenChest again while chestsToOpen is above zero or hides the screen. chestsToOpen is a
 * public counter that drops by one for each collected chest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OpenChestScreen : ModalWindow
{
    Animator _animator;

    Chest currentChest;
    BonusType chestType;
    string chestLocation;
    
    public Text chestNameLabel;
    public Text chestNumberLabel;

    public Button closeButton;
    
    /// <summary>
    /// Drives the remaining-chests label and chaining: above 2 the label shows a count, 2 shows the
    /// singular text, and below 2 the current chest is the last one, so in-level item rewards fly
    /// out as animated bonuses.
    /// </summary>
    [NonSerialized]
    public int chestsToOpen = 0;
    
    /// <summary>
    /// Becomes true only when the open animation ends or when collection is forced; CollectChest
    /// refuses to run while it is false.
    /// </summary>
    [NonSerialized]
    public bool chestOpen;

    /// <summary>
    /// Set by the first collect on a chest holding a legendary object, so that the next collect
    /// grants the rewards instead of showing the popup again.
    /// </summary>
    public bool legendaryItemShown;

    /// <summary>
    /// Stops the same chest from being granted twice; it is set after collection and cleared when
    /// OpenChest prepares the next chest.
    /// </summary>
    [NonSerialized]
    public bool chestCollected;

    public ChestBonusObject chestBonusPrefab;
    /// <summary>
    /// Slot 0 is kept for the first item-like reward; every other reward takes the next free slot.
    /// </summary>
    public RectTransform[] rewardPositions;

    public Text autoContinueText;
    private Coroutine autoContinueCoroutine;
    
    private bool _openRemainingChests;

    LegendaryItemPopup legendaryItemPopup;
    
    void Awake()
    {
        chestOpen = false;
        chestCollected = false;
        legendaryItemShown = false;
        
        _animator = GetComponent<Animator>();
        if (closeButton != null)
        {
            // Setting the counter to 1 makes CollectChest drop it to 0, so the screen closes
            // instead of chaining to another chest.
            closeButton.onClick.AddListener(() =>
            {
                chestsToOpen = 1;
                CollectChest();  
            });
        }

        // Pause and quit share one handler so that an opened chest's rewards are granted before
        // the app is suspended or closed.
        NotificationCenter.AddObserver(ApplicationPauseHandler, "applicationPause");
        NotificationCenter.AddObserver(ApplicationPauseHandler, "applicationQuit");
    }

    void ApplicationPauseHandler(Notification note)
    {
        // Only a visible chest that has finished opening is granted; a chest still animating is
        // left alone.
        if (gameObject.activeInHierarchy && chestOpen) {
            ForceCollect();
        }
    }

    /// <summary>
    /// Stops the countdown so that it cannot collect a chest after the screen is hidden.
    /// </summary>
    public void OnDisable()
    {
        if (autoContinueCoroutine != null)
        {
            StopCoroutine(autoContinueCoroutine);
            autoContinueCoroutine = null;
        }
    }

    /// <summary>
    /// Prepares the screen for one chest: it creates the chest contents for the type, sets the
    /// labels, lays out rewards and resets the per-chest flags. CollectChest calls it again for
    /// each chained chest, with the same type and location.
    /// </summary>
    public void OpenChest(BonusType type, string location, bool openRemainingChests = false)
    {
        _openRemainingChests = openRemainingChests;
        gameObject.SetActive(true);
        if (closeButton != null)
        {
            closeButton.gameObject.SetActive(false);
        }

        chestType = type;
        chestLocation = location;
        
        switch (chestType)
        {
            case BonusType.BountyChest: 
                currentChest = BonusManager.Instance.NewBountyChest();
                chestNameLabel.text = Locale.GetString("CHEST_NAME_BOUNTY").ToUpper();
                break;
            case BonusType.MysteryChest:
                currentChest = BonusManager.Instance.NewMysteryChest();
                chestNameLabel.text = Locale.GetString("MYSTERY_CHEST").ToUpper();
                break;
            case BonusType.LegendaryChest:
                currentChest = BonusManager.Instance.NewLegendaryChest();
                chestNameLabel.text = Locale.GetString("LEGENDARY_CHEST").ToUpper();
                break;
            case BonusType.FreeChest:
                currentChest = BonusManager.Instance.NewFreeChest();
                chestNameLabel.text = Locale.GetString("CHEST_NAME_FREE").ToUpper();
                break;
            case BonusType.ArenaBronzeChest:
                currentChest = BonusManager.Instance.NewArenaChest(type);
                chestNameLabel.text = Locale.GetString("CHEST_NAME_BRONZE").ToUpper();
                break;
                
            case BonusType.ArenaSilverChest:
                currentChest = BonusManager.Instance.NewArenaChest(type);
                chestNameLabel.text = Locale.GetString("CHEST_NAME_SILVER").ToUpper();
                break;
                
            case BonusType.ArenaGoldChest:
                currentChest = BonusManager.Instance.NewArenaChest(type);
                chestNameLabel.text = Locale.GetString("CHEST_NAME_GOLD").ToUpper();
                break;
        }

        // Set the right label to tell user, that now is shown last open.
        if (chestsToOpen > 2)
        {
            // For example, chestsToOpen 5 shows a remaining count of 4.
            chestNumberLabel.enabled = true;
            chestNumberLabel.text = Locale.GetString("CHESTS_REMAINING", (chestsToOpen - 1)).ToUpper();
        }
        else if(chestsToOpen == 2)
        {
            chestNumberLabel.enabled = true;
            chestNumberLabel.text = Locale.GetString("CHEST_REMAINING").ToUpper();
        }
        else
        {
            chestNumberLabel.enabled = false;
        }
        
        LoadChestObjects(currentChest);
        // Playing from normalized time 0 restarts the animation even when the screen is reused for
        // the next chest; speed goes back to 1 because OnTap may have raised it to 6.
        _animator.Play("open_chest", -1, 0);
        _animator.speed = 1;
        chestOpen = false;
        chestCollected = false;
        legendaryItemShown = false;

        // Any earlier countdown is stopped so that only one runs for the current chest.
        if (autoContinueCoroutine != null)
        {
            StopCoroutine(autoContinueCoroutine);
            autoContinueCoroutine = null;
        }
        
        if (autoContinueText != null)
        {
            autoContinueText.gameObject.SetActive(GameManager.Instance.autoContinue);
            if (GameManager.Instance.autoContinue)
            {
                autoContinueText.text = Locale.GetString("AUTO_CONTINUE_IN", GameManager.Instance.autoContinueTimeChest);
                autoContinueCoroutine = StartCoroutine(AutoContinueCoroutine());
            }
        }

        // Removes a legendary popup left over from the previous chest.
        if (legendaryItemPopup != null)
        {
            Destroy(legendaryItemPopup.gameObject);
            legendaryItemPopup = null;
        }
    }
    
    

    /// <summary>
    /// Updates the label once per second. For example, with autoContinueTimeChest 3 it shows 3, 2
    /// and 1, then collects after about 3 seconds. If the chest is still animating at that point,
    /// nothing happens and a tap is needed. If CollectChest only shows the legendary popup, a tap
    /// is also needed.
    /// </summary>
    IEnumerator AutoContinueCoroutine()
    {
        int timeLeft = GameManager.Instance.autoContinueTimeChest;
        while (timeLeft > 0)
        {
            autoContinueText.text = Locale.GetString("AUTO_CONTINUE_IN", timeLeft);
            yield return new WaitForSeconds(1f);
            timeLeft--;
        }

        if (chestOpen)
        {
            CollectChest();
        }
    }
    
    /// <summary>
    /// forceCollect skips the legendary popup and the flying rewards, grants everything directly
    /// and never chains to another chest.
    /// </summary>
    void CollectChest(bool forceCollect = false)
    {
        if (!chestOpen || chestCollected) return;
        // The first normal collect on a chest with a legendary object only shows its popup and
        // returns without granting anything. The flag is set even when the inventory lookup finds
        // no item.
        if (!legendaryItemShown && !forceCollect) {
            // check if contains a legendary reward item
            foreach (BonusObject bonusObject in currentChest.chestItems) {
                if (bonusObject.bonusType == BonusType.LegendaryObject) {
                    UpgradableObject legendaryObject = (UpgradableObject)InventoryManager.Instance.GetInventoryItem(bonusObject.inventoryItemId);
                    if (legendaryObject != null) {
                        legendaryItemPopup = LegendaryItemPopup.Spawn(legendaryObject);
                    }
                    legendaryItemShown = true;
                    return;
                }
            }
        }

        // Totals the reward amounts per analytics id for the chest-opened event.
        Dictionary<string, long> openedItemsDict = new Dictionary<string, long>();

        foreach (BonusObject bonusObject in currentChest.chestItems)
        {
            if (!forceCollect)
            {
                // On the last chest while a level is loaded, objects, gems and legendary objects
                // are not collected here. A copy is spawned as a bonus at the chest item's
                // position, using the chest item's sprite, and BonusManager handles it from there.
                if (chestsToOpen < 2 && GameManager.Instance.currentLevel != null && (bonusObject.bonusType == BonusType.Object || bonusObject.bonusType == BonusType.Gem || bonusObject.bonusType == BonusType.LegendaryObject))
                {
                    BonusGraphicalObject gfx = new GameObject("CollectBonus").AddComponent<BonusGraphicalObject>();
                    BonusObject bonus = new BonusObject();
                    bonus.InitWithGraphicalObject(gfx);
                    bonus.bonusType = bonusObject.bonusType;
                    bonus.inventoryItemId = bonusObject.inventoryItemId;
                    bonus.bonusNumber = bonusObject.bonusNumber;
                    gfx.transform.SetParent(GameplayScene.Instance.uiRoot, false);
                    gfx.InitObjectSpriteFromChestBonus(bonusObject.GraphicalObject as ChestBonusObject);
                    BonusManager.Instance.SpawnBonus(bonus, bonusObject.GraphicalObject.transform.position, true);
                }
                else
                {
                    BonusManager.Instance.Collect(bonusObject, false, true);
                }
            }
            else
            {
                BonusManager.Instance.Collect(bonusObject, false, true);
            }
            
            if (bonusObject.GraphicalObject != null)
            {
                // Detaching before Destroy takes effect at once, while Destroy itself is deferred
                // to the end of the frame. The reward slots therefore look empty when a chained
                // OpenChest lays out the next chest in this same frame.
                bonusObject.GraphicalObject.transform.SetParent(null);
                Destroy(bonusObject.GraphicalObject.gameObject);
            }
            bonusObject.GraphicalObject = null;

            // send analytics event
            string analyticsId = null;
            if (bonusObject.bonusType == BonusType.Object || bonusObject.bonusType == BonusType.Artefact || bonusObject.bonusType == BonusType.Offering)
            {
                analyticsId = bonusObject.inventoryItemId;
            } 
            else if (bonusObject.bonusType == BonusType.LegendaryObject)
            {
                analyticsId = "Legendary " + bonusObject.inventoryItemId;
            }
            else if (bonusObject.bonusType == BonusType.Gem)
            {
                Gem gem = (Gem)InventoryManager.Instance.GetInventoryItem(bonusObject.inventoryItemId);
                analyticsId = InventoryManager.GemStringNotLocalizedFromGemType(gem.gemType);
            }
            else
            {
                analyticsId = BonusManager.Instance.BonusStringFromBonusType(bonusObject.bonusType);
            }

            if (analyticsId != null)
            {
                if (openedItemsDict.ContainsKey(analyticsId))
                {
                    // For example, two rewards of 50 and 30 with the same id give a total of 80.
                    openedItemsDict[analyticsId] = openedItemsDict[analyticsId] + (int)bonusObject.bonusNumber;
                }
                else
                {
                    openedItemsDict[analyticsId] = (int)bonusObject.bonusNumber;
                }
            }
        }

        currentChest = null;
        chestCollected = true;

        // Lowers the stored count for this chest type but never below zero; free chests have no
        // counter here.
        if (chestType == BonusType.BountyChest)
        {
            if (InventoryManager.Instance.bountyChestNumber > 0)
                InventoryManager.Instance.bountyChestNumber--;
        }
        else if (chestType == BonusType.ArenaGoldChest)
        {
            if (InventoryManager.Instance.arenaGoldChestNumber > 0)
                InventoryManager.Instance.arenaGoldChestNumber--;
        }
        else if (chestType == BonusType.ArenaSilverChest)
        {
            if (InventoryManager.Instance.arenaSilverChestNumber > 0)
                InventoryManager.Instance.arenaSilverChestNumber--;
        }
        else if (chestType == BonusType.ArenaBronzeChest)
        {
            if (InventoryManager.Instance.arenaBronzeChestNumber > 0)
                InventoryManager.Instance.arenaBronzeChestNumber--;
        }
        else if (chestType == BonusType.MysteryChest)
        {
            if (InventoryManager.Instance.mysteryChestNumber > 0) 
                InventoryManager.Instance.mysteryChestNumber--;
        }
        else if (chestType == BonusType.LegendaryChest)
        {
            if (InventoryManager.Instance.legendaryChestNumber > 0)
                InventoryManager.Instance.legendaryChestNumber--;
        }

        if (!Cheats.Instance.testRun)
        {
            InventoryScreen.Instance.updateTabNotificationsPending = true;
        }
        
        chestsToOpen--;

        // For example, as the counter drops from 11 to 10 a save happens, and at 9 it does not.
        if (chestsToOpen > 0 && !forceCollect)
        {
            OpenChest(chestType, chestLocation, _openRemainingChests);
            
            if (chestsToOpen % 5 == 0)
            {
                GameStateManager.Instance.SaveToFile();
            }
        }
        else
        {
            currentChest = null;
            chestCollected = true;
            gameObject.SetActive(false);

            // After the last chest, more chests may be opened: "lte" chests from their own
            // location, and everything else from "saved_chests".
            if (_openRemainingChests)
            {
                if (chestLocation == "lte")
                {
                    InventoryManager.Instance.OpenAvailableChests(chestLocation);
                }
                else
                {
                    InventoryManager.Instance.OpenAvailableChests("saved_chests");
                }
            }
        }

        // chestType and chestLocation still describe this chest here, because a chained OpenChest
        // reassigns the same values.
        if (chestType != BonusType.GoldChest)
        {
            if (chestType == BonusType.FreeChest)
            {
                AnalyticsManager.Instance.SendRewardClaimedEvent(BonusType.FreeChest, 1, "freeChest", string.Empty);
            }
            AnalyticsManager.Instance.SendChestOpenedEvent(chestLocation, chestType, openedItemsDict);
        }
    }

    /// <summary>
    /// Works on a copy of the reward list, so the chest's own list is unchanged. The first loop
    /// moves the first item-like reward into slot 0 and breaks straight after Remove, so the
    /// changed list is not walked any further.
    /// </summary>
    void LoadChestObjects(Chest currentChest)
    {
        List<BonusObject> list = new List<BonusObject>(currentChest.chestItems);
        for (int i = 0; i < list.Count; i++)
        {
            BonusObject bonusObject = list[i];
            if (bonusObject.bonusType == BonusType.Object || bonusObject.bonusType == BonusType.Artefact ||
                bonusObject.bonusType == BonusType.LegendaryObject || bonusObject.bonusType == BonusType.ProfilePortrait)
            {
                ChestBonusObject gfx = GetGraphicalObjectForChestItem(bonusObject);
                gfx.transform.SetParent(rewardPositions[0]);
                RectTransform r = gfx.GetComponent<RectTransform>();
                r.anchoredPosition = Vector2.zero;
                r.localScale = Vector3.one;
                list.Remove(bonusObject);
                break;
            }
        }

        // If slot 0 is taken, the first remaining reward moves on to slot 1, then to 2 and so on;
        // without a featured reward they fill slots 0, 1 and 2. Either way rewardPositions needs
        // at least as many slots as the chest has rewards.
        int arrayIndex = 0;
        for (int i = 0; i < list.Count; i++)
        {
            BonusObject bonusObject = list[i];
            ChestBonusObject gfx = GetGraphicalObjectForChestItem(bonusObject);
            // Because of shake effect we must search for childs in the index
            if (rewardPositions[arrayIndex].childCount > 0)
            {
                arrayIndex++;
            }
            gfx.transform.SetParent(rewardPositions[arrayIndex++]);
            RectTransform r = gfx.GetComponent<RectTransform>();
            r.anchoredPosition = Vector2.zero;
            r.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Links the reward and its graphic both ways; CollectChest later uses
    /// chestItem.GraphicalObject for positions and cleanup.
    /// </summary>
    ChestBonusObject GetGraphicalObjectForChestItem(BonusObject chestItem)
    {
        ChestBonusObject chestBonusObject = Instantiate(chestBonusPrefab);
        chestBonusObject.SetBonusObject(chestItem);
        chestItem.GraphicalObject = chestBonusObject;
        return chestBonusObject;
    }

    /// <summary>
    /// Only the end of "open_chest" allows collection; other names are ignored.
    /// </summary>
    public void OnAnimationEnded(string name)
    {
        if (name.Equals("open_chest"))
        {
            chestOpen = true;
        }
    }

    /// <summary>
    /// A tap first dismisses any legendary popup. On an opened chest it collects, so after a
    /// legendary popup a second tap grants the rewards. Otherwise it runs the opening animation six
    /// times faster.
    /// </summary>
    public void OnTap()
    {
        if (legendaryItemPopup != null) {
            Destroy(legendaryItemPopup.gameObject);
            legendaryItemPopup = null;
        }
        if (chestOpen)
        {
            CollectChest();
        }
        else
        {
            _animator.speed = 6;
        }
    }

    public void PlayOpenSound()
    {
        SoundManager.Instance.PlayChestOpenSound(chestType);
    }

    /// <summary>
    /// Skipped for the "lte" location. Otherwise it marks the chest as opened, even if the
    /// animation is unfinished, and grants everything without popups or chaining.
    /// </summary>
    void ForceCollect() {
        if (chestLocation == "lte") return;
        if (legendaryItemPopup != null) {
            Destroy(legendaryItemPopup.gameObject);
            legendaryItemPopup = null;
        }
        chestOpen = true;
        CollectChest(true);
    }
}
