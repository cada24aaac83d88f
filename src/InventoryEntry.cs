using UnityEngine;

/// <summary>
/// An entry of an inventory list.
/// </summary>
public abstract class InventoryEntry : MonoBehaviour
{
	//the lock state the entry shows
	public bool isUnlockedItem;

	public abstract bool IsUnlocked();
}
