using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Store panel listing the credit packs (creditpack0, creditpack1...) with their prices, credits
/// and VIP points (VIP boosts included); a pack's button buys it.
/// </summary>
public class CreditsPanel : MonoBehaviour
{
	/// <summary>
	/// One label per pack, in pack order.
	/// </summary>
	public Text[] packLabels;

	public void Refresh()
	{
		StoreManager store = StoreManager.Instance;
		double creditsBoost = VipManager.Instance.VipBonusValue(BonusType.CreditBoostPermanent);
		double vipPointsBoost = VipManager.Instance.VipBonusValue(BonusType.VipPointsBoost);
		for (int i = 0; i < packLabels.Length; i++)
		{
			string key = GetPackKey(i);
			StoreProduct product = store.GetInAppPurchaseForKey(key);
			string price = store.productsInitialized && product.formattedPrice != null ? product.formattedPrice : "???";
			double credits = (int)(store.GetCreditsAmountForCreditsPack(key) * (1 + creditsBoost / 100));
			long vipPoints = (long)(store.GetVipPointsAmountForCreditsPack(key) * (1 + vipPointsBoost / 100));
			packLabels[i].text = Locale.GetString("CREDIT_PACK", CommonUtils.FormatNumber(credits, true), Locale.GetString("VIP_POINTS_AMOUNT", vipPoints), price).ToUpper();
		}
	}

	public void OnBuyCreditsPack(int index)
	{
		SoundManager.Instance.PlayInterfaceTapSound();
		StoreManager.Instance.LaunchInAppPurchaseWithKey(GetPackKey(index), string.Empty);
	}

	private static string GetPackKey(int index)
	{
		return "creditpack" + index;
	}
}
