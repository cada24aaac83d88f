/// <summary>
/// Badge won in a league event, from DaNada (nothing won) up to Purple. None and Placeholder come
/// after the real badges: the medal list counts down from Purple and stops before DaNada.
/// </summary>
public enum EventBadge
{
	DaNada = 0,
	Bronze,
	Silver,
	Gold,
	Purple,
	None,
	Placeholder
}
