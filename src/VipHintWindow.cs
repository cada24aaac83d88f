using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tells what a VIP level gives: the points it needs and its bonuses.
/// </summary>
public class VipHintWindow : ModalWindow
{
	public Text title;
	public Text description;

	public void ShowForVipLevel(int vipLevel)
	{
		gameObject.SetActive(true);
		transform.SetAsLastSibling();
		title.text = Locale.GetString("VIP_LEVEL", vipLevel).ToUpper();

		List<string> lines = new List<string>();
		lines.Add(Locale.GetString("VIP_LEVEL_POINTS", VipManager.Instance.GetPointsForVipLevel(vipLevel)));
		foreach (KeyValuePair<BonusType, double> bonus in VipManager.Instance.GetBonusesForVipLevel(vipLevel))
		{
			string name = CommonUtils.GetBonusObjectDescription(bonus.Key, 0, null);
			// Skipping ads and the fugitive boost are on or off; the others are percents.
			if (bonus.Key == BonusType.SkipAdsPermanent || bonus.Key == BonusType.FugitiveRewardsBoost)
			{
				lines.Add(name);
			}
			else
			{
				lines.Add(Locale.GetString("VIP_BONUS_PERCENT", CommonUtils.FormatNumber(bonus.Value, true), name));
			}
		}
		description.text = string.Join("\n", lines);
	}

	public void OnCloseButton()
	{
		SoundManager.Instance.PlayInterfaceTapSound();
		gameObject.SetActive(false);
	}

	public virtual void Update()
	{
		if (CommonUtils.BackKeyPressed())
		{
			OnCloseButton();
		}
	}
}
