using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD's stage caption: the level shown to the player, or for a few seconds a message over it
/// (the stage failed).
/// </summary>
public class LevelText : MonoBehaviour
{
	public Text label;

	private float messageTimeLeft;

	/// <summary>
	/// Shows a message (a locale key) in place of the level for some seconds.
	/// </summary>
	public void ShowMessage(string messageKey, float seconds)
	{
		label.text = Locale.GetString(messageKey);
		messageTimeLeft = seconds;
	}

	/// <summary>
	/// Ends a message at once; the caption shows the level again.
	/// </summary>
	public void StopAnimation()
	{
		messageTimeLeft = 0;
		ShowLevel();
	}

	private void ShowLevel()
	{
		label.text = Locale.GetString("LEVEL_LABEL", GameManager.Instance.DisplayLevel);
	}

	private void Update()
	{
		if (messageTimeLeft > 0)
		{
			messageTimeLeft -= Time.deltaTime;
			if (messageTimeLeft > 0)
			{
				return;
			}
		}
		ShowLevel();
	}
}
