using System;

/// <summary>
/// A change of boss hunt difficulty announced in the chat.
/// </summary>
public class ChatBossHuntTierChange : IChatElement
{
	public string GetMessage(Guild guild)
	{
		throw new NotImplementedException("guilds");
	}
}
