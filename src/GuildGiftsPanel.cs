using System;
using UnityEngine;

/// <summary>
/// Store panel of the gifts sent by guild mates.
/// </summary>
public class GuildGiftsPanel : MonoBehaviour
{
	public void UpdateContent()
	{
		throw new NotImplementedException("guilds");
	}
}
