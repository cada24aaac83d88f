using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the Text beside it showing the locale string textId, in the current language: when it is
/// shown, when textId changes and when the language changes.
/// </summary>
public class LocalizedText : MonoBehaviour
{
	public string textId;

	private Text text;
	private string shownTextId;
	private string shownLocale;

	private void OnEnable()
	{
		Refresh();
	}

	private void LateUpdate()
	{
		if (textId != shownTextId || Locale.GetCurrentLocale() != shownLocale)
		{
			Refresh();
		}
	}

	private void Refresh()
	{
		if (text == null)
		{
			text = GetComponent<Text>();
		}
		shownTextId = textId;
		shownLocale = Locale.GetCurrentLocale();
		if (text != null && !string.IsNullOrEmpty(textId))
		{
			text.text = Locale.GetString(textId);
		}
	}
}
