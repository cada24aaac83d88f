using System;
using UnityEngine;

/// <summary>
/// Small card of one guild member.
/// </summary>
public class GuildMemberThumb : MonoBehaviour
{
	public void Populate(GuildMember member)
	{
		throw new NotImplementedException("guilds");
	}
}
