using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen for rolling a blessing on an item: a common roll paid with shards, and an epic roll that
/// also takes an offering (catalyst) of a chosen tier.
/// </summary>
public class BlessingScreen : MonoBehaviour
{
	/// <summary>
	/// The common roll panel.
	/// </summary>
	public class CommonPanel : MonoBehaviour
	{
		public Text rollPrice;
	}

	/// <summary>
	/// The epic roll panel. selectedOfferingTier is -1 while no offering is chosen.
	/// </summary>
	public class EpicPanel : MonoBehaviour
	{
		public int selectedOfferingTier = -1;
		public GameObject offering;
		public Text rollPrice;
	}

	public CommonPanel common;
	public EpicPanel epic;
	public GameObject catalystSelectorScreen;

	private UpgradableObject item;
	private Action onClosed;

	/// <summary>
	/// Opens the screen for the item. onClosed runs when it closes.
	/// </summary>
	public static BlessingScreen Spawn(UpgradableObject item, Action onClosed)
	{
		BlessingScreen prefab = Resources.Load<BlessingScreen>("Hud/BlessingScreen");
		BlessingScreen screen = Instantiate(prefab, GameplayScene.Instance.uiRoot, false);
		screen.item = item;
		screen.onClosed = onClosed;
		screen.gameObject.SetActive(true);
		return screen;
	}

	public void OnCloseButton()
	{
		gameObject.SetActive(false);
		Destroy(gameObject);
		if (onClosed != null)
		{
			onClosed();
		}
	}
}
