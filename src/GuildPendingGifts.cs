using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup listing the guild's gifts waiting to be opened, each with who sent it and an open
/// button. The list follows the guild's pending gifts.
/// </summary>
public class GuildPendingGifts : BaseGuildPopup
{
	public GameObject entryPrefab;
	public RectTransform container;

	private Guild guild;

	/// <summary>
	/// Entries have a "Label" and an "Open" button.
	/// </summary>
	public static GuildPendingGifts Spawn(Guild guild)
	{
		GameObject prefab = Resources.Load<GameObject>("Hud/Guilds/Gifts/PendingGifts");
		GuildPendingGifts popup = Instantiate(prefab, GameplayScene.Instance.uiRoot).GetComponent<GuildPendingGifts>();
		popup.guild = guild;
		guild.onGiftsChanged += popup.Refresh;
		popup.Refresh();
		return popup;
	}

	private void OnDestroy()
	{
		if (guild != null)
		{
			guild.onGiftsChanged -= Refresh;
		}
	}

	public void Refresh()
	{
		foreach (Transform child in container)
		{
			Destroy(child.gameObject);
		}

		foreach (JsonData gift in guild.pendingGifts)
		{
			GameObject entry = Instantiate(entryPrefab, container);
			JsonData opened = gift;
			BonusObject item = GuildGiftsPanel.GiftContent(gift["item"]);
			entry.transform.Find("Label").GetComponent<Text>().text = Locale.GetString("GUILD_GIFTS_FROM", (string)gift["from"], CommonUtils.GetBonusObjectNameLocalized(item, true));
			Button open = entry.transform.Find("Open").GetComponent<Button>();
			open.transform.Find("Text").GetComponent<Text>().text = Locale.GetString("GUILD_GIFTS_OPEN");
			open.onClick.AddListener(() =>
			{
				Destroy(entry);
				GuildManager manager = GuildManager.Instance;
				manager.StartCoroutine(manager.SpendGift((int)opened["id"], ok => OnOpened(opened, item, ok)));
			});
		}
	}

	/// <summary>
	/// The server let the player open the gift (once): its content is theirs.
	/// </summary>
	private void OnOpened(JsonData gift, BonusObject item, bool ok)
	{
		if (ok)
		{
			guild.pendingGifts.Remove(gift);
			BonusManager.Instance.Collect(item);
			GameStateManager.Instance.SaveToFile();
			GameplayScene.Instance.confirmationWindow.ShowWithTitle(Locale.GetString("GUILD_GIFTS_TITLE"), Locale.GetString("GUILD_GIFTS_RECEIVED", CommonUtils.GetBonusObjectNameLocalized(item, true)), true);
		}
		if (guild.onGiftsChanged != null)
		{
			guild.onGiftsChanged();
		}
	}
}
