using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the tabs of the guild window (chat, battle, members, leaderboards, info).
/// </summary>
public abstract class IGuildSubScreen : MonoBehaviour
{
	public GuildHeader header;

	public GuildScreen parent { get; protected set; }

	/// <summary>
	/// Called by the window once the tab is made: the tab shows the window's guild in its header.
	/// </summary>
	public virtual void Bind(GuildScreen parent)
	{
		this.parent = parent;
		LayOutPrefabParts();
		header.Refresh();
	}

	/// <summary>
	/// Lays out the parts of the window's and the tabs' prefabs that blank placeholders cannot give
	/// (the prefab files are not written here), the way their code reads them.
	/// </summary>
	void LayOutPrefabParts()
	{
		// The window reads the selected tab from its toggle group.
		foreach (Toggle tab in new Toggle[] { parent.chatButton, parent.battleButton, parent.membersButton, parent.leaderboardButton, parent.infoButton })
		{
			if (tab.group == null)
			{
				tab.group = parent.buttonGroup;
			}
		}

		// The buttons that the prefabs wire to the tabs' handlers are wired here.
		InfoScreen info = this as InfoScreen;
		if (info != null)
		{
			info.guildBonuses = NewBonusLabels(info.transform);
			Wire(info.editButton, info.OnEditGuild);
		}

		MembersScreen members = this as MembersScreen;
		if (members != null)
		{
			Wire(members.pendingRequestsButton, members.OnPendingRequests);
		}

		ChatScreen chat = this as ChatScreen;
		if (chat != null)
		{
			Wire(chat.sendMessageButton, chat.OnSendMessage);
			Wire(chat.loadMoreBtn, chat.OnRequestMoreMessages);
		}

		// The board's two toggles are one choice; it starts on the global board.
		LeaderboardScreen board = this as LeaderboardScreen;
		if (board != null)
		{
			ToggleGroup boards = board.gameObject.AddComponent<ToggleGroup>();
			board.globalLB.group = boards;
			board.localLB.group = boards;
			board.globalLB.isOn = true;
		}
	}

	/// <summary>
	/// Makes the button call the handler once, also when the tab is bound again.
	/// </summary>
	static void Wire(Button button, UnityEngine.Events.UnityAction handler)
	{
		button.onClick.RemoveListener(handler);
		button.onClick.AddListener(handler);
	}

	/// <summary>
	/// The guild's bonus labels of a guild view: one for each item type with a guild bonus
	/// (Weapon, Armor, Robot), which the views fill in that order.
	/// </summary>
	public static Text[] NewBonusLabels(Transform parent)
	{
		Text[] labels = new Text[3];
		for (int i = 0; i < labels.Length; i++)
		{
			labels[i] = new GameObject(((ItemType)i).ToString(), typeof(RectTransform), typeof(Text)).GetComponent<Text>();
			labels[i].transform.SetParent(parent, false);
		}
		return labels;
	}
}
