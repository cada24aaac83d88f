using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tooltip describing a blessing: rarity, effect and whether it is global.
/// </summary>
public class BlessingDescription : MonoBehaviour
{
	public Text rarity;
	public Text effect;
	public Text onEquipped;
	public Image background;

	public void Populate(Blessing blessing)
	{
		rarity.text = Blessing.GetRarityString(blessing.type);
		effect.text = blessing.GetShortDescription();
		onEquipped.text = Locale.GetString(blessing.data.permanent ? "GLOBAL" : "EQUIPPED_MARKER");
	}

	/// <summary>
	/// Flips the background horizontally, for a tooltip shown on the right side of the screen.
	/// </summary>
	public void SetMirror(bool mirror)
	{
		background.transform.localScale = new Vector3(mirror ? -1 : 1, 1, 1);
	}
}
