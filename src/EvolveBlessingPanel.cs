/*
 * Shows the blessing unlocked at the current evolution stage as up to three thumbs, one for each
 * rarity it supports, in the order Legendary, Epic, Uncommon. Show returns false and displays
 * nothing when no blessing is unlocked at that stage. Otherwise it finds the scene's EventSystem,
 * which Update polls each frame to hide the tooltip once the selection is not a thumb. Tapping an
 * unlocked thumb moves the single shared tooltip under that thumb.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EvolveBlessingPanel : MonoBehaviour
{
	public GameObject[]			thumbs;
	public GameObject			button;
	public BlessingDescription	tooltip;
	public Text					stageText;

	private EventSystem			eventSystem;


	public bool Show()
	{
		int currentStage = GameManager.Instance.evolutionStage;
		List<BlessingData> unlocked = InventoryManager.Instance.blessings.GetUnlockedForStage(currentStage);
		if (unlocked.Count == 0)
		{
			return false;
		}

		// The EventSystem is found by object name; Update does nothing until this has run.
		GameObject eventObj = GameObject.Find("EventSystem");
		eventSystem = eventObj.GetComponent<EventSystem>();

		button.SetActive(true);
		gameObject.SetActive(true);

		Populate(unlocked);

		stageText.text = Locale.GetString("STAGE_NB", GameManager.Instance.evolutionStage).ToUpper();

		return true;
	}


	private void Populate(List<BlessingData> unlocked)
	{
		// Only the first unlocked blessing is shown, and any others only cause a warning.
		if (unlocked.Count > 1)
		{
			Debug.LogWarning("[EvolveBlessingPanel] We can only show one blessing at this time.");
		}

		// Counts filled thumbs and marks the next free slot: for a blessing supporting Legendary
		// and Uncommon, slots 0 and 1 are filled, this ends at 2, and the remaining thumbs are
		// hidden.
		int thumbIndex = 0;

		BlessingData data = unlocked[0];

		if (data.Supports(BlessingData.Type.Legendary))
		{
			PopulateThumb(thumbs[thumbIndex], data, BlessingData.Type.Legendary);
			thumbIndex++;
		}

		if (data.Supports(BlessingData.Type.Epic))
		{
			PopulateThumb(thumbs[thumbIndex], data, BlessingData.Type.Epic);
			thumbIndex++;
		}

		if (data.Supports(BlessingData.Type.Uncommon))
		{
			PopulateThumb(thumbs[thumbIndex], data, BlessingData.Type.Uncommon);
			thumbIndex++;
		}

		for (int i = thumbIndex; i < thumbs.Length; ++i)
		{
			thumbs[i].SetActive(false);
		}

		// Hide the second row to center two blessings; any other number shows it (again).
		transform.Find("Rewards/Blessings/Row2").gameObject.SetActive(thumbIndex != 2);
	}


	private void PopulateThumb(GameObject thumb, BlessingData data, BlessingData.Type type)
	{
		Image background = thumb.transform.Find("Background").GetComponent<Image>();
		Image icon = thumb.transform.Find("Icon").GetComponent<Image>();
		Button thumbButton = thumb.GetComponent<Button>();

		GameObject locked = thumb.transform.Find("Locked").gameObject;
		Text unlockStageText = locked.transform.Find("Text").GetComponent<Text>();

		background.sprite = Blessing.GetSprite(type, data.permanent);

		GraphicsManager graphics = GraphicsManager.Instance;
		string skillFileName = data.skill.iconFileName;
		icon.sprite = graphics.GetSkillSprite(skillFileName, true);

		// The thumb is shown again at each evolution: only this blessing's tap stays.
		thumbButton.onClick.RemoveAllListeners();
		thumbButton.onClick.AddListener(() =>
		{
			// Each tap wraps the data with this thumb's rarity in a new Blessing for the tooltip.
			Blessing blessing = new Blessing(data, type);
			ShowTooltip(blessing, thumb.transform);
		});

		// A locked blessing shows an overlay with its unlock stage, and its tap hides the tooltip
		// instead of showing it.
		if (!data.IsUnlocked())
		{
			locked.SetActive(true);
			unlockStageText.text = Locale.GetString("STAGE_NB", data.unlockStage);
		}
		else
		{
			locked.SetActive(false);
		}

		thumb.SetActive(true);
	}


	private void Update()
	{
		if (eventSystem == null)
		{
			return;
		}

		// A tapped thumb becomes the selected object, so the tooltip stays only while an object
		// named "ThumbPrefab" is selected.
		if (eventSystem.currentSelectedGameObject == null ||
			eventSystem.currentSelectedGameObject.name != "ThumbPrefab")
		{
			ShowTooltip(null, null);
		}
	}


	private void ShowTooltip(Blessing blessing, Transform parent)
	{
		if (blessing != null &&
			blessing.data.IsUnlocked())
		{
			tooltip.transform.SetParent(parent, false);
			tooltip.Populate(blessing);
			tooltip.gameObject.SetActive(true);
			// The tooltip is mirrored when its world x, after moving under the thumb, is right of
			// 0.
			tooltip.SetMirror(tooltip.transform.position.x > 0);
		}
		else
		{
			tooltip.transform.SetParent(transform, false);
			tooltip.gameObject.SetActive(false);
		}
	}
}
