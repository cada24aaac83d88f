/// <summary>
/// The start of a boss hunt announced in the chat.
/// </summary>
public class ChatBossHuntStarted : IChatElement
{
	public int difficulty;

	public string GetMessage()
	{
		return Locale.GetString("GUILD_CHAT_HUNT_STARTED", difficulty);
	}
}
