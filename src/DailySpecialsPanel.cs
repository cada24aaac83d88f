using System;
using UnityEngine;

/// <summary>
/// Store panel showing the daily special offers.
/// </summary>
public class DailySpecialsPanel : MonoBehaviour
{
	public void Refresh()
	{
		throw new NotImplementedException("store");
	}
}
