/*
 * Opens the banner choice popup under the gameplay UI root and fills it from the banners sprite
 * list, marking the entry whose id equals currentId as selected.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Popup to choose a guild banner.
/// </summary>
public class GuildBannerPicker : BaseGuildPopup
{
	public GameObject entryPrefab;
	public RectTransform container;

	public static GuildBannerPicker Spawn(string currentId, UnityAction<string, Sprite> onPicked)
	{
		GameObject prefab = Resources.Load<GameObject>("Hud/Guilds/Misc/BannerPicker");
		GameObject instance = Instantiate(prefab, GameplayScene.Instance.uiRoot);
		GuildBannerPicker picker = instance.GetComponent<GuildBannerPicker>();
		// The picker passes itself so that a tapped entry can close it after calling onPicked with
		// that entry's id and sprite.
		GuildResources.FillPicker(picker, picker.entryPrefab, picker.container, "Hud/Guilds/Banners", currentId, onPicked);
		return picker;
	}
}
