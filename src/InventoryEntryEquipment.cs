using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An entry of the weapon, armor or robot list: name, level, upgrade cost and the item's three gem
/// slots. Tapping it opens the item panel.
/// </summary>
public class InventoryEntryEquipment : InventoryEntry
{
	public UpgradableObject targetObject;

	public Text nameLabel;
	public Text levelLabel;
	public Text upgradeCostLabel;
	public Transform gemSlotsParent;

	private GemCell[] gemSlots;

	/// <summary>
	/// Shows the item, and builds the gem slot cells the first time. A slot cell's sibling index is
	/// its slot.
	/// </summary>
	public void SetGameObject(UpgradableObject obj)
	{
		targetObject = obj;
		if (gemSlots == null)
		{
			gemSlots = new GemCell[3];
			for (int i = 0; i < gemSlots.Length; i++)
			{
				GameObject cellObject = new GameObject("GemSlot" + i, typeof(RectTransform), typeof(Image));
				cellObject.transform.SetParent(gemSlotsParent, false);
				gemSlots[i] = cellObject.AddComponent<GemCell>();
				gemSlots[i].touchDelegate = InventoryScreen.Instance;
			}
		}
		foreach (GemCell cell in gemSlots)
		{
			cell.equippedOnObject = obj;
		}
		Refresh();
	}

	void Update()
	{
		if (targetObject != null)
		{
			Refresh();
		}
	}

	private void Refresh()
	{
		nameLabel.text = Locale.GetString(targetObject.itemName).ToUpper();
		levelLabel.text = Locale.GetString("LEVEL_SHORT", targetObject.currentLevel);
		if (!targetObject.IsUnlocked)
		{
			upgradeCostLabel.text = string.Empty;
		}
		else if (targetObject.upgradeCost >= 0)
		{
			upgradeCostLabel.text = CommonUtils.FormatNumber(targetObject.upgradeCost, true);
		}
		else
		{
			upgradeCostLabel.text = Locale.GetString("MAX_LEVEL");
		}
		for (int i = 0; i < gemSlots.Length; i++)
		{
			gemSlots[i].Gem = targetObject.gems[i];
		}
	}

	public override bool IsUnlocked()
	{
		return targetObject.IsUnlocked;
	}

	public Vector3 getFirstGemPosition()
	{
		return gemSlots[0].transform.position;
	}

	/// <summary>
	/// The gem slot under the screen point, -1 when none, or when the item is locked or hidden.
	/// </summary>
	public int IndexOfGemSlotAtPoint(Vector2 screenPoint)
	{
		if (!targetObject.IsUnlocked || !gameObject.activeInHierarchy)
		{
			return -1;
		}
		for (int i = 0; i < gemSlots.Length; i++)
		{
			RectTransform rect = gemSlots[i].GetComponent<RectTransform>();
			if (RectTransformUtility.RectangleContainsScreenPoint(rect, screenPoint, Camera.main))
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Stronger items first.
	/// </summary>
	public int CompareTo(InventoryEntryEquipment other)
	{
		return other.targetObject.GetCurrentPowerValue().CompareTo(targetObject.GetCurrentPowerValue());
	}

	public void OnTap()
	{
		GameplayScene.Instance.objectDetailsWindow.SetTargetObject(targetObject);
		GameplayScene.Instance.objectDetailsWindow.Show(true);
	}

	public void OnEquipButton()
	{
		targetObject.Equip();
	}

	public void OnUpgradeButton()
	{
		targetObject.Upgrade();
	}
}
