using System.Collections.Generic;

/// <summary>
/// An artefact: a permanent bonus given as a percentage (CurrentValue), upgraded with energy. The
/// value and cost of each level come from the item record.
/// </summary>
public class Artefact : InventoryObject
{
	public Artefact()
	{
		type = ItemType.Artefact;
	}

	//elemental artefacts give nothing in challenge mode
	public bool isElementalArtefact;

	//1-based level
	public int level = 1;

	//bonus percentage at each level (index level-1)
	public List<double> values = new List<double>();

	//energy cost of the upgrade from each level (index level-1)
	public List<double> upgradeCosts = new List<double>();

	/// <summary>
	/// The bonus percentage: 25 means +25%.
	/// </summary>
	public double CurrentValue
	{
		get { return values[level - 1]; }
	}

	/// <summary>
	/// The energy cost of the next level, -1 at the last level.
	/// </summary>
	public double UpgradeCost
	{
		get
		{
			if (level >= values.Count || level > upgradeCosts.Count)
			{
				return -1;
			}
			return upgradeCosts[level - 1];
		}
	}

	public bool IsUpgradePossible()
	{
		return IsUnlocked && UpgradeCost >= 0 && InventoryManager.Instance.TotalEnergy >= UpgradeCost;
	}

	/// <summary>
	/// Spends the energy and raises the level by one.
	/// </summary>
	public void Upgrade()
	{
		if (!IsUpgradePossible())
		{
			return;
		}
		InventoryManager.Instance.TotalEnergy -= UpgradeCost;
		level++;
		NotificationCenter.PostNotification("artefactUpgraded", this);
	}
}
