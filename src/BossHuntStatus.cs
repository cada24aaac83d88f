/// <summary>
/// State of a boss hunt.
/// </summary>
public enum BossHuntStatus
{
	Upcoming,
	Active,
	Won,
	Lost
}
