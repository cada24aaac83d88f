using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A gem shown in a cell: a stack of the gems window, an item's gem slot (equippedOnObject set, the
/// slot being the cell's sibling index) or a fuse slot (fuseSlotEquipped, 1-based). Drags are passed
/// to the touch delegate; a tap on a stack shows the gem's tooltip.
/// </summary>
public class GemCell : MonoBehaviour
{
	public Gem Gem;

	public UpgradableObject equippedOnObject;

	//1-based fuse slot, 0 when not a fuse slot
	public int fuseSlotEquipped;

	public GemTouchDelegate touchDelegate;

	public Text countLabel;

	private Gem shownGem;

	void Update()
	{
		if (Gem != shownGem)
		{
			shownGem = Gem;
			Image image = GetComponent<Image>();
			if (image != null)
			{
				image.sprite = Gem != null ? GraphicsManager.Instance.GetGemSprite(Gem.gemType, Gem.level) : null;
			}
		}
		// Stacks show how many gems are left; slots show none.
		bool isStack = Gem != null && equippedOnObject == null && fuseSlotEquipped <= 0;
		countLabel.text = isStack ? Gem.stackSize.ToString() : string.Empty;
	}

	/// <summary>
	/// A tap on a stack of the gems window shows (or hides) the tooltip of its gem.
	/// </summary>
	public void OnTap()
	{
		if (Gem != null && equippedOnObject == null && fuseSlotEquipped <= 0)
		{
			InventoryScreen.Instance.gemTooltip.ShowForGem(Gem, transform.position);
		}
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		if (touchDelegate != null)
		{
			touchDelegate.OnBeginDrag(eventData, this);
		}
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (touchDelegate != null)
		{
			touchDelegate.OnDrag(eventData, this);
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if (touchDelegate != null)
		{
			touchDelegate.OnEndDrag(eventData, this);
		}
	}
}
