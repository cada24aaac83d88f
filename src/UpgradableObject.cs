using UnityEngine;
using LitJson;
using MsgPack.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// The base class for Items and Heroes. Contains an upgrade level, duplicates and gems.
/// </summary>
public abstract class UpgradableObject : InventoryObject {
	
	#region Fields

	//the level of the item
	private int _currentLevel;

    //an item multiplier.
	public double multiplier;
    /// <summary>
    /// Caching the upgrade cost to avoid multiple calculations.
    /// </summary>
    private double _cachedUpgradeCost;

	//the ratio for the secondary element. Used for some bonuses
	private double _secondaryElementRatio;
    //the initial upgrade cost.
	public double initialUpgradeCost;

    //the upgrade cost increment.
    public double upgradeCostIncrement;
    /// <summary>
    /// Is the current value valid ? We need to know that because we are caching the value to avoid multiple calculation.
    /// </summary>
    public bool valueCached;

	//all the gems normal and challenge mode.
	public List<Gem> gemsNormalMode = new List<Gem> {null, null, null};
	public List<Gem> gemsChallengeMode = new List<Gem> {null, null, null};
	
	/// <summary>
	/// All the currently equipped gems.
	/// </summary>
    public List<Gem>gems = new List<Gem> {null,null,null};

	//how many skill points did the user not collect after upgrading this ?
    public int skillPointsToCollect;

	//how many duplicates are stocked ?
    public int duplicates;

	//the perks for this object, unlocked or not.
    public List<PerkInstance>perks = new List<PerkInstance>();

	#endregion

    /// <summary>
    /// Gets the value status for level.
    /// </summary>
    /// <returns>The value status for level.</returns>
    /// <param name="level">Level.</param>
	public abstract double GetValueForLevel(int level);
    /// <summary>
    /// Gets the current power value.
    /// </summary>
    /// <returns>The value for current status.</returns>
	public abstract double GetCurrentPowerValue();

    /// <summary>
    /// Gets the current power value formula, forcing to ignore the gems.
    /// </summary>
    /// <returns>The current power value with no gems.</returns>
	public abstract double GetCurrentPowerValueNoGems();

    /// <summary>
    /// Gets the upgraded power value.
    /// </summary>
    /// <returns>The value for upgraded status.</returns>
	public abstract double GetCurrentUpgradeValue();

    /// <summary>
    /// Gets the power base value for this object.
    /// </summary>
    /// <returns>The power base value for this object..</returns>
    /// <param name="includeSkillPoints">Whether the skill point bonuses are included.</param>
    public abstract double GetPowerValueForArenaReference(bool includeSkillPoints);

    public abstract double GetPowerValueForBossChallengeReference();
	
	public UpgradableObject()
	{
		valueCached = false;
		InitNotificationForCacheInvalidation();
	}
	
	/// <summary>
	/// Blessing auxiliary properties and methods.
	/// </summary>
	public Blessing blessing{get;private set;}

	/// <summary>
	/// Sets the blessing.
	/// </summary>
	/// <param name="newBlessing">The blessing.</param>
	/// <param name="sendNotification">If set to <c>true</c> send notification.</param>
	public void SetBlessing(Blessing newBlessing,bool sendNotification = true)
	{
		
		// Reference comparison. Unregistering the old blessing before the field is overwritten
		// keeps the old one from staying registered after it is replaced. Setting null unregisters
		// the old blessing but posts no notification.
		bool blessingChanged = !(newBlessing == blessing);
		if(blessing != null && blessingChanged)
		{
			blessing.Unregister();
		}
		blessing = newBlessing;
		// Only a blessing that is new and not null is registered and announced. Passing the same
		// blessing again does nothing.
		if(blessingChanged && blessing != null)
		{
			blessing.Register();
			if(sendNotification)
				NotificationCenter.PostNotification("blessingChanged",this);
		}
	}
	
	#region Level
	
	/// <summary>
	/// Gets the current level. there is some logic inside
	/// </summary>
	/// <value>The current level.</value>
	public int currentLevel {
		get
		{
			//we don't want this to interfere with challenge mode, so we cheat a bit here.
			ChallengeManager cm = ChallengeManager.Instance;
			// In challenge mode the stored level is ignored. Items of the challenge tier, or every
			// item when the tier is 0, act as max level, and all others act as level 1.
			if(cm.challengeModeOn)
			{

				ChallengeModel activeChallenge = cm.activeChallenge != null ? cm.activeChallenge : cm.currentChallenge;
				int challengeTier = activeChallenge.tier;
				if(challengeTier == 0 || challengeTier == tier)
				{
					return maxLevel;
				}else{
					return 1;
				}
			}
			//this is the standard code concerning level.
			return _currentLevel;
		}
		set
		{
			// The setter always writes the stored level, even while the getter reports the
			// challenge override.
			_currentLevel = value;
		}
	}

	/// <summary>
	/// Gets the real current level
	/// </summary>
	/// <returns>The real current level.</returns>
	public int GetRealCurrentLevel()
	{
		return _currentLevel;
	}
	
	/// <summary>
	/// Gets the max level for this object. It is taken from GameManager -> inspector
	/// </summary>
	/// <value>The max level.</value>
	public int maxLevel{
		// Tier is 1-based here: tier 1 reads index 0, so tier must be at least 1.
		get{ return GameManager.Instance.numberOfLevelsForItems[tier-1];}
	}
	
	/// <summary>
	/// Gets the upgrade cost, with a cache mechanism.
	/// </summary>
	/// <value>The upgrade cost.</value>
	public double upgradeCost
	{
		get{if(!valueCached)RecalculateCachedValues();return _cachedUpgradeCost;}
	}


    /// <summary>
    /// Recalculates the cached values once the cache is invalidated
    /// </summary>
    protected virtual void RecalculateCachedValues()
    {
        // Max-tier items have no level cap. Below max tier, reaching maxLevel leaves no upgrade at
        // this tier, so -1 is stored as the cost.
        if (currentLevel < maxLevel || IsMaxTier())
        {
            // This base version never sets valueCached back to true. Only an override that does so
            // keeps the cost cached between reads.
            _cachedUpgradeCost = GetUpgradeCostForLevel(currentLevel);
        }
        // if compounded upgrade and max level, place a -1
        else {
            _cachedUpgradeCost = -1;
        }
    }
	
	/// <summary>
	/// Determines whether this tier is unlocked for this item (or runic).
	/// </summary>
	/// <returns><c>true</c> if this instance is tier unlocked; otherwise, <c>false</c>.</returns>
	public bool IsTierUnlocked()
	{
		// Every tier counts as unlocked during challenges.
		if(ChallengeManager.Instance.challengeModeOn) return true;
		return InventoryManager.Instance.IsTierUnlockedForItemType(tier,type);
	}
	
	/// <summary>
	/// Gets or sets the secondary element ratio, respecting the skill bonus.
	/// </summary>
	/// <value>The secondary element ratio.</value>
	public double SecondaryElementRatio
	{
		get{
			double val = _secondaryElementRatio;
			double skillBonus = GetBonusForSkill("secondaryElementRatio");
			val += skillBonus/100d;
			return val;
		}
		set{
			_secondaryElementRatio = value;
		}
	}
	
	private void InitNotificationForCacheInvalidation()
	{
        // Each instance listens for every event that can change its level, gems, skills, boosts or
        // mode. These values also depend on other items and global state.
        NotificationCenter.AddObserver(this.HandleCacheInvalidationEvent, "objectUpgraded");
		NotificationCenter.AddObserver(this.HandleCacheInvalidationEvent,"artefactUpgraded");
		NotificationCenter.AddObserver(this.HandleCacheInvalidationEvent, "skillPointsChanged");
		NotificationCenter.AddObserver(this.HandleCacheInvalidationEvent, "gemsChanged");
		NotificationCenter.AddObserver(this.HandleCacheInvalidationEvent,"objectUnlocked");
		NotificationCenter.AddObserver(this.HandleCacheInvalidationEvent,"newLevelStarted");
		NotificationCenter.AddObserver(this.HandleCacheInvalidationEvent,"objectEquipped");
		NotificationCenter.AddObserver(this.HandleCacheInvalidationEvent,"perkUnlocked");
		NotificationCenter.AddObserver(this.HandleCacheInvalidationEvent,"gemFused");
		NotificationCenter.AddObserver(this.HandleCacheInvalidationEvent,"damageBoostChanged");
		NotificationCenter.AddObserver(HandleCacheInvalidationEvent, "lifeBoostChanged");
		NotificationCenter.AddObserver(HandleCacheInvalidationEvent, "timedBoostChanged");
		NotificationCenter.AddObserver(HandleCacheInvalidationEvent, "challengeModeChanged");
		NotificationCenter.AddObserver(HandleCacheInvalidationEvent, "blessingChanged");
	}
	
	/// <summary>
	/// Handles the cache invalidation event.
	/// </summary>
	/// <param name="note">Note.</param>
	private void HandleCacheInvalidationEvent(Notification note)
	{
		// Any of these events clears the cache, whatever the sender, so the next read recomputes
		// everything.
		valueCached = false;
	}
	#endregion


	public override void Collect()
	{
		// The first collection only unlocks the item. Later ones become a duplicate that is spent
		// at once by Upgrade.
		if(!IsUnlocked)
		{
			IsUnlocked = true;
			NotificationCenter.PostNotification("objectUnlocked",this);
		}
		//collecting something already unlocked, transform it in an upgrade if we can
		else if (GetRealCurrentLevel() < maxLevel || IsMaxTier())
		{
			duplicates += 1;
			NotificationCenter.PostNotification("duplicateCollected", this);
			Upgrade();
		}
	}

    public double GetUpgradeCostForLevel(int level)
    {
        // The loop uses the tier-adjusted level, not the raw one.
        level = GameManager.Instance.GetLevelEquivalentForTierAndLevel(tier, level);
        double result = GameManager.Instance.itemCostInitial;
        // Cost = itemCostInitial * (1 + itemCostLevelMultiplier)^(level - 1) * multiplier * (1 -
        // artefact%/100). Example: 100, 0.1, level 3, multiplier 2 and artefact 50 give 100 * 1.21
        // * 2 * 0.5 = 121.
        for (int i = 1; i < level; i++)
        {
            result *= (1 + GameManager.Instance.itemCostLevelMultiplier);
        }
        result *= multiplier;


        Artefact costArtefact = InventoryManager.Instance.artefactsDictionary["cost_artefact"];
        if (costArtefact.IsUnlocked)
        {
            double artefactBonus = costArtefact.CurrentValue;

            // Caps at 90%
            if (artefactBonus > 90)
            {
                // Capping at 90 keeps the cost at 10% or more of its base and never zero or
                // negative.
                artefactBonus = 90;
            }

            result *= (1 - (artefactBonus / 100.0));
        }

        return result;
    }
	
	#region Gem Stuff
	
		
	private double GetGemIncrease(GemType gemType)
	{
		double result = 0;
		foreach(Gem gem in gems)
		{
			if(gem == null)continue;
			
			if(gem.gemType == gemType)
			{
				result += gem.GetValueForItemType(type);
			}
		}
		return result;
	}
	
	/// <summary>
	/// Calculates the Power gem increase.
	/// </summary>
	/// <returns>The gem increase.</returns>
	public double GetPowerGemIncrease()
	{
		return GetGemIncrease(GemType.Power);
	}
	
	/// <summary>
	/// Calculates the Special gem increase.
	/// </summary>
	/// <returns>The gem increase.</returns>
	public double GetSpecialGemIncrease()
	{
		double result = GetGemIncrease(GemType.Special);
        
        if(MultiplayerManager.Instance.IsRuleActive("special_gem_boost"))
        {
            result *= 3;
        }
        
        return result;
	}
	
	/// <summary>
	/// Equips the gem in slot.
	/// </summary>
	/// <param name="gem">Gem.</param>
	/// <param name="slot">Slot.</param>
	public virtual void EquipGemInSlot(Gem gem,int slot,bool postNotifications = true)
	{
		if(postNotifications)
		{
			NotificationCenter.PostNotification("gemEquipped",this);
			if(gem.gemType == GemType.Special && TutorialManager.Instance.TutorialPending("specialGems") )
			{
				NotificationCenter.PostNotification("specialGemEquipped",this);
			}
		}
		// Out-of-range slots are ignored, but the notifications above have already been posted.
		if(slot <0 || slot >= gems.Count)
		{
			return;
		}
        // A gem already in the slot goes back to its stock before it is replaced.
        if (gems[slot] != null)
        {
            gems[slot].stackSize += 1;
        }
		
		gems[slot] = gem;

		// The per-mode lists are only updated on notifying calls. Silent equips from
		// EquipGemsAccordingToGameMode leave the stored choices as they are.
		if(postNotifications)
		{
			SoundManager.Instance.PlayGemEquipSound();
			NotificationCenter.PostNotification("gemsChanged", this);
			if(ChallengeManager.Instance.challengeModeOn)
			{
				gemsChallengeMode[slot] = gem;
			}else
			{
				gemsNormalMode[slot] = gem;
			}
			
		}
	}
	
	/// <summary>
	/// Collects the skill points.
	/// </summary>
	public void CollectSkillPoints()
	{
        // Moves the pending points into the shared pool and zeroes this item's count, so repeat
        // calls add nothing.
        InventoryManager.Instance.skillPoints += skillPointsToCollect;
		skillPointsToCollect = 0;
		NotificationCenter.PostNotification("skillPointsCollected", null);	
	}
	
	/// <summary>
	/// Unequips the gem from slot.
	/// </summary>
	/// <param name="slot">Slot.</param>
	public virtual void UnequipGemFromSlot(int slot,bool postNotification = true)
	{
		// The removed gem is not returned to its stock here. UnequipAllGems does that itself,
		// while UnequipGemIfPresent does not.
		if(gems[slot] == null)
		{
			return;
		}
		gems[slot] = null;
		if(postNotification)
		{
			NotificationCenter.PostNotification("gemsChanged", this);
			if(ChallengeManager.Instance.challengeModeOn)
			{
				gemsChallengeMode[slot] = null;
			}else
			{
				gemsNormalMode[slot] = null;
			}
		}
		
	}
	
	/// <summary>
	/// Unequips all Gems.
	/// </summary>
	public void UnequipAllGems(bool postNotification = true)
	{
		// Fixed 3 slots, matching the three-entry gem lists.
		for(int i = 0; i < 3; i++)
		{
			Gem gem = gems[i];
			if(gem == null)continue;
			UnequipGemFromSlot(i,postNotification);
            // Puts the unequipped gem back into its stock.
            gem.stackSize += 1;
		}
	}
	
    /// <summary>
    /// Equips Gems according to game mode.
    /// </summary>
    public void EquipGemsAccordingToGameMode()
    {
		for(int i = 0; i < 3; i++)
		{
			Gem gem = gemsNormalMode[i];
			if(ChallengeManager.Instance.challengeModeOn)
			{
				gem = gemsChallengeMode[i];
			}
			if(gem != null)
			{
                // A gem is equipped only if one is left in stock, and one is taken from stock for
                // it. With an empty stack the slot is left as it was.
                if (gem.stackSize > 0)
                {
                    EquipGemInSlot(gem, i, false);
                    gem.stackSize -= 1;
                }
			}else
			{
				UnequipGemFromSlot(i,false);
			}
		}
    }
	
	/// <summary>
	/// Unequips the gem if present.
	/// </summary>
	/// <returns><c>true</c>, if gem if present was unequiped, <c>false</c> otherwise.</returns>
	/// <param name="gem">Gem.</param>
	public bool UnequipGemIfPresent(Gem gem)
	{
		for(int i = 0; i < 3; i++)
		{
			Gem equippedGem = gems[i];
			if(equippedGem == null)continue;
			if(equippedGem.Equals(gem))
			{
				UnequipGemFromSlot(i);
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Determines whether this instance has free gem slots.
	/// </summary>
	/// <returns><c>true</c> if this instance has free gem slots; otherwise, <c>false</c>.</returns>
	public bool HasFreeGemSlots()
	{
		for(int i = 0; i < 3; i++)
		{
			Gem gem = gems[i];
			if(gem == null)return true;
		}
		return false;
	}

	#endregion
	
	/// <summary>
	/// Determines whether this instance is current object upgrade possible.
	/// </summary>
	/// <returns><c>true</c> if this instance is upgrade possible; otherwise, <c>false</c>.</returns>
	public bool IsUpgradePossible()
	{
		if(!IsUnlocked)
		{
			return false;
		}
		// Side effect: calling this check clears stored duplicates once the tier's level cap is
		// reached. The cap is checked on the stored level, not on the challenge mode's override.
		if(GetRealCurrentLevel() >= maxLevel && !IsMaxTier() && duplicates > 0)
		{
			//we are at max level in this tier with already enough duplicates, don't keep the duplicates
			duplicates = 0;
		}
		// Either a duplicate or enough gold pays for the upgrade, and the level cap must not be
		// reached, neither by the stored level nor by the challenge mode's override.
		return (InventoryManager.Instance.totalGold >= upgradeCost || duplicates >0 ) && (currentLevel < maxLevel && GetRealCurrentLevel() < maxLevel || IsMaxTier());
	}

    /// <summary>
    /// Determines whether this instance is max tier.
    /// </summary>
    /// <returns><c>true</c> if this instance is max tier; otherwise, <c>false</c>.</returns>
    public bool IsMaxTier()
    {
        return tier >= GameManager.Instance.maxTier;
    }
	
	/// <summary>
	/// Upgrade the currently equipped object of this type if it is actually upgradable.
	/// </summary>
	public virtual void Upgrade()
	{
		if(!IsUpgradePossible())
		{
			return;
		}

		// Duplicates are spent before gold. Gold is charged at the cost for the level before the
		// increment.
		if(duplicates > 0)
		{
			duplicates --;
			if (duplicates < 0) {
				duplicates = 0;
			}
		}else
		{
			InventoryManager.Instance.totalGold -= upgradeCost;
		}
		
		// The cache is cleared between the two reads, so the second read returns the new level's
		// power and not the stale value.
		double prevPowerValue = GetCurrentPowerValue();
		
		_currentLevel ++;
		
		SoundManager.Instance.PlayLevelUpSound();
		
		//clear the cached upgrade cost
		valueCached = false;
		
		double postPowerValue = GetCurrentPowerValue();
		
		skillPointsToCollect ++;
		Hashtable notificationInfo = new Hashtable();
		notificationInfo.Add("upgradeValue",postPowerValue - prevPowerValue);
		NotificationCenter.PostNotification("objectUpgraded",this,notificationInfo);
		//this allows to check for perks.
		
		foreach (PerkInstance pi in perks) {
			//perk unclocked, we want to know that.
			if(pi.unlockLevel == GetRealCurrentLevel())
			{
				notificationInfo = new Hashtable();
				notificationInfo.Add("perkProperties",pi);
				NotificationCenter.PostNotification("perkUnlocked",this, notificationInfo);
			
				if(pi.skill.ItemId == "giftOfGems")
				{
					InventoryManager im = InventoryManager.Instance;
					
					im.GetGem(GemType.Power, 1).stackSize += 5;
					im.GetGem(GemType.Special, 1).stackSize += 5;
				}else if(pi.skill.ItemId == "giftOfCredits")
				{
					InventoryManager im = InventoryManager.Instance;
					im.totalCredits += pi.skill.valueForItem(this);
				}else if(pi.skill.ItemId == "giftOfEnergy")
				{
					InventoryManager im = InventoryManager.Instance;
					im.TotalEnergy += pi.skill.valueForItem(this);
				}else if(pi.skill.ItemId == "giftOfShards")
				{
					InventoryManager im = InventoryManager.Instance;
					im.TotalShards += pi.skill.valueForItem(this);
				}
			}
		}
	}
	

	public virtual void Equip()
	{
		if(IsUnlocked)
		{
			InventoryManager.Instance.SetCurrentObject(this);
			NotificationCenter.PostNotification("objectEquipped",this);
		}
	}


    #region Reset status
    public override void ResetObjectStatus()
    {
        base.ResetObjectStatus();
        ResetObjectLevelAndGems();
    }

    public void ResetObjectLevelAndGems()
    {
        gemsNormalMode = new List<Gem>{null,null,null};
		gemsChallengeMode = new List<Gem>{null,null,null};
		gems = new List<Gem>{null,null,null};
        currentLevel = 1;
    }
    #endregion
    
	/// <summary>
	/// Gets the perk at index. To display a perk tooltip.
	/// </summary>
	/// <returns>The perk at.</returns>
	/// <param name="index">Index.</param>
	public PerkInstance PerkAtIndex(int index)
	{
		if(index < 0 || index >= perks.Count)
		{
			return null;
		}
		
		return perks[index];
	}

	/// <summary>
	/// Gets the perks total value for skill.
	/// </summary>
	/// <returns>The perks total value for skill.</returns>
	/// <param name="skill">Skill.</param>
	public double PerkValueForSkill(Skill skill)
	{
		double value = 0;
		// Multiplying skills start at 1 and compound. Perk values 0.1 and 0.2 give 1.1 * 1.2 =
		// 1.32. Additive skills start at 0 and sum. With no unlocked perk, the neutral start value
		// is returned.
		if (skill.isSkillMultiplying) {
			value = 1;
		}
		foreach (PerkInstance pi in perks) {
			if (pi.skill.Equals(skill) && pi.unlockLevel <= currentLevel) {
                if (skill.isSkillMultiplying) {
                    value *= (1 + pi.skillValue);
                } else {
				    value += pi.skillValue;
                }
			}
		}
		return value;
	}

	/// <summary>
	/// Determines whether this instance is perk unlocked for skill the specified skill.
	/// </summary>
	/// <returns><c>true</c> if this instance is perk unlocked for skill the specified skill; otherwise, <c>false</c>.</returns>
	/// <param name="skill">Skill.</param>
	public bool IsPerkUnlockedForSkill(Skill skill)
	{
		foreach (PerkInstance pi in perks) {
			if (pi.skill.Equals(skill) && pi.unlockLevel <= currentLevel) {
				return true;
			}
		}
		return false;
	}
	
	#region Bonus Calculation	
	/// <summary>
	/// Gets the bonus for bounty element : this depends on the multiple elements for which this item might be inspecting.
	/// We don't use passives there.
	/// </summary>
	/// <returns>The bonus for bounty element.</returns>
	public double GetBonusForBountyElement()
	{
		// Bounty synergy applies only in Normal mode outside challenges, and only against the
		// current level's boss.
		if(GameManager.Instance.currentGameMode != GameMode.Normal || ChallengeManager.Instance.challengeModeOn) return 0;
		if(itemElement == ElementType.None)return 0;
		
		double result = 0;
		if(GameManager.Instance.currentLevel != null)
		{
			Monster boss = GameManager.Instance.currentLevel.boss;
			if(boss == null)return 0;
			if(IsElementSynergic(boss.monsterElement))
			{
				// The primary element gives the full bonus and the secondary a ratio of it. Bonus
				// 0.5 and ratio 0.3 with both synergic give 0.65.
				result += GameManager.Instance.bountyElementBonus;
			}
			if(IsSecondaryElementSynergic(boss.monsterElement))
			{
				result += GameManager.Instance.bountyElementBonus * SecondaryElementRatio;
			}
            return result;
				
		}
		
		return result;
	}
	
	/// <summary>
	/// Gets the bonus default value for element skills.
	/// </summary>
	/// <returns>The bonus default value.</returns>
	/// <param name="element">Element.</param>
	public double GetBonusForElementSkill(ElementType element)
	{
		if(element == ElementType.None) return 0;
		string elementStr = InventoryManager.Instance.ElementStringFromElementType(element).ToLower();
		string skillKey = string.Format("{0}Bonus",elementStr);
		Skill skill = InventoryManager.Instance.allSkills[skillKey];
		//value is in percentage
		if(skill != null)
		{
			// Stored as a percentage and returned as a fraction.
			double val = skill.value/100;
			return val;
		}
		return 0;
	}
	
	/// <summary>
	/// Gets the bonus for arena designated element.
	/// </summary>
	/// <returns>The bonus for arena element.</returns>
	public double GetBonusForArenaElement()
	{
		if(GameManager.Instance.currentGameMode != GameMode.Tournament)
		{
			return 0;
		}

		string elementStr = InventoryManager.Instance.ElementStringFromElementType(itemElement).ToLower();
        string rule = string.Format("{0}_items", elementStr);
		// The primary element takes precedence. Only one of the full or the ratio-scaled bonus is
		// returned, never both.
		if(MultiplayerManager.Instance.IsRuleActive(rule))
		{
			return GameManager.Instance.arenaElementBonus;
		}
		if(secondaryElement != ElementType.None)
		{
			elementStr = InventoryManager.Instance.ElementStringFromElementType(secondaryElement).ToLower();
            rule = string.Format("{0}_items", elementStr);
			if(MultiplayerManager.Instance.IsRuleActive(rule))
			{
				return GameManager.Instance.arenaElementBonus * SecondaryElementRatio;
			}
		}
		
		return 0;
	}

	/// <summary>
	/// Gets the bonus equivalent for full gear in element set
	/// </summary>
	/// <returns>The set bonus.</returns>
	public double GetSetBonus()
	{
		double value = 0;
        // Tier 4 gives 0.2 and tier 5 or more gives 0.3. This applies only when the current
        // objects of the first three item types all share this item's element.
        if (tier >= 4)
        {
            value = 20/100f;
            if (tier >= 5)
            {
                value = 30/100f;
            }
            //globaly, we want the 3 items to be of the same element
            for (int i=0;i<=2;i++)
            {
            	ItemType itemType = (ItemType)i;
				UpgradableObject currentObject = InventoryManager.Instance.GetCurrentObjectOfType(itemType);
				if(currentObject == null || currentObject.itemElement != itemElement)
                {
                    value = 0;
                    break;
                }
            }
        }

		Skill setBonusSkill = InventoryManager.Instance.allSkills["setBonus"];

		if(setBonusSkill != null)
		{
			// The setBonus skill adds on top regardless of tier or matching elements.
			value += setBonusSkill.value/100.0;
		}
		return value;
	}
	
	/// <summary>
	/// Gets the bonus from an artefact, make sure the artefact is unlocked.
	/// </summary>
	/// <returns>The bonus for artefact.</returns>
	/// <param name="artefactName">Artefact name.</param>
	public double GetBonusForArtefact(string artefactName)
	{
		if(!InventoryManager.Instance.artefactsDictionary.ContainsKey(artefactName))return 0;
		Artefact artefact = InventoryManager.Instance.artefactsDictionary[artefactName];
		
		// Elemental artefacts give nothing in challenge mode.
		if(ChallengeManager.Instance.challengeModeOn && artefact.isElementalArtefact) return 0;
		
		// CurrentValue is a percentage. 25 becomes 0.25.
		if(artefact.IsUnlocked) return artefact.CurrentValue/100;
		
		return 0;
	}
	
	/// <summary>
	/// Gets the bonus for skill, with current item as parameter.
	/// </summary>
	/// <returns>The bonus for skill.</returns>
	/// <param name="skillName">Skill name.</param>
	public double GetBonusForSkill(string skillName)
	{
		// A missing skill returns 1, which leaves the multipliers it is used in unchanged.
		if(!InventoryManager.Instance.allSkills.ContainsKey(skillName))return 1;
		Skill skill = InventoryManager.Instance.allSkills[skillName];
		if(skill != null)
		{
			return skill.valueForItem(this);
		}
		return 1;
	}

	/// <summary>
	/// Gets the guild bonus.
	/// </summary>
	/// <returns>The guild bonus.</returns>
	public double GetGuildBonus()
	{
		return GuildManager.Instance.GetCurrentGuildBonus(type);
	}

	/// <summary>
	/// Gets the double element artefact bonus.
	/// </summary>
	/// <returns>The double element artefact bonus.</returns>
	public double GetDoubleElementArtefactBonus()
	{
		if(secondaryElement != ElementType.None)
		{
			return GetBonusForArtefact ("polichrome_artefact");
		}
		return 0;
	}
	
	#endregion
}
