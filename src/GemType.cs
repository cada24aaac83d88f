/// <summary>
/// Gem kind. The numbers are the first part of a gem id ("0:1" is the level 1 power gem) and the
/// row of the gem sprites.
/// </summary>
public enum GemType
{
	Power = 0,
	Special = 1
}
