/// <summary>
/// What the player is currently playing. The bounty (single-player) mode is named SinglePlayer,
/// Normal, Regular or Idle in different files; all four are one value.
/// </summary>
public enum GameMode
{
	SinglePlayer = 0,
	Normal = SinglePlayer,
	Regular = SinglePlayer,
	Idle = SinglePlayer,
	Tournament = 1,
	BossChallenge = 2,
	SpecialEvent = 3,
	ChallengeList = 4,
	None = 5
}
