using System;

/// <summary>
/// The start of a boss hunt announced in the chat.
/// </summary>
public class ChatBossHuntStarted : IChatElement
{
	public string GetMessage()
	{
		throw new NotImplementedException("guilds");
	}
}
