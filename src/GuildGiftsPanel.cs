using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Store panel of the guild gifts: the gifts the player may buy for every guild mate (from
/// GameDesign/Guilds/gifts: id, type, number, price in credits), within the gifting budget, and
/// the gifts guild mates sent that wait to be opened.
/// </summary>
public class GuildGiftsPanel : MonoBehaviour
{
	public RectTransform container;
	public Text pendingLabel;
	public Button pendingButton;

	private List<CSVData> gifts;

	/// <summary>
	/// What a gift holds, from its item ({type, number, price}).
	/// </summary>
	public static BonusObject GiftContent(JsonData item)
	{
		BonusObject content = new BonusObject();
		content.bonusType = BonusManager.Instance.BonusTypeFromBonusString((string)item["type"]);
		content.bonusNumber = Guild.Number(item["number"]);
		return content;
	}

	/// <summary>
	/// Opening the store first charges the gifts bought on another device (their receipts), which
	/// also count against the budget.
	/// </summary>
	private void OnEnable()
	{
		GuildManager manager = GuildManager.Instance;
		if (manager.activeGuild != null)
		{
			manager.StartCoroutine(manager.GetGuildGiftReceipts());
		}
	}

	/// <summary>
	/// Lays out the gifts to buy once, then shows how many gifts wait.
	/// </summary>
	public void UpdateContent()
	{
		if (gifts == null)
		{
			gifts = CSVLoader.LoadMultiple("GameDesign/Guilds/gifts");
			foreach (CSVData row in gifts)
			{
				CSVData gift = row;
				Button button = new GameObject(row["id"], typeof(RectTransform), typeof(Button)).GetComponent<Button>();
				button.transform.SetParent(container, false);
				Label(button, Locale.GetString("GUILD_GIFTS_SEND", CommonUtils.GetBonusObjectNameLocalized(GiftContent(Item(row)), true), row["price"]));
				button.onClick.AddListener(() => OnSendGift(gift));
			}
			Label(pendingButton, Locale.GetString("GUILD_GIFTS_SEE"));
			pendingButton.onClick.AddListener(OnPendingGifts);
		}
		Guild guild = GuildManager.Instance.activeGuild;
		int waiting = guild != null ? guild.pendingGifts.Count : 0;
		pendingLabel.text = Locale.GetString("GUILD_GIFTS_COUNT", waiting);
		pendingButton.gameObject.SetActive(waiting > 0);
	}

	private static void Label(Button button, string text)
	{
		Text label = new GameObject("label", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
		label.transform.SetParent(button.transform, false);
		label.text = text;
	}

	private static JsonData Item(CSVData row)
	{
		JsonData item = new JsonData();
		item["id"] = row["id"];
		item["type"] = row["type"];
		item["number"] = row.IntValue("number");
		item["price"] = row.IntValue("price");
		return item;
	}

	/// <summary>
	/// Buys the gift for the guild: refused past the gifting budget or without the credits; the
	/// credits are charged once the server has it.
	/// </summary>
	public void OnSendGift(CSVData gift)
	{
		GuildManager manager = GuildManager.Instance;
		int price = gift.IntValue("price");
		ConfirmationWindow window = GameplayScene.Instance.confirmationWindow;
		if (manager.activeGuild == null)
		{
			return;
		}
		if (!manager.CheckGiftingBudget(price))
		{
			window.ShowWithTitle(Locale.GetString("GUILD_GIFTS_TITLE"), Locale.GetString("GUILD_GIFTS_BUDGET"), true);
			return;
		}
		if (price > InventoryManager.Instance.totalCredits)
		{
			GameplayScene.Instance.notEnoughCredits.ShowWithDelegate(InventoryScreen.Instance.storeScreen.OnNotEnoughCreditsClosed);
			return;
		}
		manager.StartCoroutine(manager.CreateGift(Item(gift), sent =>
		{
			if (!sent)
			{
				window.ShowWithTitle(Locale.GetString("GUILD_GIFTS_TITLE"), Locale.GetString("GUILD_GIFTS_FAILED"), true);
				return;
			}
			InventoryManager.Instance.totalCredits -= price;
			AnalyticsManager.Instance.SendCreditsSpendEvent(price, "guild_gift", gift["id"], "guild");
			GameStateManager.Instance.SaveToFile();
			window.ShowWithTitle(Locale.GetString("GUILD_GIFTS_TITLE"), Locale.GetString("GUILD_GIFTS_SENT"), true);
		}));
	}

	public void OnPendingGifts()
	{
		Guild guild = GuildManager.Instance.activeGuild;
		if (guild != null)
		{
			GuildPendingGifts.Spawn(guild);
		}
	}
}
