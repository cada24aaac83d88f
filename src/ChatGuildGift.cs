/// <summary>
/// A gift announced in the chat: userName sent one to each guild mate.
/// </summary>
public class ChatGuildGift : IChatElement
{
	public string userName;

	public string GetMessage()
	{
		return Locale.GetString("GUILD_CHAT_GIFT", userName);
	}
}
