using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A scrolling inventory list. Its entries are ordered by the sorter, and may be restricted to a
/// list of item ids (challenge mode).
/// </summary>
public class InventoryScrollView : MonoBehaviour
{
	public ScrollRect scrollRect;
	public RectTransform content;

	public InventoryScrollViewSorter sorter = new InventoryScrollViewSorter();

	private InventoryEntry[] entries = new InventoryEntry[0];

	/// <summary>
	/// Replaces the entries with these, placed under the list content.
	/// </summary>
	public void InitWithEntries(InventoryEntry[] newEntries)
	{
		foreach (InventoryEntry entry in entries)
		{
			Destroy(entry.gameObject);
		}
		entries = newEntries;
		foreach (InventoryEntry entry in entries)
		{
			entry.transform.SetParent(content, false);
		}
	}

	public MonoBehaviour[] GetInventoryEntries()
	{
		return entries.ToArray<MonoBehaviour>();
	}

	//height of an entry row, and where the last row sits (above the gems window)
	private const float rowHeight = 200;
	private const float lastRowY = 600;

	/// <summary>
	/// Sorts the entries with the sorter and lays them out in that order, one row each from the
	/// top.
	/// </summary>
	public void CheckItemPositioningForItems()
	{
		List<InventoryEntry> sorted = entries.OrderBy(entry => entry, sorter).ToList();
		for (int i = 0; i < sorted.Count; i++)
		{
			sorted[i].transform.SetSiblingIndex(i);
			sorted[i].transform.localPosition = new Vector3(0, lastRowY + (sorted.Count - 1 - i) * rowHeight, 0);
		}
	}

	public void CycleSorting()
	{
		sorter.CycleCompareMode();
		CheckItemPositioningForItems();
	}

	/// <summary>
	/// Scrolls back to the top.
	/// </summary>
	public void ResetPosition()
	{
		scrollRect.verticalNormalizedPosition = 1;
	}

	/// <summary>
	/// Shows only the entries of the listed items.
	/// </summary>
	public void RestrictToItemList(List<InventoryObject> items)
	{
		foreach (InventoryEntry entry in entries)
		{
			InventoryEntryEquipment equipment = entry as InventoryEntryEquipment;
			InventoryEntryArtefact artefact = entry as InventoryEntryArtefact;
			InventoryObject item = equipment != null ? (InventoryObject)equipment.targetObject : artefact.artefact;
			entry.gameObject.SetActive(items.Contains(item));
		}
	}

	public void RemoveItemListRestriction()
	{
		foreach (InventoryEntry entry in entries)
		{
			entry.gameObject.SetActive(true);
		}
	}
}
