/// <summary>
/// Kind of an inventory item. Weapon, Armor and Robot come first with these numbers: they index
/// per-type arrays and are cast to and from the inventory screen's tab enum.
/// </summary>
public enum ItemType
{
	Weapon = 0,
	Armor = 1,
	Robot = 2,
	Artefact = 3,
	Ability = 4,
	Skill = 5,
	Gem = 6
}
