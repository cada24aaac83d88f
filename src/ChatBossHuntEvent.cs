using System;

/// <summary>
/// A boss hunt event announced in the chat.
/// </summary>
public class ChatBossHuntEvent : IChatElement
{
	public string GetMessage()
	{
		throw new NotImplementedException("guilds");
	}
}
