using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Banner and shield sprites by id. The ids to choose from are listed in the sprite lists
/// Hud/Guilds/Banners and Hud/Guilds/Shields.
/// </summary>
public static class GuildResources
{
	public static Sprite GetBanner(string bannerId)
	{
		return Resources.Load<Sprite>("Hud/Guilds/Banners/" + bannerId);
	}

	public static Sprite GetShield(string shieldId)
	{
		return Resources.Load<Sprite>("Hud/Guilds/Shields/" + shieldId);
	}

	/// <summary>
	/// Fills a picker popup with one button a sprite of the list, named by its id; a pick calls
	/// back and closes the popup. The current id is marked "Selected".
	/// </summary>
	public static void FillPicker(BaseGuildPopup picker, GameObject entryPrefab, RectTransform container, string listPath, string currentId, UnityAction<string, Sprite> onPicked)
	{
		foreach (KeyValuePair<string, Sprite> choice in SpriteList.LoadSpriteDictionary(listPath))
		{
			GameObject entry = Object.Instantiate(entryPrefab, container);
			entry.name = choice.Key;
			entry.GetComponent<Image>().sprite = choice.Value;
			entry.transform.Find("Selected").gameObject.SetActive(choice.Key == currentId);
			string id = choice.Key;
			Sprite sprite = choice.Value;
			entry.GetComponent<Button>().onClick.AddListener(() =>
			{
				onPicked(id, sprite);
				picker.OnCloseButtonPressed();
			});
		}
	}
}
