using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel describing an artefact: name, effect and current bonus, with its upgrade button.
/// </summary>
public class ArtefactDetails : MonoBehaviour
{
	public Text nameLabel;
	public Text descriptionLabel;
	public Text valueLabel;
	public Button upgradeButton;

	private Artefact artefact;

	/// <summary>
	/// The scene's wiring: the upgrade button, and the panel itself, whose tap closes it.
	/// </summary>
	void Awake()
	{
		upgradeButton.onClick.AddListener(OnUpgradeButton);
		upgradeButton.transform.Find("Label").GetComponent<Text>().text = Locale.GetString("LEVELUP");
		gameObject.AddComponent<Button>().onClick.AddListener(OnTap);
	}

	public void SetArtefact(Artefact artefact)
	{
		this.artefact = artefact;
		nameLabel.text = Locale.GetString(artefact.itemName).ToUpper();
		descriptionLabel.text = Locale.GetString(artefact.itemDescription, CommonUtils.FormatNumber(artefact.CurrentValue));
		valueLabel.text = string.Format("+{0}%", CommonUtils.FormatNumber(artefact.CurrentValue));
	}

	/// <summary>
	/// Shows the panel; the upgrade button only when asked and the artefact is unlocked.
	/// </summary>
	public void Show(bool showUpgradeButton)
	{
		upgradeButton.gameObject.SetActive(showUpgradeButton && artefact.IsUnlocked);
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Spends the energy of the next level; without enough energy only the error sound plays.
	/// </summary>
	public void OnUpgradeButton()
	{
		if (!artefact.IsUpgradePossible())
		{
			SoundManager.Instance.PlayInterfaceErrorSound();
			return;
		}
		artefact.Upgrade();
		SoundManager.Instance.PlayLevelUpSound();
		SetArtefact(artefact);
	}

	public void OnTap()
	{
		gameObject.SetActive(false);
	}
}
