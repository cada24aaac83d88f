/*
 * Shows the local player's guild members as thumbs sorted by rank, with each thumb's action
 * buttons set from the local player's role. Bind subscribes to pending-request changes, draws the
 * list and, for officers and the leader, fetches join requests. Update redraws whenever the guild
 * holds a different member list object, and OnDestroy drops the subscription.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Members tab of the guild window: the members by rank, with promote, demote and kick for those
/// the local player outranks (promote and demote are the leader's), the join requests for the
/// leader and officers, and leaving the guild.
/// </summary>
public class MembersScreen : IGuildSubScreen
{
	public GameObject memberPrefab;
	public RectTransform container;
	public Button pendingRequestsButton;

	private Guild guild;
	private List<GuildMember> shownMembers;

	public override void Bind(GuildScreen parent)
	{
		base.Bind(parent);
		guild = parent.guild;
		guild.onPendingRequestChanged += RefreshPendingRequests;
		Refresh();

		// Roles compare by enum order, so a role above Member means an officer or the leader.
		if (guild.localPlayer != null && guild.localPlayer.role > GuildMember.Role.Member)
		{
			GuildManager manager = GuildManager.Instance;
			manager.StartCoroutine(manager.RequestPendingRequests());
		}
	}

	/// <summary>
	/// Each guild refresh brings a new member list, which is drawn again.
	/// </summary>
	private void Update()
	{
		// Comparing references means a new list triggers a redraw, but changes made inside the
		// same list do not.
		if (guild != null && shownMembers != guild.members)
		{
			Refresh();
		}
	}

	private void OnDestroy()
	{
		if (guild != null)
		{
			guild.onPendingRequestChanged -= RefreshPendingRequests;
		}
	}

	public void Refresh()
	{
		// Recorded before drawing, so Update sees this list as shown and does not redraw it again.
		shownMembers = guild.members;
		foreach (Transform child in container)
		{
			Destroy(child.gameObject);
		}

		GuildMember me = guild.localPlayer;
		List<GuildMember> byRank = new List<GuildMember>(guild.members);
		// Sorting a copy by descending role puts the highest rank first and leaves guild.members
		// untouched.
		byRank.Sort((a, b) => b.role.CompareTo(a.role));
		foreach (GuildMember member in byRank)
		{
			GameObject instance = Instantiate(memberPrefab, container);
			GuildMemberThumb thumb = instance.GetComponent<GuildMemberThumb>();
			thumb.Populate(member);
			// The local player's own row, or a guild without a local player, gets no actions set
			// up.
			if (me == null || member == me)
			{
				continue;
			}

			GuildManager manager = GuildManager.Instance;
			bool leader = me.role == GuildMember.Role.Leader;
			ShowAction(thumb.promoteButton, leader && member.role == GuildMember.Role.Member, () => manager.StartCoroutine(manager.PromoteMember(member)));
			ShowAction(thumb.demoteButton, leader && member.role == GuildMember.Role.Officer, () => manager.StartCoroutine(manager.DemoteMember(member)));
			// An officer can kick only members; the leader can kick both officers and members.
			ShowAction(thumb.kickButton, me.role > member.role, () => manager.StartCoroutine(manager.KickMember(member)));
		}

		RefreshPendingRequests();
	}

	private static void ShowAction(Button button, bool allowed, UnityEngine.Events.UnityAction action)
	{
		button.gameObject.SetActive(allowed);
		if (allowed)
		{
			// Each redraw makes new thumbs, so each button gets just this one listener.
			button.onClick.AddListener(action);
		}
	}

	private void RefreshPendingRequests()
	{
		bool admin = guild.localPlayer != null && guild.localPlayer.role > GuildMember.Role.Member;
		pendingRequestsButton.gameObject.SetActive(admin && guild.pendingRequests.Count > 0);
		pendingRequestsButton.transform.Find("Count").GetComponent<Text>().text = guild.pendingRequests.Count + string.Empty;
	}

	public void OnPendingRequests()
	{
		GuildPendingJoinRequests.Spawn(guild);
	}

	public void OnLeaveGuild()
	{
		string title = Locale.GetString("GUILD_INFO_LEAVE");
		string message = Locale.GetString("LEAVE_GUILD_CONFIRMATION");
		GameplayScene.Instance.confirmationWindow.ShowWithTitle(title, message, false, (yes) =>
		{
			if (yes)
			{
				GuildManager manager = GuildManager.Instance;
				// OnGuildLeft closes the guild window once LeaveGuild calls back.
				manager.StartCoroutine(manager.LeaveGuild(OnGuildLeft));
			}
		});
	}

	private void OnGuildLeft()
	{
		if (parent != null)
		{
			parent.OnCloseButton();
		}
	}
}
