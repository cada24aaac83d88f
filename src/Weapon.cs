/*
 * Computes a weapon's damage at its current level and one level up. A base value grows
 * geometrically per level and is then multiplied by a long chain of factors: gems, skills,
 * artefacts, guild, arena, challenge and boosts. RecalculateCachedValues fills three cached
 * results together: current damage, upgraded damage and damage without gems. It runs lazily
 * through the inherited valueCached flag on the first read after any of the base class's
 * invalidating notifications. GetDamageMultiplier also feeds the arena and boss-challenge
 * reference values, which pass flags to drop gems and arena-only factors.
 */
using UnityEngine;
using System;

/// <summary>
/// The weapon item. At the time of writing, same as armor but it might change in the future.
/// </summary>
public class Weapon : UpgradableObject {
	
	public Weapon()
	{
		// The base class keys gem values, guild bonus and tier unlock lookups on type, so this
		// makes those lookups treat the object as a weapon.
		type = ItemType.Weapon;
	}
	#region Damage
	/// <summary>
	/// The damage calculations caching.
	/// </summary>
	private double cachedValue;
	/// <summary>
	/// Holds the damage at currentLevel+1, or -1 once a non-max-tier weapon has reached its tier's
	/// level cap.
	/// </summary>
	private double cachedValueUpgrade;
	
	public double InitialDamage{get;set;}
	
	public double UpgradeDamageIncrement{get;set;}
	
	
	/// <summary>
	/// Gets the damage value after upgrade.
	/// </summary>
	/// <value>The upgrade damage.</value>
	public double UpgradeDamage{
		get{
			if(!valueCached)RecalculateCachedValues();
			return cachedValueUpgrade;
		}
	}
	
	/// <summary>
	/// Gets the damage.
	/// </summary>
	/// <value>The damage.</value>
	public double Damage {
		get
		{
			if(!valueCached)RecalculateCachedValues();
			return cachedValue;
		}
	}
    private double cachedValueNoGems;
    /// <summary>
    /// Gets the damage without gems, for upgrade comparison. Cached to avoid multiple calculation.
    /// </summary>
    /// <value>The damage without gems.</value>
    public double DamageWithoutGems
    {
        get
        {
            if (!valueCached)
                RecalculateCachedValues();
            return cachedValueNoGems;
        }
    }

    protected override void RecalculateCachedValues()
	{
		base.RecalculateCachedValues();

		// currentLevel is the challenge-aware getter, so in challenge mode these values use max
		// level or level 1 rather than the stored level.
		this.cachedValue = CalculateTotalDamageForBaseDamage(GetValueForLevel(currentLevel), true);
		if(currentLevel < maxLevel || IsMaxTier())
		{
			this.cachedValueUpgrade = CalculateTotalDamageForBaseDamage(GetValueForLevel(currentLevel+1), true);
		}else
		{
            // compounded upgrade and max level, put a -1
            this.cachedValueUpgrade = -1;
        }
        this.cachedValueNoGems = CalculateTotalDamageForBaseDamage(GetValueForLevel(currentLevel), false);
		// The base override leaves valueCached false and only this line sets it. The inherited
		// upgradeCost cache therefore counts as valid only after this full pass.
		valueCached = true;
    }

    /// <summary>
    /// Calculates the total damage for a base damage.
    /// </summary>
    /// <returns>The total damage for base damage.</returns>
    /// <param name="baseDamage">Base damage.</param>
    /// <param name="withArenaBonuses">Should we count the arena specific bonuses ?</param>
	private double CalculateTotalDamageForBaseDamage(double baseDamage,bool withGems, bool withArenaBonuses = true, bool withSkillPointsBonuses = false)
	{
		double result = baseDamage; 


		// The whole bonus chain is a single factor, so damage stays linear in baseDamage.
		result *= GetDamageMultiplier(withGems, withArenaBonuses, withSkillPointsBonuses);
        return result;
    }

    /// <summary>
    /// Gets the damage multiplier.
    /// </summary>
    /// <returns>The damage multiplier.</returns>
    /// <param name="withGems">If set to <c>true</c> with gems.</param>
    /// <param name="withArenaBonuses">If set to <c>true</c> with arena bonuses.</param>
    public double GetDamageMultiplier(bool withGems, bool withArenaBonuses, bool withSkillPointsBonuses = false)
    {
		double damage = 1;
		
		if(withGems)
		{
			damage *= (1+GetPowerGemIncrease());
		}
		
		// The Attack skill applies when either flag is set. As a result, the arena reference with
		// includeSkillPoints gets it, but the boss-challenge reference never does.
		if(withArenaBonuses || withSkillPointsBonuses)
		{
			damage *= GetBonusForSkill(SkillType.Attack.ToString());
		}
		
		
		damage *= GetBonusForSkill("tapDamageValue");
		damage *= GetBonusForSkill("weaponDamageEquipped");
		
		//call this dependent on the element.
		damage *= (1+ GetBonusForArtefact("all_element_artefact"));
		// The id is the lowercased element string followed by "_artefact". GetBonusForArtefact
		// returns 0 for ids missing from the dictionary, giving a factor of 1.
		string artefactId = string.Format("{0}_artefact",InventoryManager.Instance.ElementStringFromElementType(itemElement).ToLower()
		);
		damage *= (1+ GetBonusForArtefact(artefactId));

		if(secondaryElement != ElementType.None)
		{
			artefactId =string.Format("{0}_artefact",InventoryManager.Instance.ElementStringFromElementType(secondaryElement).ToLower());
			// The secondary element counts only at SecondaryElementRatio strength. For example, a
			// bonus of 0.2 at ratio 0.5 gives a factor of 1.1.
			damage *= 1+(GetBonusForArtefact(artefactId) * SecondaryElementRatio);
		}
		
		//artefact boost.
		damage *= 1 + GetBonusForArtefact("damage_artefact");

		damage *= 1 + GetBonusForArtefact("weapon_damage_artefact");
		

		string weaponArtefactId = string.Format("{0}_weapon_damage_artefact", InventoryManager.Instance.ElementStringFromElementType(itemElement).ToLower());
		damage *= 1 + GetBonusForArtefact(weaponArtefactId);

		if (secondaryElement != ElementType.None)
		{
			weaponArtefactId =string.Format("{0}_weapon_damage_artefact",InventoryManager.Instance.ElementStringFromElementType(secondaryElement).ToLower());
			damage *= 1+(GetBonusForArtefact(weaponArtefactId) * SecondaryElementRatio);
		}


		string tierArtefactId = string.Format("tier{0}_artefact", tier);
		damage *= 1 + GetBonusForArtefact(tierArtefactId);
		
		damage *= 1 + GetBonusForArtefact("minus_plus_dmg_artefact");


        if (GameManager.Instance.evolutionStage > 1)
        {
            var artifactBonus = GetBonusForArtefact("damage_stage_artefact");
            // Scales linearly with the stages past the first. For example, a bonus of 0.05 at
            // stage 3 gives 1 + 0.05 × 2 = 1.1.
            damage *= 1 + (artifactBonus * (GameManager.Instance.evolutionStage - 1));
        }
		
		// The guild bonus arrives as a percentage, hence the division by 100.
		damage *= 1 + (GetGuildBonus() / 100);
		if(isLegendary)
		{
			damage *= (1+ GameManager.Instance.legendaryPowerBonus);
			
			double worldCupBonus = GetBonusForArtefact("worldcup_artefact");
			damage *= 1 + worldCupBonus;
		}
		
		damage *= 1 + GetDoubleElementArtefactBonus();
		
		// Both reference methods pass false here. That drops the tournament, challenge, bounty,
		// set, timed and boss-rule factors.
		if(withArenaBonuses)
		{
			if(GameManager.Instance.currentGameMode == GameMode.Tournament)
			{
				damage *= GetBonusForSkill("arenaDmg");
				damage *= 1+GetBonusForArtefact("arena_dmg_artefact");
			}
			if(ChallengeManager.Instance.challengeModeOn)
			{
				damage *= GetBonusForSkill("bossHuntDmg");
			}
			
			//synergy bonus (bounty)
			damage *= 1+GetBonusForBountyElement();
			//arena bonus
			damage *= 1+GetBonusForArenaElement();
			
			//set bonus
			damage *= 1+GetSetBonus();
			
			//timed bonus
			if(BonusManager.Instance.IsTimedBonusActive(BonusType.WeaponDamageTimed))
			{
				// The timed bonus value is stored as a percentage.
				damage *= 1+ (BonusManager.Instance.timedBonusValues[BonusType.WeaponDamageTimed] / 100);
			}
			
			damage *= 1 + GetBonusForBossChallengeElementRule();
		}
		
		damage *= 1 + GetBonusForElementSkill(itemElement);
        // When secondaryElement is None, GetBonusForElementSkill returns 0 and this factor is 1.
        damage *= 1 + (GetBonusForElementSkill(secondaryElement) * SecondaryElementRatio);

        
        // Each active boost flag multiplies on top of the others. With all seven active the factor
        // is 2×4×8×2×2×2×2 = 1024.
        if(InventoryManager.Instance.DamageBoostActive)
        {
            damage *= 2;
        }

		if(InventoryManager.Instance.DamageBoost4xActive)
		{
			damage *= 4;
		}

		if(InventoryManager.Instance.DamageBoost8xActive)
		{
			damage *= 8;
		}
        
        if(InventoryManager.Instance.PremiumDamageBoostActive)
        {
            damage *= 2;
        }

		if(InventoryManager.Instance.PremiumDamageBoostActive2)
		{
			damage *= 2;
		}
		
		if(InventoryManager.Instance.PremiumDamageBoostActive3)
		{
			damage *= 2;
		}
		
		if(InventoryManager.Instance.PremiumDamageBoostActive4)
		{
			damage *= 2;
		}

		// Each count adds another doubling. For example, a count of 3 gives ×8, and zero or
		// negative leaves damage unchanged.
		for (int i = 0; i < InventoryManager.Instance.doublePowerCount; i++)
		{
			damage *= 2;
		}

		for (int i = 0; i < InventoryManager.Instance.doubleDamageCount; i++)
		{
			damage *= 2;
		}

        return damage;
    }
	
	#endregion
	
	public override void Equip ()
	{
		base.Equip ();
		// This runs even when the base Equip did nothing because the weapon is locked.
		GameManager.Instance.hero.UpdateCurrentEquipment();
	}
	
	
	public override double GetValueForLevel(int level)
	{
		// The level is first mapped to a cross-tier equivalent. Damage is then initial ×
		// multiplier × (1+m)^(level−1). For example, initial 10, multiplier 2, m 0.1 and
		// equivalent level 3 give 10×2×1.21 = 24.2. Levels of 1 or below get no growth.
		level = GameManager.Instance.GetLevelEquivalentForTierAndLevel(tier,level);
		double result = GameManager.Instance.WeaponDamageInitial;
		result *= multiplier;
        for (int i = 1; i < level; i++)
        {
            result *= (1 + GameManager.Instance.WeaponDamageLevelMultiplier);
        }
		return result;
	}
	
	public override double GetCurrentPowerValue()
	{
		return Damage;
	}

    public override double GetCurrentPowerValueNoGems()
    {
        return DamageWithoutGems;
    }
	
	public override double GetCurrentUpgradeValue()
	{
		return UpgradeDamage;	
	}
	
	public override double GetPowerValueForArenaReference(bool includeSkillPoints)
	{
		// Bypasses the cache and always excludes gems and arena-only factors. The Attack skill is
		// included only when includeSkillPoints is true.
		double result = CalculateTotalDamageForBaseDamage(GetValueForLevel(currentLevel),false,false, includeSkillPoints);
        return result;
	}

	public override double GetPowerValueForBossChallengeReference ()
	{
		double result = CalculateTotalDamageForBaseDamage(GetValueForLevel(currentLevel),false,false);
        return result;
	}
	
	public double GetBonusForBossChallengeElementRule()
	{
		if(!ChallengeManager.Instance.challengeModeOn)return 0;
		double result = 0;
		string prefixRule = InventoryManager.Instance.ElementStringFromElementType(itemElement).ToLower();
		
		string rule = string.Format("{0}_weapon_opposing_armor", prefixRule);
		
		if(ChallengeManager.Instance.IsChallengeRuleActive(rule))
		{
			// If the opposing rule is active but the armor is not opposed, the check falls through
			// to the remaining rules.
			ElementType armorElement = InventoryManager.Instance.currentArmor.itemElement;
			if(IsElementOpposed(armorElement))
			{
				result = ChallengeManager.Instance.GetValueForRule(rule) -1;
				return result;
			}
		}
		
		rule = string.Format("{0}_weapon_different_armor",prefixRule);
		if(ChallengeManager.Instance.IsChallengeRuleActive(rule))
		{
			ElementType armorElement = InventoryManager.Instance.currentArmor.itemElement;
			// An armor of a different element satisfies this rule even when it is not an opposed
			// element.
			if(armorElement != itemElement)
			{
				result = ChallengeManager.Instance.GetValueForRule(rule) -1;
				return result;
			}
		}
		
		rule = string.Format("{0}_weapon",prefixRule);
		if(ChallengeManager.Instance.IsChallengeRuleActive(rule))
		{
			result = ChallengeManager.Instance.GetValueForRule(rule) -1;
			return result;
		}
		return result;
	}
}
