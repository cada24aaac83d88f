/*
 * Each blessing gets one row, built from its data and a rarity picked from a fixed best-first
 * list, under a popup placed in the scene's UI root; the popup joins the scene's modal windows
 * before it is shown, and closing it hands it back to the scene to destroy.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Popup listing the blessings unlocked by an evolution: a description of each, at its best
/// rarity. Closing it removes it.
/// </summary>
public class AllBlessingsPopup : ModalWindow
{
	public RectTransform container;

	public static AllBlessingsPopup Spawn(List<BlessingData> blessings)
	{
		AllBlessingsPopup prefab = Resources.Load<AllBlessingsPopup>("Hud/AllBlessingsPopup");
		AllBlessingsPopup popup = Instantiate(prefab, GameplayScene.Instance.uiRoot, false);
		BlessingDescription rowPrefab = Resources.Load<BlessingDescription>("Hud/BlessingDescription");
		// The order matters: Array.Find returns the first match, so a blessing supporting Epic and
		// Uncommon gets Epic.
		BlessingData.Type[] bestFirst = { BlessingData.Type.Legendary, BlessingData.Type.Epic, BlessingData.Type.Uncommon };
		foreach (BlessingData data in blessings)
		{
			// When none of the three is supported, type is the enum's default value.
			BlessingData.Type type = System.Array.Find(bestFirst, data.Supports);
			BlessingDescription row = Instantiate(rowPrefab, popup.container, false);
			row.Populate(new Blessing(data, type));
		}
		GameplayScene.Instance.AddModalWindow(popup);
		popup.gameObject.SetActive(true);
		return popup;
	}

	public void OnCloseButton()
	{
		SoundManager.Instance.PlayInterfaceTapSound();
		GameplayScene.Instance.DestroyModalWindow(this);
	}
}
