/// <summary>
/// A guild event announced in the chat: activity is "created", "joined", "left", "kicked",
/// "promoted", "demoted" or "leader" (the guild passed to that player), done by or to userName.
/// </summary>
public class ChatGuildActivity : IChatElement
{
	public string activity;
	public string userName;

	public string GetMessage()
	{
		return Locale.GetString("GUILD_CHAT_" + activity.ToUpperInvariant(), userName);
	}
}
