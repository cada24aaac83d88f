using System;
using UnityEngine;

/// <summary>
/// The guild's banner, shield and name shown above a guild tab.
/// </summary>
public class GuildHeader : MonoBehaviour
{
	public void Refresh()
	{
		throw new NotImplementedException("guilds");
	}
}
