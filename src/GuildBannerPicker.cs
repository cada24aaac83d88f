using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Popup to choose a guild banner.
/// </summary>
public class GuildBannerPicker : BaseGuildPopup
{
	public static GuildBannerPicker Spawn(string currentId, UnityAction<string, Sprite> onPicked)
	{
		throw new NotImplementedException("guilds");
	}
}
