/// <summary>
/// Kind of monster in a stage: the last slot is the Boss, every miniBossStep-th slot an Elite.
/// </summary>
public enum MonsterType
{
	Minion,
	Elite,
	Boss
}
