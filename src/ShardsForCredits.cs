/*
 * Asks the player to confirm paying the credit difference for a shard purchase. If the credits run
 * short it offers the credit store instead, reporting false to the caller. A "no" on the first
 * dialog never calls the handler.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShardsForCredits : ConfirmationWindow {
	public Text costCredits;
	private Action<bool> handler;
	private double creditPrice;
	
	public void Show(double priceDifference, Action<bool> handler) {
		this.handler = handler;
		creditPrice = priceDifference;
		textContents.text = Locale.GetString("SHARDS_FOR_CREDITS", CommonUtils.FormatNumber(priceDifference,true));
		costCredits.text = priceDifference.ToString("F0");
		ShowWithDelegate(OnDecision);
	}
	
	public void OnDecision(bool optionYESChosen) {
		if(optionYESChosen){
			// The stored double is cast to ProtectedDouble so it compares with totalCredits, e.g.
			// a price of 50 against 30 credits opens the not-enough-credits dialog.
			if((ProtectedDouble)creditPrice > InventoryManager.Instance.totalCredits){
				GameplayScene.Instance.notEnoughCredits.ShowWithDelegate(OnCreditsDecision);
			} else {
				handler(optionYESChosen);
			}
			
		}
	}
	
	public void OnCreditsDecision(bool optionYESChosen) {
		if(optionYESChosen) {
			// The caller is told the purchase did not happen before the credits screen opens.
			handler(false);
			InventoryScreen.Instance.ShowCredits();
		}
	}
}
