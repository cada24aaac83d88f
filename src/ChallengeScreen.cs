using System;

/// <summary>
/// Battle tab of the guild window (the boss hunt).
/// </summary>
public class ChallengeScreen : IGuildSubScreen
{
	public override void Bind(GuildScreen parent)
	{
		base.Bind(parent);
		throw new NotImplementedException("guilds");
	}
}
