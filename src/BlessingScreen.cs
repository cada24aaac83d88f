using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen for rolling a blessing on an item: a common roll paid with shards gives an uncommon
/// blessing; an epic roll costs more shards and an offering (catalyst) of the item's tier or
/// higher, and gives an epic blessing, or a legendary one with a chance that grows with the
/// offering's tier. The blessing is one of those unlocked at the evolution stage, and replaces
/// the item's blessing. Missing shards can be bought with credits.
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
		public Text offeringLabel;
		public Text rollPrice;
	}

	//chance (percent) of a legendary blessing in an epic roll, for each offering tier from the
	//item's tier up: an offering of the item's tier gives 10, one tier above 20...
	public const double LegendaryChancePerOfferingTier = 10;

	public CommonPanel common;
	public EpicPanel epic;
	public GameObject catalystSelectorScreen;
	public Text shardsLabel;
	//the item's blessing, hidden while it has none
	public BlessingDescription result;
	public ShardsForCredits shardsForCredits;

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
		screen.catalystSelectorScreen.SetActive(false);
		screen.shardsForCredits.gameObject.SetActive(false);
		screen.gameObject.SetActive(true);
		screen.Refresh();
		return screen;
	}

	private double CommonPrice
	{
		get { return BlessingManager.GetBlessingShardPrice(BlessingData.Type.Uncommon, item.tier); }
	}

	private double EpicPrice
	{
		get { return BlessingManager.GetBlessingShardPrice(BlessingData.Type.Epic, item.tier); }
	}

	private void Refresh()
	{
		InventoryManager inventory = InventoryManager.Instance;
		shardsLabel.text = CommonUtils.FormatNumber(inventory.TotalShards);
		common.rollPrice.text = CommonUtils.FormatNumber(CommonPrice);
		epic.rollPrice.text = CommonUtils.FormatNumber(EpicPrice);
		epic.offeringLabel.text = epic.selectedOfferingTier == -1 ? Locale.GetString("BONUS_OFFERING") : string.Format("{0} {1}", Locale.GetString("BONUS_OFFERING"), epic.selectedOfferingTier);
		// The selector lists the offerings that fit the item: a tier from the item's up, with the
		// number held.
		for (int tier = item.tier; tier <= inventory.totalCatalysts.Length; tier++)
		{
			Text row = catalystSelectorScreen.transform.Find("Tier" + tier).GetComponent<Text>();
			row.text = string.Format("{0} {1}: {2}", Locale.GetString("BONUS_OFFERING"), tier, inventory.totalCatalysts[tier - 1]);
		}
		result.gameObject.SetActive(item.blessing != null);
		if (item.blessing != null)
		{
			result.Populate(item.blessing);
		}
	}

	public void OnCommonRoll()
	{
		if (Candidates(BlessingData.Type.Uncommon).Count == 0)
		{
			SoundManager.Instance.PlayInterfaceErrorSound();
			return;
		}
		SoundManager.Instance.PlayInterfaceTapSound();
		Pay(CommonPrice, () => Roll(BlessingData.Type.Uncommon));
	}

	/// <summary>
	/// Without an offering chosen, the offerings are shown to choose one first.
	/// </summary>
	public void OnEpicRoll()
	{
		if (Candidates(BlessingData.Type.Epic).Count == 0)
		{
			SoundManager.Instance.PlayInterfaceErrorSound();
			return;
		}
		SoundManager.Instance.PlayInterfaceTapSound();
		if (epic.selectedOfferingTier == -1)
		{
			OnOfferingButton();
			return;
		}
		Pay(EpicPrice, () =>
		{
			int tier = epic.selectedOfferingTier;
			InventoryManager.Instance.totalCatalysts[tier - 1]--;
			epic.selectedOfferingTier = -1;
			double legendaryChance = LegendaryChancePerOfferingTier * (tier - item.tier + 1);
			bool legendary = CommonUtils.GetRandomChance() < legendaryChance && Candidates(BlessingData.Type.Legendary).Count > 0;
			Roll(legendary ? BlessingData.Type.Legendary : BlessingData.Type.Epic);
		});
	}

	public void OnOfferingButton()
	{
		SoundManager.Instance.PlayInterfaceTapSound();
		catalystSelectorScreen.SetActive(true);
	}

	/// <summary>
	/// Chooses an offering of this tier for the epic roll: one the player holds, of the item's tier
	/// or higher.
	/// </summary>
	public void OnSelectOffering(int tier)
	{
		if (tier < item.tier || tier > InventoryManager.Instance.totalCatalysts.Length || InventoryManager.Instance.totalCatalysts[tier - 1] <= 0)
		{
			SoundManager.Instance.PlayInterfaceErrorSound();
			return;
		}
		SoundManager.Instance.PlayInterfaceTapSound();
		epic.selectedOfferingTier = tier;
		catalystSelectorScreen.SetActive(false);
		Refresh();
	}

	/// <summary>
	/// Pays the shards, then rolls. Short of shards, the missing ones are offered for credits (one
	/// each); going to the store for credits closes this screen.
	/// </summary>
	private void Pay(double price, Action roll)
	{
		InventoryManager inventory = InventoryManager.Instance;
		if (inventory.TotalShards >= price)
		{
			inventory.TotalShards -= price;
			roll();
			return;
		}
		double missing = price - inventory.TotalShards;
		shardsForCredits.Show(missing, enough =>
		{
			if (!enough)
			{
				OnCloseButton();
				return;
			}
			inventory.totalCredits -= missing;
			inventory.TotalShards = 0;
			roll();
		});
	}

	/// <summary>
	/// The blessings unlocked at the evolution stage that come in this rarity.
	/// </summary>
	private static List<BlessingData> Candidates(BlessingData.Type type)
	{
		return InventoryManager.Instance.blessings.blessings.FindAll(data => data.IsUnlocked() && data.Supports(type));
	}

	/// <summary>
	/// The item gets a blessing of this rarity, one of the candidates.
	/// </summary>
	private void Roll(BlessingData.Type type)
	{
		List<BlessingData> candidates = Candidates(type);
		BlessingData data = candidates[UnityEngine.Random.Range(0, candidates.Count)];
		item.SetBlessing(new Blessing(data, type));
		Refresh();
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
