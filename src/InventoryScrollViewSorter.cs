using UnityEngine;
using System.Collections;

using System.Collections.Generic;

/// <summary>
/// Sorter class for <see cref="InventoryEntry"/>s.
/// Usually used with <c>InventoryManager.inventory</c>
/// </summary>
public class InventoryScrollViewSorter : IComparer<InventoryEntry>
{
	/// <summary>
	/// Sort modes for sorting inventory entries.
	/// </summary>
	public enum SortMode
	{
		Power = 0,
		Cost,
		Element,
		Rarity,
		/// <summary>
		/// Count is not a sort mode; it marks the number of real modes, so new modes must go before
		/// it or CycleCompareMode will never reach them.
		/// </summary>
		Count
	}

	public InventoryScrollViewSorter.SortMode sortMode;

	/// <summary>
	/// Cycles to the next sort mode for sorting inventory entries.
	/// </summary>
	public void CycleCompareMode()
	{
		// Loop the enum back to the top if we go off the end of SortMode
		sortMode = (InventoryScrollViewSorter.SortMode)((((int)sortMode) + 1) % ((int)InventoryScrollViewSorter.SortMode.Count));
	}

	/// <summary>
	/// Comparer for combined artifact and equipment entries.
	/// </summary>
	public int Compare(InventoryEntry x, InventoryEntry y)
	{
		// Bail out if we're sent different kinds of entries
		if (x.GetType() != y.GetType())
		{
			// Entries from a mixed list always throw here, so each list sorted with this comparer
			// must hold only one entry type.
			throw new System.Exception("Different types in comparer.");
		}

		// Unlocked stuff always comes first
		if (x.IsUnlocked() && !y.IsUnlocked())
		{
			// Lock state outranks every sort mode, so a locked entry never sorts ahead of an
			// unlocked one whatever the mode.
			return -1;
		}
		else if (!x.IsUnlocked() && y.IsUnlocked())
		{
			return 1;
		}

		// Artifacts have a single entry that just sorts artifacts
		// in terms of rarity. They don't deal with the various modes
		// that equipment do.
		if (x is InventoryEntryArtefact)
		{
			InventoryEntryArtefact xArtifact = x as InventoryEntryArtefact;
			InventoryEntryArtefact yArtifact = y as InventoryEntryArtefact;

			// Artifacts ignore sortMode entirely, so cycling the mode leaves their order
			// unchanged.
			return xArtifact.CompareTo(yArtifact);
		}

		// Most of what we see in normal usage will be this
		InventoryEntryEquipment xEntry = x as InventoryEntryEquipment;
		InventoryEntryEquipment yEntry = y as InventoryEntryEquipment;

		// Pass it off to the appropriate sorting function
		switch(sortMode)
		{
			case InventoryScrollViewSorter.SortMode.Power:
				return CompareByPower(xEntry, yEntry);
			case InventoryScrollViewSorter.SortMode.Cost:
				return CompareByCost(xEntry, yEntry);
			case InventoryScrollViewSorter.SortMode.Element:
				return CompareByElement(xEntry, yEntry);
			case InventoryScrollViewSorter.SortMode.Rarity:
				return CompareByRarity(xEntry, yEntry);
			default:
				Debug.LogWarning("Unhandled sort mode: " + sortMode);
				return 0;
		}
	}

	/// <summary>
	/// Compares the <see cref="InventoryEntryEquipment"/>'s by their current upgrade level.
	/// <returns>The result of comparing <c>x1</c> to <c>x2</c>.</returns>
	/// </summary>
	private int CompareByPower(InventoryEntryEquipment x1, InventoryEntryEquipment x2)
	{
		return x1.CompareTo(x2);
	}

	/// <summary>
	/// Function for comparing inventory entries by their price. 
	/// Compares <see cref="InventoryEntryEquipment"/>'s by comparing their upgrade costs.
	/// If the costs match exactly, it falls back on comparing power.
	/// <returns><c>-1</c> if <c>x1's</c> upgrade cost is less than <c>x2's</c>, <c>1</c> if <c>x1's</c> upgrade cost is greater than <c>x2's</c> and <c>0</c> if their costs are equal.</returns>
	/// </summary>
	private int CompareByCost(InventoryEntryEquipment x1, InventoryEntryEquipment x2)
	{
		// Special case for hero expanders, which we want to keep at the end of the list
		double x1Cost = x1.targetObject.upgradeCost;
		double x2Cost = x2.targetObject.upgradeCost;

		// An upgrade cost of -1 sinks below any positive cost; without these checks a plain
		// numeric compare would put -1 first. A cost of 0 is not covered here and sorts ahead of
		// positive costs.
		if(x1Cost == -1 && x2Cost > 0)
		{
			return 1;
		}

		if(x1Cost > 0 && x2Cost == -1)
		{
			return -1;
		}

		// First try comparing by upgrade cost
		int result = x1.targetObject.upgradeCost.CompareTo(x2.targetObject.upgradeCost);

		// If that fails, compare by power
		if(result == 0)
		{
			// Ties fall back to power so that entries with equal cost still keep a stable,
			// meaningful order.
			return CompareByPower(x1, x2);
		}

		return result;
	}

	/// <summary>
	/// Function for comparing inventory entries by their <see cref="ElementType"/>.
	/// Compares <see cref="InventoryEntryEquipment"/>'s ElementType properties.
	/// If the ElementType's match exactly, it falls back on comparing rarity.
	/// <returns><c>-1</c> if <c>x1's</c> ElementType is less than <c>x2's</c>, <c>1</c> if <c>x1's</c> ElementType is greater than <c>x2's</c> and <c>0</c> if their element types are equal.</returns>
	/// </summary>
	private int CompareByElement(InventoryEntryEquipment x1, InventoryEntryEquipment x2)
	{
		// This compares the enum's underlying values, so the order follows the declaration order
		// of the element type, not the names.
		int result = x1.targetObject.itemElement.CompareTo(x2.targetObject.itemElement);

		// If that fails, compare by rarity
		if(result == 0)
		{
			return CompareByRarity(x1, x2);
		}

		return result;
	}

	/// <summary>
	/// Function for comparing inventory entries by their rarity. 
	/// Compares <see cref="InventoryEntryEquipment"/>'s by comparing their tiers and legendary status.
	/// If these statuses are exactly equal, it falls back on comparing power.
	/// <returns><c>-1</c> if <c>x1's</c> rarity is less than <c>x2's</c>, <c>1</c> if <c>x1's</c> rarity is greater than <c>x2's</c> and <c>0</c> if their rarities are equal.</returns>
	/// </summary>
	private int CompareByRarity(InventoryEntryEquipment x1, InventoryEntryEquipment x2)
	{
		// Compare by tier
		int result = x2.targetObject.tier.CompareTo(x1.targetObject.tier);

		if(result != 0)
		{
			return result;
		}

		// Compare by legendary status
		result = x2.targetObject.isLegendary.CompareTo(x1.targetObject.isLegendary);

		if(result != 0)
		{
			return result;
		}

		// If that fails, compare by power
		return CompareByPower(x1, x2);
	}

	/// <summary>
	/// Gets the string that identifies the current <see cref="SortMode"/> for a sorter.
	/// <returns>Label that shows up on the sorter UI.</returns>
	/// </summary>
	public string GetSorterLabel()
	{
		string sortMessage = null;
		switch(sortMode)
		{
			case InventoryScrollViewSorter.SortMode.Power:
				sortMessage = "POWER";
				break;
			case InventoryScrollViewSorter.SortMode.Cost:
				sortMessage = "COST";
				break;
			case InventoryScrollViewSorter.SortMode.Element:
				sortMessage = "ELEMENT";
				break;
			case InventoryScrollViewSorter.SortMode.Rarity:
				sortMessage = "RARITY";
				break;
			default:
				// This text is only reached for a value outside the four real modes, such as
				// Count; it goes through Locale like the others.
				sortMessage = "BABY J";
				break;
		}

		// The mode name is localised first and then passed into the SORTED_BY string, and the
		// whole result is upper-cased.
		return Locale.GetString("SORTED_BY", Locale.GetString(sortMessage)).ToUpper();
	}

	/// <summary>
	/// Gets the appropriate icon for the current <see cref="SortMode"/> for a sorter.
	/// <returns>Sprite that shows up on the sorter UI.</returns>
	/// </summary>
	public Sprite GetSprite()
	{
		switch(sortMode)
		{
			case InventoryScrollViewSorter.SortMode.Power:
				return GraphicsManager.Instance.GetSkillSprite("icon_critChance", false);
			case InventoryScrollViewSorter.SortMode.Cost:
				return GraphicsManager.Instance.GetSkillSprite("icon_pocketMoney", false);
			case InventoryScrollViewSorter.SortMode.Element:
				return GraphicsManager.Instance.GetSkillSprite("icon_setBonus", false);
			case InventoryScrollViewSorter.SortMode.Rarity:
				return GraphicsManager.Instance.GetSkillSprite("icon_gem", false);
			default:
				return GraphicsManager.Instance.GetEventBadge(EventBadge.Purple);
		}
	}
}
