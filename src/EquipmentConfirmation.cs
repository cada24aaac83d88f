using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks before buying an item (equipment or artefact) for credits.
/// </summary>
public class EquipmentConfirmation : ConfirmationWindow
{
	public Text price;

	public void ShowForItem(string itemId, double price, Action<bool> handler)
	{
		InventoryObject item = InventoryManager.Instance.GetInventoryItem(itemId);
		textTitle.text = Locale.GetString(item.itemName).ToUpper();
		this.price.text = price.ToString("F0");
		this.price.color = InventoryManager.Instance.totalCredits < price ? CommonUtils.ColorNoCredits : CommonUtils.ColorEnoughCredits;
		ShowWithDelegate(handler);
	}
}
