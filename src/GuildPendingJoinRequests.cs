using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup listing the players asking to join the guild, each with accept and reject. The list
/// follows the guild's pending requests.
/// </summary>
public class GuildPendingJoinRequests : BaseGuildPopup
{
	public GameObject entryPrefab;
	public RectTransform container;

	private Guild guild;

	/// <summary>
	/// Entries are GuildMemberThumbs with "Accept" and "Reject" buttons.
	/// </summary>
	public static GuildPendingJoinRequests Spawn(Guild guild)
	{
		GameObject prefab = Resources.Load<GameObject>("Hud/Guilds/Members/PendingJoinRequests");
		GameObject instance = Instantiate(prefab, GameplayScene.Instance.uiRoot);
		GuildPendingJoinRequests popup = instance.GetComponent<GuildPendingJoinRequests>();
		popup.guild = guild;
		guild.onPendingRequestChanged += popup.Refresh;
		popup.Refresh();
		return popup;
	}

	private void OnDestroy()
	{
		if (guild != null)
		{
			guild.onPendingRequestChanged -= Refresh;
		}
	}

	public void Refresh()
	{
		foreach (Transform child in container)
		{
			Destroy(child.gameObject);
		}

		GuildManager manager = GuildManager.Instance;
		foreach (GuildMember request in guild.pendingRequests)
		{
			GameObject entry = Instantiate(entryPrefab, container);
			entry.GetComponent<GuildMemberThumb>().Populate(request);
			GuildMember asking = request;
			// An answered entry goes at once; the list is drawn again when the server's comes.
			entry.transform.Find("Accept").GetComponent<Button>().onClick.AddListener(() =>
			{
				Destroy(entry);
				manager.StartCoroutine(manager.AcceptJoinRequest(asking));
			});
			entry.transform.Find("Reject").GetComponent<Button>().onClick.AddListener(() =>
			{
				Destroy(entry);
				manager.StartCoroutine(manager.RejectJoinRequest(asking));
			});
		}
	}
}
