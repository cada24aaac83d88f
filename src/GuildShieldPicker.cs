using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Popup to choose a guild shield.
/// </summary>
public class GuildShieldPicker : BaseGuildPopup
{
	public static GuildShieldPicker Spawn(string currentId, UnityAction<string, Sprite> onPicked)
	{
		throw new NotImplementedException("guilds");
	}
}
