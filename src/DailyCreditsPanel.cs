using System;
using UnityEngine;

/// <summary>
/// Store panel of the monthly card: buy it, or claim its daily credits.
/// </summary>
public class DailyCreditsPanel : MonoBehaviour
{
	/// <summary>
	/// Product bought by the card's buy button; null means the default monthly card.
	/// </summary>
	public string offerSKU;

	public void Refresh()
	{
		throw new NotImplementedException("store");
	}
}
