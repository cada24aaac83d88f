using System;

/// <summary>
/// Members tab of the guild window.
/// </summary>
public class MembersScreen : IGuildSubScreen
{
	public override void Bind(GuildScreen parent)
	{
		base.Bind(parent);
		throw new NotImplementedException("guilds");
	}
}
