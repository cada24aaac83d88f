using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the guild popups: each one goes on the guild HUD stack when it wakes and leaves it when
/// closed, so the back key closes the top one first.
/// </summary>
public class BaseGuildPopup : ModalWindow
{
	protected virtual void Awake()
	{
		GuildHudStack.AddWindow(this);
		LayOutPrefabParts();
	}

	public void OnCloseButtonPressed()
	{
		GuildHudStack.RemoveWindow(this);
	}

	/// <summary>
	/// Lays out the parts of the popup's prefab that blank placeholders cannot give (the prefab
	/// files are not written here), the way the popups' code reads them.
	/// </summary>
	void LayOutPrefabParts()
	{
		CreateGuildScreen create = this as CreateGuildScreen;
		if (create != null)
		{
			// OnAction reads the privacy from the group's selected toggle, private when it is named
			// "Close"; a new guild starts open. Editing hides the price with its root.
			create.openGuild.name = "Open";
			create.privateGuild.name = "Close";
			create.openGuild.group = create.privacy;
			create.privateGuild.group = create.privacy;
			create.openGuild.isOn = true;
			create.price.transform.SetParent(create.priceRoot.transform, false);
		}

		GuildInfoPanel panel = this as GuildInfoPanel;
		if (panel != null)
		{
			// The switch and join labels sit in their buttons (the code reaches a button through its
			// label's parent); the info labels in infoParent and the member list in membersParent,
			// which starts hidden like the loader.
			panel.switchView.transform.SetParent(NewButton(panel.transform, "switchViewButton", panel.OnSwitchView), false);
			panel.joinApplyGuild.transform.SetParent(NewButton(panel.transform, "joinApplyButton", panel.OnTryJoin), false);
			foreach (Text label in new Text[] { panel.description, panel.leaderName, panel.guildPower, panel.privacy, panel.lvlRequirement })
			{
				label.transform.SetParent(panel.infoParent.transform, false);
			}
			panel.guildBonuses = IGuildSubScreen.NewBonusLabels(panel.infoParent.transform);
			panel.container.SetParent(panel.membersParent.transform, false);
			panel.membersParent.SetActive(false);
			panel.loadingParent.SetActive(false);
		}

		// The search and more-guilds buttons, which the prefabs wire to their handlers.
		FindGuild find = this as FindGuild;
		if (find != null)
		{
			find.searchButton.onClick.AddListener(find.OnSearchGuild);
		}

		RecommendedGuilds recommended = this as RecommendedGuilds;
		if (recommended != null)
		{
			recommended.moreGuildsBtn.onClick.AddListener(recommended.OnMoreGuilds);
		}
	}

	static Transform NewButton(Transform parent, string name, UnityEngine.Events.UnityAction action)
	{
		Button button = new GameObject(name, typeof(RectTransform), typeof(Button)).GetComponent<Button>();
		button.transform.SetParent(parent, false);
		button.onClick.AddListener(action);
		return button.transform;
	}
}
