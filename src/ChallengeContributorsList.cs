using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup listing the members who contributed cups to the boss hunt, each with their cups when
/// showCups.
/// </summary>
public class ChallengeContributorsList : BaseGuildPopup
{
	public GameObject entryPrefab;
	public RectTransform container;

	/// <summary>
	/// Entries are GuildMemberThumbs with a "Cups" label.
	/// </summary>
	public static ChallengeContributorsList Spawn(List<GuildMember> contributors, bool showCups)
	{
		GameObject prefab = Resources.Load<GameObject>("Hud/Guilds/Challenge/ContributorsList");
		ChallengeContributorsList popup = Instantiate(prefab, GameplayScene.Instance.uiRoot).GetComponent<ChallengeContributorsList>();
		foreach (GuildMember member in contributors)
		{
			GameObject entry = Instantiate(popup.entryPrefab, popup.container);
			entry.GetComponent<GuildMemberThumb>().Populate(member);
			Text cups = entry.transform.Find("Cups").GetComponent<Text>();
			cups.text = Locale.GetString("GUILD_BH_MEMBER_CUPS", member.cups);
			cups.gameObject.SetActive(showCups);
		}
		return popup;
	}
}
