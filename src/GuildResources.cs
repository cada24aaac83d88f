using UnityEngine;

/// <summary>
/// Banner and shield sprites by id.
/// </summary>
public static class GuildResources
{
	public static Sprite GetBanner(string bannerId)
	{
		return Resources.Load<Sprite>("Hud/Guilds/Banners/" + bannerId);
	}

	public static Sprite GetShield(string shieldId)
	{
		return Resources.Load<Sprite>("Hud/Guilds/Shields/" + shieldId);
	}
}
