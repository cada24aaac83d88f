/*
 * Offers to refund spent skill points. It computes the points spent and their reset cost, shows
 * the cost in red or green by affordability, and opens the base confirmation with the handler.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class RecoverSkillPointsConfirmation : ConfirmationWindow {
    public Text pointsToRecover;
    public Text priceLabel;

    /// <summary>
    /// Holds the cost computed by the latest Show.
    /// </summary>
    public int recoverCost;

    public void Show(Action<bool> handler)
    {
        // Spent points are total minus unspent; 10 total with 3 unspent gives 7.
        int spentPoints = InventoryManager.Instance.GetTotalNumberOfSkillPoints() - InventoryManager.Instance.skillPoints;
        recoverCost = InventoryManager.Instance.GetResetSkillPointsCost(spentPoints);

        pointsToRecover.text = Locale.GetString("POINTS_TO_RECOVER", spentPoints).ToUpper();
        priceLabel.text = string.Format("{0}", recoverCost);
        if (InventoryManager.Instance.totalCredits < recoverCost) {
            priceLabel.color = CommonUtils.ColorNoCredits;
        } else {
            priceLabel.color = CommonUtils.ColorEnoughCredits;
        }

        ShowWithDelegate(handler);
    }

}
