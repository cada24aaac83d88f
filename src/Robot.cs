/*
 * Models a damage-dealing minion item whose power value is its damage. A base value for a level
 * grows geometrically from a global initial damage. That base is then multiplied by a factor
 * gathered from gems, skills, artefacts, guild, boosts and game-mode rules.
 * RecalculateCachedValues computes current damage, damage without gems and next-level damage
 * together, and these are served from fields while valueCached is true. Arena and boss-challenge
 * reference values bypass the cache and leave out gems and arena-only bonuses.
 */
using System.Collections.Generic;

public class Robot : UpgradableObject {

	public Robot() : base() {
		type = ItemType.Robot;
	}

	public string textEquipped;
	public List<string> textRandom;
    
    /// <summary>
    /// These three hold results only while valueCached is true; each getter below recomputes all of
    /// them at once when it is false.
    /// </summary>
    private double cachedValue;
    private double cachedValueUpgrade;
    private double cachedValueNoGems;

    public double Damage {
		get {
			if (!valueCached) {
				RecalculateCachedValues();
			}
			return cachedValue;
        }
	}

	public double DamageWithoutGems {
		get {
			if (!valueCached) {
				RecalculateCachedValues();
			}
			return cachedValueNoGems;
		}
	}
    
    public double UpgradeDamage {
        get {
			if (!valueCached) {
				RecalculateCachedValues();
			}
			return cachedValueUpgrade;
        }
    }

    public double AttackInterval { get; set; }

	protected override void RecalculateCachedValues() {
		base.RecalculateCachedValues();
		cachedValue = CalculateTotalDamageForBaseDamage(GetValueForLevel(currentLevel),true,true);
        // A next-level value is computed below maxLevel or on the max tier; in any other case -1
        // is stored in place of a damage value.
        if(currentLevel < maxLevel || IsMaxTier() ) {
            cachedValueUpgrade = CalculateTotalDamageForBaseDamage(GetValueForLevel(currentLevel+1),true,true);
        }
        else {
            cachedValueUpgrade = -1;
        }
        // Same base value as Damage but with withGems false, so only the power gem factor is
        // dropped.
        cachedValueNoGems = CalculateTotalDamageForBaseDamage(GetValueForLevel(currentLevel),false,true);
        valueCached = true;
	}
        
    private double CalculateTotalDamageForBaseDamage(double baseDamage, bool withGems, bool withArenaBonuses = true, bool withSkillPointsBonuses = false) {
        double totalDamage = baseDamage;
        totalDamage *= GetDamageMultiplier(withGems, withArenaBonuses, withSkillPointsBonuses);
        
        return totalDamage;
    }

    /// <summary>
    /// Factors are multiplied together. Skill bonuses are used as factors directly, while artefact,
    /// guild and similar bonuses are fractions added to 1, so an artefact value of 0.5 gives ×1.5.
    /// </summary>
    public double GetDamageMultiplier(bool withGems, bool withArenaBonuses, bool withSkillPointsBonuses = false) {
        double multiplier = 1;

		if (withGems) {
			multiplier *= 1 + this.GetPowerGemIncrease();
		}

		// The Attack skill factor is taken when either flag is set, so arena references include it
		// only when includeSkillPoints is true.
		if (withArenaBonuses || withSkillPointsBonuses) {
			multiplier *= GetBonusForSkill(SkillType.Attack.ToString());
		}

        multiplier *= GetBonusForSkill("autoAttackValue");
        multiplier *= GetBonusForSkill("autoAttackValueEquipped");
        multiplier *= 1 + GetBonusForArtefact("all_element_artefact");
        multiplier *= 1 + GetBonusForArtefact("minion_artefact");

		string artefactId = string.Format("{0}_artefact", InventoryManager.Instance.ElementStringFromElementType(this.itemElement).ToLower());

		multiplier *= 1 + GetBonusForArtefact(artefactId);

		if (this.secondaryElement != ElementType.None) {
			artefactId = string.Format("{0}_artefact", InventoryManager.Instance.ElementStringFromElementType(this.secondaryElement).ToLower());
			// The secondary element counts partially: a bonus of 0.4 with SecondaryElementRatio
			// 0.5 gives ×1.2.
			multiplier *= 1 + GetBonusForArtefact(artefactId) * this.SecondaryElementRatio;
		}

		string minionArtefactId = string.Format("{0}_minion_damage_artefact", InventoryManager.Instance.ElementStringFromElementType(this.itemElement).ToLower());

		multiplier *= 1 + GetBonusForArtefact(minionArtefactId);

		if (this.secondaryElement != ElementType.None) {
			minionArtefactId = string.Format("{0}_minion_damage_artefact", InventoryManager.Instance.ElementStringFromElementType(this.secondaryElement).ToLower());
			multiplier *= 1 + GetBonusForArtefact(minionArtefactId) * this.SecondaryElementRatio;
		}

		string tierArtefactId = string.Format("tier{0}_artefact", this.tier);

		multiplier *= 1 + GetBonusForArtefact(tierArtefactId);
		multiplier *= 1 + GetBonusForArtefact("minus_plus_dmg_artefact");

		if (GameManager.Instance.evolutionStage > 1) {
			double bonus = GetBonusForArtefact("minion_damage_stage_artefact");
			// Grows linearly with stages past the first: a bonus of 0.1 at stage 4 gives ×1.3.
			multiplier *= 1 + bonus * (GameManager.Instance.evolutionStage - 1);
		}

		// The guild bonus is a percentage, so 20 gives ×1.2.
		multiplier *= 1 + (this.GetGuildBonus() / 100.0);

		if (this.isLegendary) {
			multiplier *= 1 + GameManager.Instance.legendaryPowerBonus;

            double worldcupArtifactBonus = GetBonusForArtefact("worldcup_artefact");
            multiplier *= 1 + worldcupArtifactBonus;
        }

		multiplier *= 1 + GetDoubleElementArtefactBonus();

        // Applied only with withArenaBonuses, so the arena and boss-challenge references skip this
        // whole block.
        if(withArenaBonuses) {
            if (GameManager.Instance.currentGameMode == GameMode.Tournament) {
                multiplier *= 1+GetBonusForArtefact("arena_minion_dmg_artefact");
                multiplier *= GetBonusForSkill("arenaAutoAttackValue");
            }

            multiplier *= 1 + GetBonusForBountyElement();
            multiplier *= 1 + GetBonusForArenaElement();
            multiplier *= 1 + GetSetBonus();

            if (BonusManager.Instance.IsTimedBonusActive(BonusType.MinionDamageTimed)) {
                multiplier *= 1 + (BonusManager.Instance.timedBonusValues[BonusType.MinionDamageTimed] / 100.0);
            }
        }

        multiplier *= 1+GetBonusForElementSkill(itemElement);
        multiplier *= 1 + GetBonusForElementSkill(secondaryElement) * this.SecondaryElementRatio;

        // Active boosts stack: with all four on, the factor is 2 × 4 × 8 × 2 = 128.
        if(InventoryManager.Instance.DamageBoostActive) {
            multiplier *= 2;
        }
        if (InventoryManager.Instance.DamageBoost4xActive) {
            multiplier *= 4;
        }
        if (InventoryManager.Instance.DamageBoost8xActive) {
            multiplier *= 8;
        }
        if (InventoryManager.Instance.PremiumDamageBoostActive) {
            multiplier *= 2;
        }
        // Each counted double power and double damage doubles again, so a count of 3 gives ×8.
        for (int i = 0; i < InventoryManager.Instance.doublePowerCount; i++) {
            multiplier *= 2; 
        }
        for (int i = 0; i < InventoryManager.Instance.doubleDamageCount; i++) {
            multiplier *= 2;
        }

        if(withArenaBonuses && MultiplayerManager.Instance.IsRuleActive("minion_boost")) {
            multiplier *= 3.0; //+200%
        }
        
        return multiplier;
    }

	public override void Equip() {
		base.Equip();

		// The pet is loaded before its graphical object is unpaused and told to play the attack
		// animation.
		GameManager.Instance.LoadPet();
		GameManager.Instance.pet.GraphicalObject.Paused = false;
		GameManager.Instance.pet.GraphicalObject.PlayAnimation("attack_animation");
	}

	public string GetTextRandom() {
		// Returns null when there are no lines; Range with int bounds excludes the upper bound, so
		// every picked index is valid.
		if (textRandom == null || textRandom.Count == 0) {
			return null;
		}
		return textRandom[UnityEngine.Random.Range(0, textRandom.Count)];
	}

	public override double GetCurrentPowerValue() {
		return Damage;
	}

	public override double GetCurrentPowerValueNoGems() {
		return this.DamageWithoutGems;
	}

	public override double GetCurrentUpgradeValue() {
		return this.UpgradeDamage;
	}

	/// <summary>
	/// Uncached: leaves out gems and arena bonuses, and includes the Attack skill factor only if
	/// includeSkillPoints is true.
	/// </summary>
	public override double GetPowerValueForArenaReference(bool includeSkillPoints) {
		double damage = CalculateTotalDamageForBaseDamage(GetValueForLevel(this.currentLevel),false, false, includeSkillPoints);
        return damage;
	}

	public override double GetPowerValueForBossChallengeReference() {
		double damage = CalculateTotalDamageForBaseDamage(GetValueForLevel(this.currentLevel), false, false);
		return damage;
	}

    public override double GetValueForLevel(int level) {
		// Tier and level are folded into one equivalent level before growth is applied.
		level = GameManager.Instance.GetLevelEquivalentForTierAndLevel(this.tier, level);

		double val = GameManager.Instance.MinionDamageInitial;
		val *= this.multiplier;
		// Growth is applied level − 1 times: equivalent level 3 with a level multiplier of 0.1
		// gives initial × this.multiplier × 1.21, while level 1 or lower gets none.
		for (int i = 1; i < level; ++i) {
			val *= 1 + GameManager.Instance.MinionDamageLevelMultiplier;
		}
		return val;
	}
}
