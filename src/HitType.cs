/// <summary>
/// Kind of hit shown by a floating DamageText (each picks its text and clip).
/// </summary>
public enum HitType
{
	Normal,
	Pet,
	Critical,
	MegaHit,
	KillingBlow,
	MonsterDodge,
	MonsterHeal,
	DoubleKill,
	Dodge,
	Miss,
	Revive,
	Heal,
	Hero,
	Stun
}
