/*
 * Opens the shield choice popup under the gameplay UI root and fills it from the shields sprite
 * list, marking the entry whose id equals currentId as selected.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Popup to choose a guild shield.
/// </summary>
public class GuildShieldPicker : BaseGuildPopup
{
	public GameObject entryPrefab;
	public RectTransform container;

	public static GuildShieldPicker Spawn(string currentId, UnityAction<string, Sprite> onPicked)
	{
		GameObject prefab = Resources.Load<GameObject>("Hud/Guilds/Misc/ShieldPicker");
		GameObject instance = Instantiate(prefab, GameplayScene.Instance.uiRoot);
		GuildShieldPicker picker = instance.GetComponent<GuildShieldPicker>();
		// The picker passes itself so that a tapped entry can close it after calling onPicked with
		// that entry's id and sprite.
		GuildResources.FillPicker(picker, picker.entryPrefab, picker.container, "Hud/Guilds/Shields", currentId, onPicked);
		return picker;
	}
}
