using System;

/// <summary>
/// A guild event (join, leave, promotion...) announced in the chat.
/// </summary>
public class ChatGuildActivity : IChatElement
{
	public string GetMessage()
	{
		throw new NotImplementedException("guilds");
	}
}
