/// <summary>
/// Names of the event badges, as keys of the badge sprite list.
/// </summary>
public static class GameEventBadges
{
	public static string GetName(EventBadge badge)
	{
		return badge.ToString();
	}
}
