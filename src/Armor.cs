/*
 * Works out the armor's power (its life) for its level, tier and the current bonuses. The Life,
 * UpgradeLife and LifeWithoutGems getters share one set of cached values: whenever valueCached is
 * false, the first read recomputes all three in RecalculateCachedValues. Each cached value is
 * GetValueForLevel (the base value) times GetLifeMultiplier (the bonus factors). The arena and
 * boss challenge references skip the cache and compute fresh values without gems or arena bonuses.
 */
using System;

/// <summary>
/// The armor item: its power is the hero's life, a base value per level and tier times a product of
/// gem, skill, artefact, boost and arena factors, cached like the weapon's damage.
/// </summary>
public class Armor : UpgradableObject
{
	public Armor() : base()
	{
		type = ItemType.Armor;
	}

	private double cachedValue;
	private double cachedValueUpgrade;
	private double cachedValueNoGems;

	public double Life
	{
		get
		{
			// A read of any one getter fills all three caches, so the three values always come
			// from the same pass.
			if (!valueCached)
			{
				RecalculateCachedValues();
			}
			return cachedValue;
		}
	}

	/// <summary>
	/// The life after the next upgrade, -1 when the tier's level cap leaves no upgrade.
	/// </summary>
	public double UpgradeLife
	{
		get
		{
			if (!valueCached)
			{
				RecalculateCachedValues();
			}
			return cachedValueUpgrade;
		}
	}

	public double LifeWithoutGems
	{
		get
		{
			if (!valueCached)
			{
				RecalculateCachedValues();
			}
			return cachedValueNoGems;
		}
	}

	protected override void RecalculateCachedValues()
	{
		base.RecalculateCachedValues();
		cachedValue = GetValueForLevel(currentLevel) * GetLifeMultiplier(true, true);
		// At maxLevel of a tier below the top, there is no upgrade and the value is -1. At the top
		// tier, the value for the next level is still given.
		if (currentLevel < maxLevel || IsMaxTier())
		{
			cachedValueUpgrade = GetValueForLevel(currentLevel + 1) * GetLifeMultiplier(true, true);
		}
		else
		{
			cachedValueUpgrade = -1;
		}
		// The value without gems still counts the arena bonuses.
		cachedValueNoGems = GetValueForLevel(currentLevel) * GetLifeMultiplier(false, true);
		valueCached = true;
	}

	/// <summary>
	/// All factors multiply, as for the weapon and the robot.
	/// </summary>
	public double GetLifeMultiplier(bool withGems, bool withArenaBonuses, bool withSkillPointsBonuses = false)
	{
		double multiplier = 1;

		if (withGems)
		{
			multiplier *= 1 + GetPowerGemIncrease();
		}

		if (withArenaBonuses || withSkillPointsBonuses)
		{
			// The skill bonus is used as a factor in itself, not as 1 + bonus like the other
			// terms. The references pass withArenaBonuses false, so they count it only when
			// includeSkillPoints is true.
			multiplier *= GetBonusForSkill(SkillType.Defense.ToString());
		}

		multiplier *= 1 + GetBonusForArtefact("all_element_artefact");

		string elementString = InventoryManager.Instance.ElementStringFromElementType(itemElement).ToLower();
		multiplier *= 1 + GetBonusForArtefact(string.Format("{0}_artefact", elementString));
		if (secondaryElement != ElementType.None)
		{
			string secondaryString = InventoryManager.Instance.ElementStringFromElementType(secondaryElement).ToLower();
			// The secondary element's artefact counts at SecondaryElementRatio. For example, a
			// bonus of 0.2 at a ratio of 0.5 gives ×1.1.
			multiplier *= 1 + GetBonusForArtefact(string.Format("{0}_artefact", secondaryString)) * SecondaryElementRatio;
		}

		multiplier *= 1 + GetBonusForArtefact(string.Format("tier{0}_artefact", tier));

		// The guild bonus is a percentage: 5 gives ×1.05.
		multiplier *= 1 + (GetGuildBonus() / 100.0);

		if (isLegendary)
		{
			multiplier *= 1 + GameManager.Instance.legendaryPowerBonus;
			multiplier *= 1 + GetBonusForArtefact("worldcup_artefact");
		}

		multiplier *= 1 + GetDoubleElementArtefactBonus();

		if (withArenaBonuses)
		{
			multiplier *= 1 + GetBonusForBountyElement();
			multiplier *= 1 + GetBonusForArenaElement();
			multiplier *= 1 + GetSetBonus();

			if (BonusManager.Instance.IsTimedBonusActive(BonusType.LifeBoostTimed))
			{
				// The timed value is a percentage: 50 gives ×1.5.
				multiplier *= 1 + (BonusManager.Instance.timedBonusValues[BonusType.LifeBoostTimed] / 100.0);
			}
		}

		multiplier *= 1 + GetBonusForElementSkill(itemElement);
		multiplier *= 1 + GetBonusForElementSkill(secondaryElement) * SecondaryElementRatio;

		// Boosts stack: 2x and 4x together give 8x.
		InventoryManager im = InventoryManager.Instance;
		if (im.LifeBoost2xActive)
		{
			multiplier *= 2;
		}
		if (im.LifeBoost4xActive)
		{
			multiplier *= 4;
		}
		if (im.LifeBoost8xActive)
		{
			multiplier *= 8;
		}
		// Each double power and each double life doubles the result again. For example,
		// doublePowerCount 2 and doubleLifeCount 1 give ×8.
		for (int i = 0; i < im.doublePowerCount; i++)
		{
			multiplier *= 2;
		}
		for (int i = 0; i < im.doubleLifeCount; i++)
		{
			multiplier *= 2;
		}

		return multiplier;
	}

	/// <summary>
	/// Life = ArmorLifeInitial * multiplier * (1 + ArmorLifeLevelMultiplier)^(level - 1), with the
	/// tier-adjusted level.
	/// </summary>
	public override double GetValueForLevel(int level)
	{
		// The tier sets the level used for growth. The loop compounds level - 1 times, so an
		// equivalent level of 3 gives ArmorLifeInitial × multiplier × (1 +
		// ArmorLifeLevelMultiplier)². An equivalent level of 1 or less gives no growth. Here
		// `multiplier` is the item's field.
		level = GameManager.Instance.GetLevelEquivalentForTierAndLevel(tier, level);
		double result = GameManager.Instance.ArmorLifeInitial;
		result *= multiplier;
		for (int i = 1; i < level; i++)
		{
			result *= 1 + GameManager.Instance.ArmorLifeLevelMultiplier;
		}
		return result;
	}

	public override double GetCurrentPowerValue()
	{
		return Life;
	}

	public override double GetCurrentPowerValueNoGems()
	{
		return LifeWithoutGems;
	}

	public override double GetCurrentUpgradeValue()
	{
		return UpgradeLife;
	}

	public override double GetPowerValueForArenaReference(bool includeSkillPoints)
	{
		// This reference leaves out gems and the bounty, arena element, set and timed life
		// bonuses. It still counts the artefacts and the boosts.
		return GetValueForLevel(currentLevel) * GetLifeMultiplier(false, false, includeSkillPoints);
	}

	public override double GetPowerValueForBossChallengeReference()
	{
		return GetValueForLevel(currentLevel) * GetLifeMultiplier(false, false);
	}
}
