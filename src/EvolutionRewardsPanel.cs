/*
 * Fills one panel's labels for the evolution tier stored in tier: the required level, the stage
 * count, the damage and life multiplier, and the gold chest multiplier; the caller sets tier
 * before Refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class EvolutionRewardsPanel : MonoBehaviour
{
	public Text unlockLabel;
	public Text stageNumberLabel;
	public Text damageLabel;
	public Text lifeLabel;
	public Text chestLabel;
	public int tier;

	public void Refresh()
	{
		unlockLabel.text = Locale.GetString("REQUIRES_LEVEL", GameManager.Instance.GetUnlockLevelForEvolutionTier(tier)).ToUpper();

		// Tier 1 uses the singular stage text.
		if (tier == 1)
		{
			stageNumberLabel.text = Locale.GetString("EVOLVE_1_STAGE", tier).ToUpper();
		}
		else
		{
			stageNumberLabel.text = Locale.GetString("EVOLVE_STAGES", tier).ToUpper();
		}

		// The bonus counts doublings, so a bonus of 3 gives 1 << 3 = 8 and shows "8X"; life reuses
		// the same text.
		damageLabel.text = string.Format("{0}X", 1 << GameManager.Instance.GetDoubleDamageEvolutionBonusForEvolutionTier(tier)).ToUpper();
		lifeLabel.text = damageLabel.text;
		chestLabel.text = string.Format("{0}X", GameManager.Instance.GetGoldChestEvolutionBonusForEvolutionTier(tier, 0)).ToUpper();
	}
}
