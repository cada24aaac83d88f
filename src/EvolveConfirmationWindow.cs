/*
 * Confirmation dialog shown before evolving; it fills the damage, life and chest bonus texts for
 * the current level's reward tier before the base class shows it.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class EvolveConfirmationWindow : ConfirmationWindow
{
	public Text damageBoost;
	public Text lifeBoost;
	public Text chests;

	public override void ShowWithDelegate(Action<bool> handler)
	{
		int tier = GameManager.Instance.GetEvolutionRewardsTierForCurrentLevel();
		// A tier of 0 or less leaves the texts as they were.
		if (tier > 0)
		{
			// As with the rewards panel, 1 << bonus turns a doubling count such as 2 into "4X".
			damageBoost.text = (1 << GameManager.Instance.GetDoubleDamageEvolutionBonusForEvolutionTier(tier)).ToString() + "X";
			lifeBoost.text = damageBoost.text;
			chests.text = GameManager.Instance.GetGoldChestEvolutionBonusForEvolutionTier(tier, GameManager.Instance.DisplayLevel).ToString() + "X";
		}

		base.ShowWithDelegate(handler);
	}

	public void OnInfoButton()
	{
		GameplayScene.Instance.evolveDetailsWindow.Show();
	}
}
