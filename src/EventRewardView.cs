/*
 * Fills one reward slot with either a bonus icon plus its name and multiplier, an item icon plus
 * its description, or an event badge drawn over a placeholder. The icons come from
 * GraphicsManager, which adds the sprite under the given transform. A child named "BonusSprite" is
 * then moved to the front of the child list so it draws behind the rest. The labels are optional:
 * each one is used only when assigned, and both are hidden when showLabel is false.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventRewardView : MonoBehaviour {
	public RectTransform container;
	public Text label;
	public Text numberLabel;

	public void Set(BonusObject bObj, bool showLabel = true) {
		// Only the first child of the container is removed before the new sprite is added.
		if (container.transform.childCount > 0) {
			Destroy(container.transform.GetChild(0).gameObject);
		}
		GraphicsManager.Instance.GetBonusSpriteForType(bObj.bonusType, bObj.inventoryItemId, container, false);

		var bgTransform = transform.Find("BonusSprite");
		if (bgTransform != null) {
			// Also reorder the bg image if available
			bgTransform.SetAsFirstSibling();
		}

		if (label != null) {
			// Add item description
			if (showLabel) {
				label.gameObject.SetActive(true);
				// The second argument is true only when this view has no separate number label.
				label.text = CommonUtils.GetBonusObjectNameLocalized(bObj, numberLabel == null).ToUpper();
			} else {
				label.gameObject.SetActive(false);
			}
		}

		if (numberLabel != null) {
			if (showLabel) {
				numberLabel.gameObject.SetActive(true);
				int number = (int)bObj.bonusNumber;
				// For these two types the number is a power of two: a bonusNumber of 3 shows "8X".
				// Other types show the number itself, so 5 shows "5X".
				if (bObj.bonusType == BonusType.DoubleDamage || bObj.bonusType == BonusType.DoubleLife) {
					number = (int)System.Math.Pow(2, number);
				}
				numberLabel.text = string.Format("{0}X", number);
			} else {
				numberLabel.gameObject.SetActive(false);
			}
		}
	}

	public void SetItem(string itemId, bool showLabel = true) {
		// The sprite goes under this view's own RectTransform rather than the container, and no
		// previous child is removed first.
		GraphicsManager.Instance.GetBonusSpriteForType(BonusType.Object, itemId, GetComponent<RectTransform>(), false);
		// Also reorder the bg image if available
		var bgTransform = transform.Find("BonusSprite");
		if (bgTransform != null) {
			// Also reorder the bg image if available
			bgTransform.SetAsFirstSibling();
		}

		if (label != null) {
			// Add item description
			if (showLabel) {
				label.gameObject.SetActive(true);
				string message = CommonUtils.GetBonusObjectDescription(BonusType.Object, 0, itemId);
				label.text = message;
			} else {
				label.gameObject.SetActive(false);
			}
		}
	}

	public void Set(EventBadge badge) {
		// The placeholder takes the container's size, and the badge is added as its child at the
		// same size, so it covers the placeholder exactly.
		var bgObj = new GameObject("Placeholder");
		var bgImage = bgObj.AddComponent<Image>();
		bgImage.sprite = GraphicsManager.Instance.GetEventBadge(EventBadge.Placeholder);
		bgImage.rectTransform.sizeDelta = container.sizeDelta;
		bgObj.transform.SetParent(container, false);

		var badgeObj = new GameObject("Badge");
		var badgeImage = badgeObj.AddComponent<Image>();
		badgeImage.sprite = GraphicsManager.Instance.GetEventBadge(badge);
		badgeImage.rectTransform.sizeDelta = bgImage.rectTransform.sizeDelta;
		badgeObj.transform.SetParent(bgImage.rectTransform, false);
	}
}
