using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small card of one guild member: avatar, nickname and role, with the admin buttons the members
/// tab shows to those who may use them.
/// </summary>
public class GuildMemberThumb : MonoBehaviour
{
	public RectTransform avatarParent;
	public Text nickname;
	public Text role;
	public Button promoteButton;
	public Button demoteButton;
	public Button kickButton;

	/// <summary>
	/// The admin buttons start hidden.
	/// </summary>
	public void Populate(GuildMember member)
	{
		nickname.text = member.nickname;
		role.text = Guild.RoleAsString(member.role);
		ProfileAvatarView avatarView = ProfileAvatarView.Spawn(avatarParent);
		avatarView.Populate(member.armorId, false);

		promoteButton.gameObject.SetActive(false);
		demoteButton.gameObject.SetActive(false);
		kickButton.gameObject.SetActive(false);
	}
}
