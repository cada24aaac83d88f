using System;
using UnityEngine;

/// <summary>
/// Popup showing the legendary item found in a chest.
/// </summary>
public class LegendaryItemPopup : MonoBehaviour
{
	public static LegendaryItemPopup Spawn(UpgradableObject legendaryObject)
	{
		throw new NotImplementedException("store");
	}
}
