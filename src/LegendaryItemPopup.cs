using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup showing the legendary item found in a chest, over the chest screen.
/// </summary>
public class LegendaryItemPopup : MonoBehaviour
{
	public Text title;
	public Text itemName;
	public RectTransform iconRoot;

	public static LegendaryItemPopup Spawn(UpgradableObject legendaryObject)
	{
		LegendaryItemPopup popup = Instantiate(Resources.Load<LegendaryItemPopup>("Hud/LegendaryItemPopup"), GameplayScene.Instance.uiRoot, false);
		popup.transform.SetAsLastSibling();
		popup.title.text = Locale.GetString("LEGENDARY_ITEM_FOUND").ToUpper();
		popup.itemName.text = Locale.GetString(legendaryObject.itemName).ToUpper();
		GraphicsManager.Instance.GetBonusSpriteForType(BonusType.LegendaryObject, legendaryObject.ItemId, popup.iconRoot, true);
		return popup;
	}
}
