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
	public GameObject upgradeButton;

	private Artefact artefact;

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
		upgradeButton.SetActive(showUpgradeButton && artefact.IsUnlocked);
		gameObject.SetActive(true);
	}

	public void OnUpgradeButton()
	{
		artefact.Upgrade();
		SetArtefact(artefact);
	}

	public void OnTap()
	{
		gameObject.SetActive(false);
	}
}
