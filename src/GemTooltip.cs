using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tooltip shown for a gem of the gems window: the gem kind, its level and bonus, and the quick
/// fuse button (shown once fusing is unlocked and three gems of the kind are in hand).
/// </summary>
public class GemTooltip : MonoBehaviour
{
	public Text nameLabel;
	public Text valueLabel;
	public Button quickFuseButton;

	//the gem the tooltip describes
	public Gem gem;

	void Awake()
	{
		quickFuseButton.onClick.AddListener(OnQuickFuseButton);
		quickFuseButton.transform.Find("Label").GetComponent<Text>().text = Locale.GetString("QUICK_FUSE");
	}

	/// <summary>
	/// Shows the tooltip of the gem at the point; for the gem already shown it hides instead.
	/// </summary>
	public void ShowForGem(Gem gem, Vector3 position)
	{
		if (IsShownForGem(gem))
		{
			Hide();
			return;
		}
		this.gem = gem;
		transform.position = position;
		gameObject.SetActive(true);
		Update();
	}

	/// <summary>
	/// The tooltip belongs to the gems window: it hides when the window closes.
	/// </summary>
	void Update()
	{
		if (!InventoryScreen.Instance.gemsWindow.gameObject.activeInHierarchy)
		{
			Hide();
			return;
		}
		if (gem == null)
		{
			return;
		}
		nameLabel.text = string.Format("{0} {1}", Locale.GetString(gem.itemName), Locale.GetString("LEVEL_SHORT", gem.level));
		// Gem values are fractions: 0.1 shows +10%.
		valueLabel.text = string.Format("+{0}%", CommonUtils.FormatNumber(gem.GetValueForItemType(ItemType.Weapon) * 100));
		quickFuseButton.gameObject.SetActive(GameManager.Instance.IsFeatureUnlocked("fuse") && gem.stackSize >= 3
			&& InventoryManager.Instance.GetGem(gem.gemType, gem.level + 1) != null);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public bool IsShownForGem(Gem gem)
	{
		return gameObject.activeInHierarchy && this.gem == gem;
	}

	/// <summary>
	/// Fuses all the gems in hand of the tooltip's kind, three by three.
	/// </summary>
	public void OnQuickFuseButton()
	{
		if (gem != null && GameManager.Instance.IsFeatureUnlocked("fuse") && InventoryManager.Instance.QuickFuse(gem) > 0)
		{
			SoundManager.Instance.PlayGemQuickFuseSound();
		}
	}
}
