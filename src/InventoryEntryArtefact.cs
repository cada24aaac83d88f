using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An entry of the artefact list: name, bonus and the energy cost of the next level. Tapping it
/// opens the artefact panel.
/// </summary>
public class InventoryEntryArtefact : InventoryEntry
{
	public Artefact artefact;

	public Text nameLabel;
	public Text valueLabel;
	public Text upgradeEnergyCost;

	/// <summary>
	/// The scene's wiring: the entry is the button that opens the artefact panel.
	/// </summary>
	void Awake()
	{
		gameObject.AddComponent<Button>().onClick.AddListener(OnTap);
	}

	public void SetArtefact(Artefact artefact)
	{
		this.artefact = artefact;
		name = artefact.ItemId;
		Refresh();
	}

	void Update()
	{
		if (artefact != null)
		{
			Refresh();
		}
	}

	private void Refresh()
	{
		nameLabel.text = Locale.GetString(artefact.itemName).ToUpper();
		valueLabel.text = string.Format("+{0}%", CommonUtils.FormatNumber(artefact.CurrentValue));
		if (!artefact.IsUnlocked)
		{
			upgradeEnergyCost.text = string.Empty;
		}
		else if (artefact.UpgradeCost >= 0)
		{
			upgradeEnergyCost.text = CommonUtils.FormatNumber(artefact.UpgradeCost, true);
		}
		else
		{
			upgradeEnergyCost.text = Locale.GetString("MAX_LEVEL");
		}
	}

	public override bool IsUnlocked()
	{
		return artefact.IsUnlocked;
	}

	/// <summary>
	/// Higher tiers first.
	/// </summary>
	public int CompareTo(InventoryEntryArtefact other)
	{
		return other.artefact.tier.CompareTo(artefact.tier);
	}

	public void OnTap()
	{
		SoundManager.Instance.PlayInterfaceTapSound();
		GameplayScene.Instance.artefactDetailsWindow.SetArtefact(artefact);
		GameplayScene.Instance.artefactDetailsWindow.Show(true);
	}
}
