/// <summary>
/// Status of a tournament, locally from the clock or as the server reports it.
/// </summary>
public enum TournamentStatus
{
	Created,
	Active,
	Closed,
	WaitingScores,
	Finishing
}
