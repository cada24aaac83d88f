using System;

/// <summary>
/// A gift announced in the chat.
/// </summary>
public class ChatGuildGift : IChatElement
{
	public string GetMessage()
	{
		throw new NotImplementedException("guilds");
	}
}
