using System;
using System.Collections.Generic;

/// <summary>
/// A guild's chat: the elements received so far, oldest first, and the count of unseen messages.
/// </summary>
public class ChatChannel
{
	public List<IChatElement> elements = new List<IChatElement>();
	public int unseenMessages;

	public Action<IChatElement> onMessageAdded;
	public Action<List<IChatElement>> onPreviousPageLoaded;
	public Action onReadStatusRefreshed;

	public void SetLastSeenStamp(DateTime stamp, bool force)
	{
		throw new NotImplementedException("guilds");
	}

	public void PushMessage(string message)
	{
		throw new NotImplementedException("guilds");
	}

	public void FetchPreviousMessages()
	{
		throw new NotImplementedException("guilds");
	}

	public void PushBossHuntDifficultyChange(string userId, string userName, int difficulty)
	{
		throw new NotImplementedException("guilds");
	}

	public void PushBossHuntDiedEvent(double rewardPercentage, int rewardType)
	{
		throw new NotImplementedException("guilds");
	}
}
