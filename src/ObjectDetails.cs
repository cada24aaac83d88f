/*
 * Drives the item details panel. Show activates it, plays the show animation and raises it and
 * several GameplayScene dialogs to the top. SetTargetObject then fills stars, element boxes,
 * perks, set bonus, blessing panel and the tier message for one UpgradableObject. Update rebuilds
 * level, value, cost and fill bars from the target every frame, so those labels follow upgrades
 * without explicit refreshes. Upgrades run through OnUpgradeButton, or through
 * OnUpgradeWindowClosed when gold falls short and credits are offered. Perk unlock notifications
 * park one perk view until ShowPerkUnlockEffect plays it, and OnAnimEnded deactivates the panel
 * after the hide animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ObjectDetails : MonoBehaviour
{
    public UnityEngine.Transform perksRoot;
    public UnityEngine.GameObject[] perkBackgrounds;
    public UnityEngine.GameObject[] stars;
    public UnityEngine.GameObject[] starsLegendary;
    public UnityEngine.GameObject starParent;
    public UnityEngine.GameObject starLegendaryParent;
    public UnityEngine.GameObject elementBox;
    public UnityEngine.UI.Image elementIcon;
    public UnityEngine.UI.Text elementLabel;

    public UnityEngine.GameObject elementBoxTwoElements;
    public UnityEngine.UI.Image elementIcon1;
    public UnityEngine.UI.Text elementLabel1;
    public UnityEngine.UI.Image elementIcon2;
    public UnityEngine.UI.Text elementLabel2;

    public UnityEngine.RectTransform weaponPlaceholder;

    //item stats
    public UnityEngine.UI.Graphic itemSprite;
    public UnityEngine.UI.Text nameLabel;
    public UnityEngine.UI.Text levelLabel;
    public UnityEngine.UI.Text valueLabel;
    public UnityEngine.UI.Text upgradeValueLabel;
    public UnityEngine.UI.Text upgradeCostLabel;

    //chart data
    public UnityEngine.UI.Image[] fillBars;

    //upgradable
    public UpgradableObject targetObject;
    /// <summary>
    /// Set by Show and cleared by OnAnimEnded when any animation other than the hide one reports
    /// its end.
    /// </summary>
    public bool animInProgress=false;

    //private
    private ObjectDetailsPerkItem[] perkDetails;
    /// <summary>
    /// Holds at most one perk view with a pending unlock effect. PerkUnlockedHandler sets it,
    /// ShowPerkUnlockEffect plays and clears it, and SetTargetObject drops it.
    /// </summary>
    private ObjectDetailsPerkItem perkToAnimateForUnlock;
    private float fillBarOriginalPositionX;
	public UnityEngine.GameObject levelUpParent;

    private Animator _animator;

    public UnityEngine.UI.Text maxLevelMessage;

    public UnityEngine.GameObject setBonusParent;
    public UnityEngine.UI.Text setBonusValue;

    public DialogBubble itemDescription;

	public UnityEngine.UI.Button upgradeButton;
	public UnityEngine.UI.Button closeButton;

    public UnityEngine.UI.Button unlockButton;

    public UnityEngine.UI.Text noMaxLevel;

	public UnityEngine.UI.Image sunRay;
	public UnityEngine.UI.Image sunGlow;

    public ObjectDetailsBlessing blessingPanel;

	private void Awake()
	{
		this._animator = base.GetComponent<Animator>();

        // offset for notch
        Rect safeArea = GraphicsManager.Instance.GetSafeArea();
        // A safe-area y above 10 moves TopPart down by that offset plus 20, so y = 44 shifts it 64
        // units. This runs only in Awake, so the shift is applied once per instance.
        if(safeArea.y > 10)
        {
            RectTransform topPart = transform.Find("TopPart").GetComponent<RectTransform>();
            topPart.transform.localPosition = new Vector2(topPart.transform.localPosition.x, topPart.transform.localPosition.y - safeArea.y - 20);
        }

        // we need to listen for this notification to always be able to refresh the display
		NotificationCenter.AddObserver(PerkUnlockedHandler, "perkUnlocked");

		//create perk details items
		this.LoadPerkDetails();
	}

	/// <summary>
	/// Creates five perk views from the Resources prefab under perksRoot. UpdatePerks,
	/// RefreshPerkItems and ShowPerk index these five slots, so this must run before any of them.
	/// </summary>
	private void LoadPerkDetails()
	{
		this.perkDetails = new ObjectDetailsPerkItem[5];
		ObjectDetailsPerkItem prefab = Resources.Load<ObjectDetailsPerkItem>("Hud/ObjectDetailsPerkItem");

		for (int i = 0; i < 5; i++)
		{
			ObjectDetailsPerkItem perkItem = GameObject.Instantiate<ObjectDetailsPerkItem>(prefab);
            perkItem.transform.SetParent(perksRoot, false);//have to specify false to respect rect transform

			this.perkDetails[i] = perkItem;
		}

		//fill bars initial values
		foreach (UnityEngine.UI.Image fillBar in fillBars)
		{
			// Bars start empty until UpdatePerks or Update sets them from the target's level.
			fillBar.fillAmount = 0f;
		}
	}

	public void Show(bool showUpgradeButton=true)
	{
        gameObject.SetActive(true);
        itemDescription.gameObject.SetActive(false);
        _animator.Play("object_details_show", -1, 0);
        GameplayScene.Instance.SetCoinsVisible(false, false);
        this.animInProgress=true;

        // check if challenge mode is on, deactivate upgrade button
        if(ChallengeManager.Instance.challengeModeOn)
        {
            // Challenge mode overrides the caller's choice, so only the close button is offered
            // there.
            showUpgradeButton = false;
        }

        // The upgrade and close buttons take opposite states, so exactly one of them is visible.
        upgradeButton.gameObject.SetActive(showUpgradeButton);
        closeButton.gameObject.SetActive(!showUpgradeButton);

        unlockButton.gameObject.SetActive(Cheats.Instance.unlockArtefactButton);

        // def: show in front of everything
        this.transform.SetAsLastSibling();
        // The dialogs are raised after the panel so they still cover it, and the last one raised
        // ends up topmost.
        GameplayScene.Instance.confirmationWindow.transform.SetAsLastSibling();
        GameplayScene.Instance.perkDescription.transform.SetAsLastSibling();
        GameplayScene.Instance.updateWithCredits.transform.SetAsLastSibling();
        GameplayScene.Instance.notEnoughCredits.transform.SetAsLastSibling();
        GameplayScene.Instance.bonusConfirmation.transform.SetAsLastSibling();

        if(Cheats.Instance.blessingAndLegendary)
        {
            transform.Find("TopPart/Legendary").gameObject.SetActive(true);
        }
	}

    /// <summary>
    /// newTarget must not be null; it is dereferenced for the blessing panel and the colours. Passing the
    /// same object again refreshes perks, set bonus, blessing and element text, but keeps the
    /// stars, sprite and description.
    /// </summary>
    public void SetTargetObject(UpgradableObject newTarget)
    {
        // This comparison has to happen before the field is overwritten. It decides whether the
        // full rebuild of stars, sprite and description runs.
        bool initData = this.targetObject != newTarget;

        //set also the perks of the object
        this.targetObject = newTarget;




        if (initData)
        {
            // load graphical representation
            UpdateElement();
        }
        else
        {
            UpdateElementColorAndText();
        }

        UpdatePerks();
        UpdateSetBonus();
        // When the blessing panel repopulates after its screen closes, this callback re-runs
        // UpdateElement and UpdateSetBonus for the panel.
        blessingPanel.Populate(newTarget, () =>
        {
            UpdateElement();
            UpdateSetBonus();
        });
        // Items that are not yet unlocked get a non-interactable blessing button.
        blessingPanel.SetBlocked(!newTarget.IsUnlocked);

        // Legendary items tint the sun ray and glow with one fixed colour, and all other items
        // with another.
        Color overColor;
        if (targetObject.isLegendary)
        {
            ColorUtility.TryParseHtmlString("#FFFF00", out overColor);
        }
        else
        {
            ColorUtility.TryParseHtmlString("#9ACBFC", out overColor);
        }

        sunRay.color = overColor;
        sunGlow.color = overColor;

        // check no more upgration allowed for item, because of collected gifts
        if(ChallengeManager.Instance.challengeModeOn)
        {
            noMaxLevel.gameObject.SetActive(true);
            noMaxLevel.text = Locale.GetString("ITEMS_AT_MAX_LEVEL");
        }
        else if(targetObject.IsMaxTier())
        {
            noMaxLevel.gameObject.SetActive(true);
            noMaxLevel.text = Locale.GetString("NO_MAX_LEVEL", targetObject.tier);
        }
        else
        {
            noMaxLevel.gameObject.SetActive(false);
        }

        // Re-selecting the same item skips this block, so the existing sprite object is kept
        // rather than destroyed and recreated.
        if (initData)
        {
            InitStars();
            LoadGraphicalRepresentation();
            itemDescription.SetBubbleText(targetObject.itemDescription);
        }

        // Any unlock effect still pending belonged to the previous display and is discarded
        // without playing.
        this.perkToAnimateForUnlock = null;
    }

    /// <summary>
    /// Activates star indices below the tier in the matching set, so tier 3 shows indices 0 to 2
    /// and hides the rest. The parents are toggled so that only the legendary or the normal set is
    /// visible.
    /// </summary>
    private void InitStars()
    {
        if(targetObject == null)
        {
            return;
        }

        if(targetObject.isLegendary)
        {
            for (int i = 0; i < stars.Length; i++)
            {
                starsLegendary[i].SetActive(i < targetObject.tier);
            }

            starLegendaryParent.SetActive(true);
            starParent.SetActive(false);
        }
        else
        {
            for (int i = 0; i < stars.Length; i++)
            {
                stars[i].SetActive(i < targetObject.tier);
            }

            starLegendaryParent.SetActive(false);
            starParent.SetActive(true);
        }

        
    }

    /// <summary>
    /// Destroys the previous representation before creating a new one under weaponPlaceholder, so
    /// only one exists at a time and itemSprite always refers to the current one.
    /// </summary>
    private void LoadGraphicalRepresentation()
    {
        if (this.itemSprite != null)
        {
            Destroy(this.itemSprite.gameObject);
        }

        this.itemSprite = GraphicsManager.Instance.GetGraphicalRepresentationOfInventoryObject(targetObject, weaponPlaceholder, false, false, false);
    }

    /// <summary>
    /// Single-element items use elementBox and dual-element items use elementBoxTwoElements, with
    /// only one box active. It ends with UpdateElementColorAndText so the labels match the icons.
    /// </summary>
    private void UpdateElement()
    {
        if(this.targetObject.secondaryElement == ElementType.None)
        {
            this.elementBox.SetActive(true);
            this.elementBoxTwoElements.SetActive(false);

            //element icon
            this.elementIcon.sprite = GraphicsManager.Instance.GetElementSprite(this.targetObject.itemElement);
        }
        else
        {
            this.elementBox.SetActive(false);
            this.elementBoxTwoElements.SetActive(true);

            this.elementIcon1.sprite = GraphicsManager.Instance.GetElementSprite(this.targetObject.itemElement);
            this.elementIcon2.sprite = GraphicsManager.Instance.GetElementSprite(this.targetObject.secondaryElement);
        }        

        this.UpdateElementColorAndText();
    }

    /// <summary>
    /// Default colour is white. Red marks an active challenge or tournament element rule, and green
    /// marks synergy with the current level's boss in Regular mode. valueLabel takes the same
    /// colour as the highlighted element.
    /// </summary>
    private void UpdateElementColorAndText()
    {
        if (this.targetObject.secondaryElement == ElementType.None)
        {
            /* **************** single element item **************** */
            string currentElementLabel = InventoryManager.Instance.ElementStringFromElementTypeLocalized(this.targetObject.itemElement).ToUpper();
            Color textColor = Color.white;

            // In challenge mode only the challenge rule is checked. Boss synergy is considered
            // outside it, and only in Regular mode with a loaded level that has a boss.
            if (ChallengeManager.Instance.challengeModeOn)
            {
                if (ChallengeManager.Instance.IsElementChallengeRuleActive(targetObject.itemElement, targetObject.type))
                {
                    textColor = CommonUtils.ColorRed;
                    currentElementLabel = string.Format("{0}({1})", currentElementLabel, Locale.GetString("CHALLENGE_BONUS_ACTIVE"));
                }
            }
            else
            {
                if (GameManager.Instance.currentGameMode == GameMode.Regular)
                {
                    if (GameManager.Instance.currentLevel != null)
                    {
                        Monster boss = GameManager.Instance.currentLevel.boss;
                        if (boss != null)
                        {

                            //boss element syngery
                            if (this.targetObject.IsElementSynergic(boss.monsterElement))
                            {
                                textColor = Color.green;
                                currentElementLabel = string.Format("{0}({1})", currentElementLabel, Locale.GetString("ELEMENT_BONUS_ACTIVE"));
                            }
                        }
                    }
                }
            }

            this.elementLabel.color = textColor;
            this.elementLabel.text = currentElementLabel;

            this.valueLabel.color = textColor;
        }
        else
        {
            /* **************** dual element item **************** */
            string primaryElementLabel = InventoryManager.Instance.ElementStringFromElementTypeLocalized(this.targetObject.itemElement).ToUpper();
            string secondaryElementLabel = InventoryManager.Instance.ElementStringFromElementTypeLocalized(this.targetObject.secondaryElement).ToUpper();

            // The primary label always reads 100%. The secondary shows SecondaryElementRatio
            // truncated to a whole percent, so 0.375 gives 37%.
            this.elementLabel1.text = primaryElementLabel + "(100%)";
            this.elementLabel2.text = string.Format("{0}({1}%)", secondaryElementLabel, (int)(this.targetObject.SecondaryElementRatio * 100.0f));

            Color textColor = Color.white;
            this.elementLabel1.color = textColor;
            this.elementLabel2.color = textColor;

            if (GameManager.Instance.currentGameMode == GameMode.Regular)
            {
                if (GameManager.Instance.currentLevel != null)
                {
                    Monster boss = GameManager.Instance.currentLevel.boss;
                    if (boss != null)
                    {
                        // Primary synergy is checked first. The secondary label turns green only
                        // when the primary is not synergic, so at most one label is highlighted.
                        if (this.targetObject.IsElementSynergic(boss.monsterElement))
                        {
                            textColor = Color.green;
                            this.elementLabel1.color = textColor;
                        }
                        else if (this.targetObject.IsSecondaryElementSynergic(boss.monsterElement))
                        {
                            textColor = Color.green;
                            this.elementLabel2.color = textColor;
                        }
                    }
                }
            }
            else if(GameManager.Instance.currentGameMode == GameMode.Tournament)
            {
                // check tournament rules
                if (MultiplayerManager.Instance.isElementRuleActive(targetObject.itemElement))
                {
                    textColor = CommonUtils.ColorRed;
                    this.elementLabel1.color = textColor;
                }
                else if (MultiplayerManager.Instance.isElementRuleActive(targetObject.secondaryElement))
                {
                    textColor = CommonUtils.ColorRed;
                    this.elementLabel2.color = textColor;
                }
            }
            else if(GameManager.Instance.currentGameMode == GameMode.BossChallenge)
            {
                if (ChallengeManager.Instance.IsElementChallengeRuleActive(targetObject.itemElement, targetObject.type))
                {
                    textColor = CommonUtils.ColorRed;
                    this.elementLabel1.color = textColor;
                }
            }

            // valueLabel ends up with the last highlight colour, or white when no rule or synergy
            // applied.
            this.valueLabel.color = textColor;
        }
    }

    /// <summary>
    /// Does nothing without a target. Fill bars show currentLevel divided by maxLevel, so level 15
    /// of 60 fills 0.25.
    /// </summary>
    private void UpdatePerks()
    {
        if(targetObject == null)
        {
            return;
        }

        //chart data
        foreach (UnityEngine.UI.Image fillBar in fillBars)
        {
            fillBar.fillAmount = (float)this.targetObject.currentLevel / (float)this.targetObject.maxLevel;
        }

        // For i equal to the tier, the matching background is activated and all five perk views
        // are bound. For tiers 3 and 4, backgrounds above the tier are left as they were; every
        // other non-matching background is deactivated.
        for(int i = 1; i <= 5; i++)
		{
            if(this.targetObject.tier == i)
            {
                perkBackgrounds[i - 1].SetActive(true);
                for(int j = 0; j < 5; j++)
                {
                    ObjectDetailsPerkItem view = perkDetails[j];
                    // A view whose index is at or beyond the item's perk count hides itself and
                    // clears its target.
                    view.SetTargetObject(this.targetObject, j);
                    
                    //special rarity case
					if (j >= 3 && this.targetObject.tier == 1)
					{
						continue;
					}

					if (j >= 4 && this.targetObject.tier <= 2)
					{
						continue;
					}    
                }
            }
            else
            {
                if((targetObject.tier == 3 || targetObject.tier == 4) && i > targetObject.tier)
                {
                    continue;
                }

                perkBackgrounds[i - 1].SetActive(false);
            }
		}
	}

    /// <summary>
    /// The set bonus appears only from tier 4 up. The fraction is truncated to a whole percent, so
    /// 0.125 shows 12% and anything below 0.01 shows OFF.
    /// </summary>
    private void UpdateSetBonus()
    {
        if (targetObject == null)
        {
            return;
        }

        if (targetObject.tier < 4)
        {
            setBonusParent.SetActive(false);
            return;
        }

        setBonusParent.SetActive(true);
        int value = (int)(targetObject.GetSetBonus() * 100);
        if(value == 0)
        {
            setBonusValue.text = Locale.GetString("OFF");
        }
        else
        {
            setBonusValue.text = string.Format("{0}%", value);
        }
    }

	/// <summary>
	/// Refreshes views in index order and stops at index 3 for tier 1 and at index 4 for tier 2 and
	/// below. Tier 1 therefore refreshes three views and tier 2 four.
	/// </summary>
	private void RefreshPerkItems()
	{
		for (int j = 0; j < 5; j++)
		{
			ObjectDetailsPerkItem view = perkDetails[j];

			//special rarity case
			if (j >= 3 && this.targetObject.tier == 1)
			{
				break;
			}

			if (j >= 4 && this.targetObject.tier <= 2)
			{
				break;
			}

			view.RefreshItem();
		}
	}

	public void OnUpgradeButton()
	{
		if (targetObject == null)
			return;

        // When the upgrade is refused but gold already covers the cost, nothing happens. When gold
        // is short, the missing amount is priced in credits: a positive price opens the credits
        // dialog, which answers in OnUpgradeWindowClosed, and otherwise an error dialog and sound
        // follow.
        if (targetObject.IsUpgradePossible())
        {
            this.targetObject.Upgrade();
            this.RefreshPerkItems();
            this._animator.Play("object_details_levelup", -1, 0);

            // for elements that change with upgrades
            if(targetObject.secondaryElement != ElementType.None)
            {
                UpdateElementColorAndText();
            }            

            AnalyticsManager.Instance.SendItemUpgradedEvent(this.targetObject);
        }
        else if (targetObject.upgradeCost > InventoryManager.Instance.totalGold)
        {
            // try to upgrade with credits
            double goldDifference = targetObject.upgradeCost - InventoryManager.Instance.totalGold;
            double creditsEquivalent = GameManager.Instance.GetCreditsEquivalentForGoldAmount(goldDifference);
            if(creditsEquivalent > 0)
            {
                GameplayScene.Instance.updateWithCredits.Show(goldDifference, OnUpgradeWindowClosed);
                return;
            }

            // nothing to do...
            string message = Locale.GetString("NEED_MORE_GOLD", CommonUtils.FormatNumber(goldDifference, true));
            GameplayScene.Instance.confirmationWindow.ShowWithTitle(Locale.GetString("LEVELUP"), message, true, null);
            SoundManager.Instance.PlayInterfaceErrorSound();
        }        
	}

	//called every frame
	private void Update()
	{
        // Requires a non-null targetObject while the panel is active, since every frame reads from
        // it without checking.
        foreach (UnityEngine.UI.Image fillBar in fillBars)
		{
            fillBar.fillAmount = (float)this.targetObject.currentLevel / (float)this.targetObject.maxLevel;
		}

		//label data
		this.nameLabel.text = Locale.GetString(this.targetObject.itemName).ToUpper();

        double damage=0;
        double damageUpgrade = 0;
        // Armor shows Life, while weapons and robots show Damage. Any other type leaves both
        // values at 0.
        switch(targetObject.type)
        {
            case ItemType.Weapon:
                damage = ((Weapon)targetObject).Damage;
                damageUpgrade = ((Weapon)targetObject).UpgradeDamage;
                break;
            case ItemType.Armor:
                damage = ((Armor)targetObject).Life;
                damageUpgrade = ((Armor)targetObject).UpgradeLife;
                break;
            case ItemType.Robot:
                damage = ((Robot)targetObject).Damage;
                damageUpgrade = ((Robot)targetObject).UpgradeDamage;
                break;
        }

        if(ChallengeManager.Instance.challengeModeOn)
        {
            levelLabel.text = Locale.GetString("MAX_LEVEL");
        }
        else
        {
            levelLabel.text = Locale.GetString("LEVEL_SHORT", targetObject.currentLevel);
        }

        //hide upgrade frame if maxLevel == currentLevel
        if (this.targetObject.currentLevel < this.targetObject.maxLevel || targetObject.IsMaxTier())
        {
            this.levelUpParent.SetActive(true);
            this.maxLevelMessage.gameObject.SetActive(false);

            //cost to upgrade:
            if (this.targetObject.IsUpgradePossible())
            {
                this.upgradeCostLabel.color = Color.white;
            }
            else
            {
                this.upgradeCostLabel.color = CommonUtils.ColorRed;
            }

            // Duplicates make the upgrade display FREE. A negative cost leaves the previous label
            // text unchanged.
            if (targetObject.duplicates > 0)
            {
                this.upgradeCostLabel.text = Locale.GetString("FREE").ToUpper();
            }
            else if (targetObject.upgradeCost >= 0)
            {
                this.upgradeCostLabel.text = CommonUtils.FormatNumber(targetObject.upgradeCost, true);
            }
        }
        else
        {
            this.levelUpParent.SetActive(false);
            this.maxLevelMessage.gameObject.SetActive(true);
        }

        if (targetObject.type == ItemType.Armor)
        {
            this.valueLabel.text = string.Format("{0} {1}", Locale.GetString("LIFE_SHORT"), CommonUtils.FormatNumber(damage, true));
        }
        else
        {
            this.valueLabel.text = string.Format("{0} {1}", Locale.GetString("DAMAGE_SHORT"), CommonUtils.FormatNumber(damage, true));
        }

        // Shows the gain as upgrade value minus current value, so 120 against 100 shows +20. A
        // zero or negative upgrade value clears the label.
        if (damageUpgrade > 0)
        {
            this.upgradeValueLabel.text = string.Format("+{0}", CommonUtils.FormatNumber(damageUpgrade - damage, true));
        }
        else
        {
            this.upgradeValueLabel.text = string.Empty;
        }
        

        //additional handling for back key
		if (CommonUtils.BackKeyPressed() && GameplayScene.Instance.ModalWindowActive() == false)
		{
			OnTap();
		}
	}

	/// <summary>
	/// Only starts the hide animation. The panel is deactivated later in OnAnimEnded, once that
	/// animation reports its end.
	/// </summary>
	public void OnTap()
	{
        //hide perk description
		_animator.Play("object_details_hide", -1, 0);
		SoundManager.Instance.PlayInterfaceTapSound();
        GameplayScene.Instance.perkDescription.Hide();
	}

	/// <summary>
	/// Receives the name of the animation that ended. The hide animation deactivates the panel and
	/// refreshes inventory buttons when that screen is visible; any other animation clears
	/// animInProgress.
	/// </summary>
	public void OnAnimEnded(string name)
	{
		if (name.Equals("object_details_hide"))
        {
            this.gameObject.SetActive(false);

            if(GameplayScene.Instance.inventoryScreen.Visible)
            {
                InventoryScreen.Instance.UpdateButtonsVisibility();
            }
        }
        else
        {
            this.animInProgress = false;
        }
	}

	/// <summary>
	/// Uses the same tier limits as RefreshPerkItems, so tier 1 ignores indices 3 and 4 and tier 2
	/// ignores index 4.
	/// </summary>
	public void ShowPerk(int perkIndex)
	{
        if(perkIndex >= 3 && this.targetObject.tier == 1)
        {
            return;
        }

        if(perkIndex >= 4 && this.targetObject.tier <= 2)
        {
            return;
        }

		ObjectDetailsPerkItem perkItem = perkDetails[perkIndex];
        perkItem.PlayShowAnimation();
	}

    // it is a public method so we can force it to play even when the details are obscured...
    public void ShowPerkUnlockEffect()
    {
        // Refreshes first so the view shows its unlocked state before animating. Clearing the
        // field makes a repeated call do nothing.
        if (this.perkToAnimateForUnlock)
        {
            this.perkToAnimateForUnlock.RefreshItem();
            this.perkToAnimateForUnlock.PlayLevelUpAnimation();
            this.perkToAnimateForUnlock = null;

            SoundManager.Instance.PlayPerkUnlockedSound();
        }
    }

    //private
    private void PerkUnlockedHandler(Notification note)
	{
		// Unlocks from other items are ignored. A perk still waiting from an earlier notification
		// is played at once, so a new unlock never overwrites an unplayed one.
		UpgradableObject senderObject = note.sender as UpgradableObject;
		if (senderObject != this.targetObject)
            return;
        
        // The perk's perkIndex selects the matching view in perkDetails.
        PerkInstance perkInstance = note.data["perkProperties"] as PerkInstance;
		ObjectDetailsPerkItem perkItem = perkDetails[perkInstance.perkIndex];

        if(this.perkToAnimateForUnlock != null)
        {
            this.ShowPerkUnlockEffect();
        }

        this.perkToAnimateForUnlock = perkItem;
	}
		

	/// <summary>
	/// The gap and its credit price are recomputed when the answer arrives. If credits suffice, the
	/// gap is converted to gold so the normal Upgrade call can pay. For example, a cost of 500 with
	/// 420 gold adds 80 gold and subtracts its credit price.
	/// </summary>
	private void OnUpgradeWindowClosed(bool optionYESChosen)
	{
		if (optionYESChosen)
		{
            // how many credits we need
            double goldDifference = targetObject.upgradeCost - InventoryManager.Instance.totalGold;
            double creditsEquivalent = GameManager.Instance.GetCreditsEquivalentForGoldAmount(goldDifference);
            if(creditsEquivalent <= InventoryManager.Instance.totalCredits)
            {
                InventoryManager.Instance.totalGold += goldDifference;
                InventoryManager.Instance.totalCredits -= creditsEquivalent;

                // analytics
                AnalyticsManager.Instance.SendCreditsSpendEvent((int)creditsEquivalent, "upgradeWithCredits", "equipmentUpgrade", "inventory", 1, 0);

                // do the upgrade
                targetObject.Upgrade();
                RefreshPerkItems();
                _animator.Play("object_details_levelup", -1, 0);
                if(targetObject.secondaryElement != ElementType.None)
                {
                    UpdateElementColorAndText();
                }
                AnalyticsManager.Instance.SendItemUpgradedEvent(targetObject);
            }
            else
            {
                GameplayScene.Instance.notEnoughCredits.ShowWithDelegate(OnNotEnoughCreditsClosed);
                SoundManager.Instance.PlayInterfaceErrorSound();
            }
		}
	}

    /// <summary>
    /// A yes answer closes this panel and opens the chest screen, passing objectDetails.
    /// </summary>
    private void OnNotEnoughCreditsClosed(bool optionYESChosen)
    {
        if(optionYESChosen)
        {
            OnTap();
            InventoryScreen.Instance.ShowChestScreen(false, true, "objectDetails", false);
        }
    }
		
	public void OnItemTap()
    {
        itemDescription.gameObject.SetActive(!itemDescription.gameObject.activeInHierarchy);
    }
	

    /// <summary>
    /// Locked items are collected. Unlocked items are reset, and an objectUnlocked notification
    /// carrying the item is posted. The button is only shown when the cheat flag is set in Show.
    /// </summary>
    public void OnUnlockButton()
    {
        if(!targetObject.IsUnlocked)
        {
            targetObject.Collect();
        }
        else
        {
            targetObject.ResetObjectStatus();
            NotificationCenter.PostNotification("objectUnlocked", targetObject);
        }
    }

    public void OnLegendaryButton()
    {
        // Only flips the flag; nothing here redraws the stars or colours.
        targetObject.isLegendary = !targetObject.isLegendary;
    }
}
