using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One reward shown in the open chest screen (prefab): its icon and its name with the amount.
/// </summary>
public class ChestBonusObject : BonusGraphicalObject
{
	public Text label;
	public RectTransform iconRoot;

	public void SetBonusObject(BonusObject chestItem)
	{
		bonusObject = chestItem;
		label.text = CommonUtils.GetBonusObjectNameLocalized(chestItem, true).ToUpper();
		GraphicsManager.Instance.GetBonusSpriteForType(chestItem.bonusType, chestItem.inventoryItemId, iconRoot, true);
	}
}
