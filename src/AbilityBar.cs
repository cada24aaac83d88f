using UnityEngine;

/// <summary>
/// The HUD bar of ability buttons.
/// </summary>
public class AbilityBar : MonoBehaviour
{
	public bool IsAnyAbilityUnlocked()
	{
		foreach (Ability ability in InventoryManager.Instance.abilities)
		{
			if (ability.IsUnlocked)
			{
				return true;
			}
		}
		return false;
	}
}
