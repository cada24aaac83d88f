/// <summary>
/// Element of an item or a monster. Normal and Standard are one value (a monster with no
/// element), named differently by different callers.
/// </summary>
public enum ElementType
{
	None = 0,
	Fire,
	Water,
	Light,
	Dark,
	Bio,
	Mech,
	Common,
	Normal,
	Standard = Normal
}
