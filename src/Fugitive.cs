/*
 * Holds one day's fugitive, a monster plus a reward, and builds that reward as a bonus that is
 * doubled while the VIP fugitive-rewards boost is active.
 */
using UnityEngine;

[System.Serializable]
public class Fugitive
{
	public string monsterID;
	public string monsterName;
	public BonusType rewardType;
	public int rewardCount;
	public int day;
	
	public Fugitive()
	{}
	
	public BonusObject GetReward()
	{
		BonusObject result = new BonusObject();
		result.bonusType = rewardType;
		result.bonusNumber = rewardCount;
		
		if(VipManager.Instance.VipBonusValue(BonusType.FugitiveRewardsBoost) > 0)
		{
			result.bonusNumber *= 2;
		}
		
		return result;
	}
}
