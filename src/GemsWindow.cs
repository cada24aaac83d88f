using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The gem drawer of the inventory: one cell per gem kind showing its stack, and the three fuse
/// slots.
/// </summary>
public class GemsWindow : MonoBehaviour
{
	public Transform powerGemsParent;
	public Transform specialGemsParent;
	public Transform fuseSlotsParent;
	public Transform fuseCenterPosition;
	public Text fuseCostLabel;

	[NonSerialized]
	public GemCell[] fuseCells;

	private List<GemCell> powerCells = new List<GemCell>();
	private List<GemCell> specialCells = new List<GemCell>();

	private GemCell CreateCell(Transform parent)
	{
		GameObject cellObject = new GameObject("GemCell", typeof(RectTransform), typeof(Image));
		cellObject.transform.SetParent(parent, false);
		GemCell cell = cellObject.AddComponent<GemCell>();
		cell.touchDelegate = InventoryScreen.Instance;
		return cell;
	}

	/// <summary>
	/// Builds the three fuse slots, numbered 1 to 3.
	/// </summary>
	public void LoadGemSlots()
	{
		fuseCells = new GemCell[3];
		for (int i = 0; i < fuseCells.Length; i++)
		{
			fuseCells[i] = CreateCell(fuseSlotsParent);
			fuseCells[i].fuseSlotEquipped = i + 1;
		}
	}

	/// <summary>
	/// Builds one stack cell per gem kind, power and special gems in their own rows.
	/// </summary>
	public void LoadGemObjects()
	{
		foreach (Gem gem in InventoryManager.Instance.gems)
		{
			List<GemCell> cells = gem.gemType == GemType.Power ? powerCells : specialCells;
			GemCell cell = CreateCell(gem.gemType == GemType.Power ? powerGemsParent : specialGemsParent);
			cell.Gem = gem;
			cells.Add(cell);
		}
	}

	void Update()
	{
		for (int i = 0; i < fuseCells.Length; i++)
		{
			fuseCells[i].Gem = InventoryManager.Instance.gemsForFuse[i];
		}
	}

	/// <summary>
	/// The cell at this index among the cells of this gem type.
	/// </summary>
	public GemCell GetGemCell(GemType gemType, int index)
	{
		List<GemCell> cells = gemType == GemType.Power ? powerCells : specialCells;
		return cells[index];
	}

	public GemCell GetGemCellForGem(Gem gem)
	{
		List<GemCell> cells = gem.gemType == GemType.Power ? powerCells : specialCells;
		return cells.Find(cell => cell.Gem == gem);
	}

	public Vector3 GetGemPosition(Gem gem)
	{
		return GetGemCellForGem(gem).transform.position;
	}

	/// <summary>
	/// The 1-based fuse slot under the screen point, 0 when none.
	/// </summary>
	public int IndexOfFuseGemSlotAtPoint(Vector2 screenPoint)
	{
		for (int i = 0; i < fuseCells.Length; i++)
		{
			RectTransform rect = fuseCells[i].GetComponent<RectTransform>();
			if (RectTransformUtility.RectangleContainsScreenPoint(rect, screenPoint, Camera.main))
			{
				return i + 1;
			}
		}
		return 0;
	}
}
