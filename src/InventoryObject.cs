using System;
using System.Collections.Generic;

/// <summary>
/// Base of every inventory item: equipment (through UpgradableObject), skills, artefacts, gems and
/// abilities. Holds the item record and the element tests.
/// </summary>
public abstract class InventoryObject
{
	public string ItemId { get; set; }

	public ItemType type;

	//1-based rarity tier
	public int tier;

	public bool IsUnlocked { get; set; }

	public bool isLegendary;

	//exclusive (paid) item
	public bool premium;

	public ElementType itemElement;
	public ElementType secondaryElement;

	//Locale keys
	public string itemName;
	public string itemDescription;

	public string iconFileName;

	//art of the equipment: the gun attachment, armor sprite or pet sprite
	public string modelName;
	//which hero skeleton holds the gun art
	public int skeletonIndex;

	public InventoryObject()
	{
	}

	/// <summary>
	/// True when this is the equipped object of its type.
	/// </summary>
	public bool IsObjectCurrent()
	{
		if (type > ItemType.Robot)
		{
			return false;
		}
		return InventoryManager.Instance.GetCurrentObjectOfType(type) == this;
	}

	/// <summary>
	/// The primary element matches the given one, and neither is None.
	/// </summary>
	public bool IsElementSynergic(ElementType element)
	{
		if (itemElement == ElementType.None || element == ElementType.None)
		{
			return false;
		}
		return itemElement == element;
	}

	/// <summary>
	/// The secondary element matches the given one, and neither is None.
	/// </summary>
	public bool IsSecondaryElementSynergic(ElementType element)
	{
		if (secondaryElement == ElementType.None || element == ElementType.None)
		{
			return false;
		}
		return secondaryElement == element;
	}

	//each element and the one it opposes, from GameDesign/Inventory/elements
	private static Dictionary<ElementType, ElementType> opposedElements;

	/// <summary>
	/// The primary element is the opposite of the given one (fire and water, light and dark, bio
	/// and mech).
	/// </summary>
	public bool IsElementOpposed(ElementType element)
	{
		if (opposedElements == null)
		{
			opposedElements = new Dictionary<ElementType, ElementType>();
			foreach (CSVData row in CSVLoader.LoadMultiple("GameDesign/Inventory/elements"))
			{
				opposedElements[(ElementType)Enum.Parse(typeof(ElementType), row["element"])] = (ElementType)Enum.Parse(typeof(ElementType), row["opposed"]);
			}
		}
		ElementType opposed;
		return opposedElements.TryGetValue(itemElement, out opposed) && opposed == element;
	}

	/// <summary>
	/// Collecting a locked item unlocks it.
	/// </summary>
	public virtual void Collect()
	{
		if (!IsUnlocked)
		{
			IsUnlocked = true;
			NotificationCenter.PostNotification("objectUnlocked", this);
		}
	}

	/// <summary>
	/// Puts the item back in its first state: locked.
	/// </summary>
	public virtual void ResetObjectStatus()
	{
		IsUnlocked = false;
	}
}
