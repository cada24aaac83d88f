using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The guild's banner, shield and name shown above a guild tab.
/// </summary>
public class GuildHeader : MonoBehaviour
{
	public Image banner;
	public Image shield;
	public Text guildName;

	/// <summary>
	/// Shows the guild of the open guild window.
	/// </summary>
	public void Refresh()
	{
		Guild guild = GuildScreen.Instance.guild;
		banner.sprite = GuildResources.GetBanner(guild.bannerId);
		shield.sprite = GuildResources.GetShield(guild.shieldId);
		guildName.text = guild.name;
	}
}
