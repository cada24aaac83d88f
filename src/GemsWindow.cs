using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The gem drawer of the inventory: one cell per gem kind showing its stack (a tap shows the gem's
/// tooltip) and, once fusing is unlocked, the three fuse slots with the fuse button. The cells keep
/// the places the scene gives them: the fuse slots above a row of power and a row of special gems.
/// </summary>
public class GemsWindow : MonoBehaviour
{
	public Transform powerGemsParent;
	public Transform specialGemsParent;
	public Transform fuseSlotsParent;
	public Transform fuseCenterPosition;
	public Button fuseButton;
	public Text fuseCostLabel;

	[NonSerialized]
	public GemCell[] fuseCells;

	//stack cells of each type, index level - 1
	private List<GemCell> powerCells = new List<GemCell>();
	private List<GemCell> specialCells = new List<GemCell>();

	void Awake()
	{
		fuseButton.onClick.AddListener(OnFuseButton);
		fuseButton.transform.Find("Label").GetComponent<Text>().text = Locale.GetString("FUSE");
	}

	private GemCell CreateCell(Transform parent, string name, float x)
	{
		GameObject cellObject = new GameObject(name, typeof(RectTransform), typeof(Image));
		cellObject.transform.SetParent(parent, false);
		cellObject.transform.localPosition = new Vector3(x, 0, 0);
		GemCell cell = cellObject.AddComponent<GemCell>();
		cell.touchDelegate = InventoryScreen.Instance;
		return cell;
	}

	/// <summary>
	/// Builds the three fuse slots, numbered 1 to 3.
	/// </summary>
	public void LoadGemSlots()
	{
		GetComponent<RectTransform>().sizeDelta = new Vector2(1080, 440);
		fuseSlotsParent.localPosition = new Vector3(0, 120, 0);
		fuseCenterPosition.localPosition = fuseSlotsParent.localPosition;
		fuseCells = new GemCell[3];
		for (int i = 0; i < fuseCells.Length; i++)
		{
			fuseCells[i] = CreateCell(fuseSlotsParent, "FuseSlot" + (i + 1), (i - 1) * 120);
			fuseCells[i].fuseSlotEquipped = i + 1;
		}
	}

	/// <summary>
	/// Builds one stack cell per gem kind, power and special gems in their own rows, by level.
	/// </summary>
	public void LoadGemObjects()
	{
		powerGemsParent.localPosition = new Vector3(0, -40, 0);
		specialGemsParent.localPosition = new Vector3(0, -150, 0);
		foreach (Gem gem in InventoryManager.Instance.gems)
		{
			List<GemCell> cells = gem.gemType == GemType.Power ? powerCells : specialCells;
			GemCell cell = CreateCell(gem.gemType == GemType.Power ? powerGemsParent : specialGemsParent, "Gem " + gem.ItemId, -385 + (gem.level - 1) * 110);
			cell.Gem = gem;
			cell.gameObject.AddComponent<Button>().onClick.AddListener(cell.OnTap);
			cells.Add(cell);
		}
	}

	/// <summary>
	/// The cells show the gem objects of the inventory (which are made again when the items
	/// load); fusing shows once unlocked, the fuse button works when the slots can be fused.
	/// </summary>
	void Update()
	{
		InventoryManager inventory = InventoryManager.Instance;
		for (int i = 0; i < powerCells.Count; i++)
		{
			powerCells[i].Gem = inventory.GetGem(GemType.Power, i + 1);
		}
		for (int i = 0; i < specialCells.Count; i++)
		{
			specialCells[i].Gem = inventory.GetGem(GemType.Special, i + 1);
		}
		for (int i = 0; i < fuseCells.Length; i++)
		{
			fuseCells[i].Gem = inventory.gemsForFuse[i];
		}
		bool fuseUnlocked = GameManager.Instance.IsFeatureUnlocked("fuse");
		fuseSlotsParent.gameObject.SetActive(fuseUnlocked);
		fuseButton.gameObject.SetActive(fuseUnlocked);
		bool ready = inventory.GemToFuse() != null;
		fuseButton.interactable = ready;
		fuseCostLabel.text = ready ? Locale.GetString("FREE") : string.Empty;
	}

	/// <summary>
	/// Fuses the three gems of the fuse slots into one of the next level.
	/// </summary>
	public void OnFuseButton()
	{
		if (GameManager.Instance.IsFeatureUnlocked("fuse") && InventoryManager.Instance.FuseGems() != null)
		{
			SoundManager.Instance.PlayGemFuseSound();
		}
	}

	/// <summary>
	/// The cell at this index (level - 1) among the cells of this gem type.
	/// </summary>
	public GemCell GetGemCell(GemType gemType, int index)
	{
		List<GemCell> cells = gemType == GemType.Power ? powerCells : specialCells;
		return cells[index];
	}

	public GemCell GetGemCellForGem(Gem gem)
	{
		return GetGemCell(gem.gemType, gem.level - 1);
	}

	public Vector3 GetGemPosition(Gem gem)
	{
		return GetGemCellForGem(gem).transform.position;
	}

	/// <summary>
	/// The 1-based fuse slot under the screen point, 0 when none (or while fusing is locked).
	/// </summary>
	public int IndexOfFuseGemSlotAtPoint(Vector2 screenPoint)
	{
		for (int i = 0; i < fuseCells.Length; i++)
		{
			RectTransform rect = fuseCells[i].GetComponent<RectTransform>();
			if (fuseCells[i].gameObject.activeInHierarchy && RectTransformUtility.RectangleContainsScreenPoint(rect, screenPoint, Camera.main))
			{
				return i + 1;
			}
		}
		return 0;
	}
}
