using System;

/// <summary>
/// Table of the arena rewards by rank.
/// </summary>
public class TournamentRewardsWindow : ModalWindow
{
	public void Show()
	{
		throw new NotImplementedException("arena");
	}
}
