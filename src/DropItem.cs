using System.Collections.Generic;

/// <summary>
/// Weighted chances of one chest slot. Chances are on the 0-100 scale of
/// CommonUtils.GetRandomChance: when they add up to less than 100, the rest rolls Invalid
/// (nothing); when they add up to more, they are weights.
/// </summary>
public class DropItem
{
	private List<KeyValuePair<BonusType, double>> chances = new List<KeyValuePair<BonusType, double>>();
	private double totalChance;

	/// <summary>
	/// While set, one of the next guaranteeRollsLeft rolls gives this type.
	/// </summary>
	private BonusType guaranteedType = BonusType.Invalid;
	private int guaranteeRollsLeft;

	public void AddChance(BonusType bonusType, double chance)
	{
		chances.Add(new KeyValuePair<BonusType, double>(bonusType, chance));
		totalChance += chance;
	}

	public BonusType GetNextDrop()
	{
		BonusType drop = Roll();

		if (guaranteeRollsLeft > 0)
		{
			guaranteeRollsLeft--;
			if (drop == guaranteedType || guaranteeRollsLeft == 0)
			{
				drop = guaranteedType;
				guaranteeRollsLeft = 0;
			}
		}

		return drop;
	}

	/// <summary>
	/// Makes one of the next nbRolls drops the given type. False when this slot cannot drop it.
	/// </summary>
	public bool GuaranteeBonus(BonusType bonusType, int nbRolls)
	{
		if (nbRolls <= 0 || !chances.Exists(c => c.Key == bonusType))
		{
			return false;
		}

		guaranteedType = bonusType;
		guaranteeRollsLeft = nbRolls;
		return true;
	}

	private BonusType Roll()
	{
		double scale = totalChance > 100 ? totalChance : 100;
		double roll = CommonUtils.GetRandomChance() * scale / 100;

		double sum = 0;
		foreach (KeyValuePair<BonusType, double> chance in chances)
		{
			sum += chance.Value;
			if (roll < sum)
			{
				return chance.Key;
			}
		}

		return BonusType.Invalid;
	}
}
