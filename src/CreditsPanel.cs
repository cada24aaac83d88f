using System;
using UnityEngine;

/// <summary>
/// Store panel listing the credit packs with their prices and VIP points.
/// </summary>
public class CreditsPanel : MonoBehaviour
{
	public void Refresh()
	{
		throw new NotImplementedException("store");
	}
}
