using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An entry of the weapon, armor or robot list: name, level, power (damage or life), upgrade cost,
/// whether it is equipped, and the item's three gem slots. Tapping the entry equips the item; tapping its upgrade cost
/// opens the item panel.
/// </summary>
public class InventoryEntryEquipment : InventoryEntry
{
	public UpgradableObject targetObject;

	public Text nameLabel;
	public Text levelLabel;
	public Text powerLabel;
	public Text upgradeCostLabel;
	public Text equippedLabel;
	public Transform gemSlotsParent;

	private GemCell[] gemSlots;

	/// <summary>
	/// The scene's wiring: the entry is the equip button, its cost label the details button.
	/// </summary>
	void Awake()
	{
		gameObject.AddComponent<Button>().onClick.AddListener(OnEquipButton);
		upgradeCostLabel.gameObject.AddComponent<Button>().onClick.AddListener(OnTap);
	}

	/// <summary>
	/// Shows the item, and builds the gem slot cells the first time, side by side. A slot cell's
	/// sibling index is its slot.
	/// </summary>
	public void SetGameObject(UpgradableObject obj)
	{
		targetObject = obj;
		name = obj.ItemId;
		if (gemSlots == null)
		{
			gemSlots = new GemCell[3];
			for (int i = 0; i < gemSlots.Length; i++)
			{
				GameObject cellObject = new GameObject("GemSlot" + i, typeof(RectTransform), typeof(Image));
				cellObject.transform.SetParent(gemSlotsParent, false);
				cellObject.transform.localPosition = new Vector3(100 + i * 110, 0, 0);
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

	/// <summary>
	/// The skill points that the item's upgrades earned are collected while its entry shows.
	/// </summary>
	void Update()
	{
		if (targetObject == null)
		{
			return;
		}
		if (targetObject.skillPointsToCollect > 0)
		{
			targetObject.CollectSkillPoints();
			InventoryScreen.Instance.updateTabNotificationsPending = true;
		}
		Refresh();
	}

	private void Refresh()
	{
		nameLabel.text = Locale.GetString(targetObject.itemName).ToUpper();
		levelLabel.text = Locale.GetString("LEVEL_SHORT", targetObject.currentLevel);
		powerLabel.text = string.Format("{0} {1}", Locale.GetString(targetObject.type == ItemType.Armor ? "LIFE_SHORT" : "DAMAGE_SHORT"), CommonUtils.FormatNumber(targetObject.GetCurrentPowerValue(), true));
		equippedLabel.text = targetObject.IsObjectCurrent() ? Locale.GetString("EQUIPPED_MARKER") : string.Empty;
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

	/// <summary>
	/// Opens the item panel, with its upgrade button for an unlocked item.
	/// </summary>
	public void OnTap()
	{
		SoundManager.Instance.PlayInterfaceTapSound();
		GameplayScene.Instance.objectDetailsWindow.SetTargetObject(targetObject);
		GameplayScene.Instance.objectDetailsWindow.Show(targetObject.IsUnlocked);
	}

	/// <summary>
	/// Equips the item (a locked one stays as it is).
	/// </summary>
	public void OnEquipButton()
	{
		SoundManager.Instance.PlayInterfaceTapSound();
		targetObject.Equip();
	}
}
