using System;

/// <summary>
/// Popup listing the guild's gifts waiting to be opened.
/// </summary>
public class GuildPendingGifts : BaseGuildPopup
{
	public static GuildPendingGifts Spawn(Guild guild)
	{
		throw new NotImplementedException("guilds");
	}
}
