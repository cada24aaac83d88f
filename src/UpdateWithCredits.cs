using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offers to pay in credits for the gold an upgrade still lacks. The handler gets the player's
/// choice and does the payment itself.
/// </summary>
public class UpdateWithCredits : ConfirmationWindow
{
	public Text costCredits;

	public void Show(double goldDifference, Action<bool> handler)
	{
		double creditsEquivalent = GameManager.Instance.GetCreditsEquivalentForGoldAmount(goldDifference);
		textContents.text = Locale.GetString("NEED_MORE_GOLD", CommonUtils.FormatNumber(goldDifference, true));
		costCredits.text = creditsEquivalent.ToString("F0");
		costCredits.color = InventoryManager.Instance.totalCredits < creditsEquivalent ? CommonUtils.ColorNoCredits : CommonUtils.ColorEnoughCredits;
		ShowWithDelegate(handler);
	}
}
