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

		// The window's tab toggles belong to its toggle group, as its prefab wires them (the
		// prefabs are not written here): the window reads the selected tab from the group.
		foreach (Toggle tab in new Toggle[] { parent.chatButton, parent.battleButton, parent.membersButton, parent.leaderboardButton, parent.infoButton })
		{
			if (tab.group == null)
			{
				tab.group = parent.buttonGroup;
			}
		}

		header.Refresh();
	}
}
