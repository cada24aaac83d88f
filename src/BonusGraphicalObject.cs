using System;
using UnityEngine;

/// <summary>
/// On-screen view of a bonus: a sprite or coins that spawn, then fly to the bonus's collect point,
/// where the bonus is collected.
/// </summary>
public class BonusGraphicalObject : MonoBehaviour
{
	/// <summary>
	/// Set by BonusObject.InitWithGraphicalObject.
	/// </summary>
	[NonSerialized]
	public BonusObject bonusObject;

	private Animator _animator;

	private Animator GetAnimator()
	{
		if (_animator == null)
		{
			_animator = GetComponent<Animator>();
			if (_animator == null)
			{
				_animator = gameObject.AddComponent<Animator>();
			}
		}
		return _animator;
	}

	/// <summary>
	/// A holder for the art, sized like a drop.
	/// </summary>
	private RectTransform NewSpriteRoot(string name)
	{
		GameObject root = new GameObject(name, typeof(RectTransform));
		RectTransform rectTransform = root.GetComponent<RectTransform>();
		rectTransform.sizeDelta = new Vector2(100, 100);
		root.transform.SetParent(transform, false);
		return rectTransform;
	}

	/// <summary>
	/// The bonus's icon.
	/// </summary>
	public void InitObjectSprite()
	{
		GraphicsManager.Instance.GetCollectableBonusSpriteForType(bonusObject.bonusType, bonusObject.inventoryItemId, NewSpriteRoot("sprite"));
	}

	/// <summary>
	/// The icon of a reward from the open chest screen, starting where that reward is shown.
	/// </summary>
	public void InitObjectSpriteFromChestBonus(ChestBonusObject chestBonusObject)
	{
		InitObjectSprite();
		if (chestBonusObject != null)
		{
			transform.position = chestBonusObject.transform.position;
		}
	}

	/// <summary>
	/// A heap of gold coins.
	/// </summary>
	public void SpawnCoins(int numCoins)
	{
		RectTransform coins = NewSpriteRoot("coins");
		for (int i = 0; i < numCoins; i++)
		{
			GraphicsManager.Instance.GetCollectableBonusSpriteForType(BonusType.Gold, null, coins);
		}
	}

	/// <summary>
	/// "spawn_animation" (the drop lands) or "collect_animation" (it flies to its counter).
	/// </summary>
	public void PlayAnimation(string animationName)
	{
		GetAnimator().Play(animationName);
	}

	/// <summary>
	/// At the end of the collect flight the bonus reaches its counter and is collected.
	/// </summary>
	public void AnimationComplete(string animName)
	{
		if (animName != "collect_animation" || bonusObject == null || bonusObject.isCollected)
		{
			return;
		}
		transform.position = BonusManager.Instance.GetCollectPoint(bonusObject.bonusType, GetCollectPointIndex());
		BonusManager.Instance.Collect(bonusObject);
	}

	/// <summary>
	/// Items fly to the tab of their type, gems to the point of their gem type.
	/// </summary>
	private int GetCollectPointIndex()
	{
		InventoryObject item = InventoryManager.Instance.GetInventoryItem(bonusObject.inventoryItemId);
		if (bonusObject.bonusType == BonusType.Gem && item is Gem)
		{
			return (int)((Gem)item).gemType;
		}
		if ((bonusObject.bonusType == BonusType.Object || bonusObject.bonusType == BonusType.LegendaryObject) && item != null)
		{
			return (int)item.type;
		}
		return 0;
	}

	public void CleanupGraphicalObject()
	{
		Destroy(gameObject);
	}
}
