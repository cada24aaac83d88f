/// <summary>
/// Skill tree branch. Attack, Defense and AutoAttack are 0 to 2: they index the skill tree and the
/// assigned points.
/// </summary>
public enum SkillType
{
	Attack = 0,
	Defense = 1,
	AutoAttack = 2,
	Health = 3
}
