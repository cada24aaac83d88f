using System.Collections.Generic;

/// <summary>
/// A gem kind: one shared object per type and level, whose stackSize counts the gems of that kind
/// in hand. Slots and fuse slots hold references to it. Its id is "type:level", "0:1" being the
/// level 1 power gem.
/// </summary>
public class Gem : InventoryObject
{
	public GemType gemType;

	public int level;

	//unequipped gems of this kind
	public int stackSize;

	//bonus given to each item type, a fraction (0.1 = +10%)
	public Dictionary<ItemType, double> valuesForItemType = new Dictionary<ItemType, double>();

	public Gem(GemType gemType, int level)
	{
		type = ItemType.Gem;
		this.gemType = gemType;
		this.level = level;
		ItemId = string.Format("{0}:{1}", (int)gemType, level);
	}

	/// <summary>
	/// How many gems of this kind sit in the equipped slots of the items.
	/// </summary>
	public int equippedGemsNumber
	{
		get
		{
			int count = 0;
			foreach (UpgradableObject obj in InventoryManager.Instance.allUpgradableObjectsArray)
			{
				foreach (Gem gem in obj.gems)
				{
					if (gem == this)
					{
						count++;
					}
				}
			}
			return count;
		}
	}

	public double GetValueForItemType(ItemType itemType)
	{
		double value;
		if (valuesForItemType.TryGetValue(itemType, out value))
		{
			return value;
		}
		return 0;
	}

	/// <summary>
	/// A collected gem goes on its stack.
	/// </summary>
	public override void Collect()
	{
		IsUnlocked = true;
		stackSize += 1;
	}
}
