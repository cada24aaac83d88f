/*
 * Describes one level-gated mission read from a table row. It either unlocks a feature or grants a
 * reward built as a BonusObject. A mission starts Locked, and ClaimReward acts only from
 * Completed. It collects the reward, opens a chest screen for some chest rewards, and moves to
 * Claimed. The display helpers return localized requirement and description text and place an
 * icon, mapping feature names to locale keys and sprites when there is no reward object.
 */
using UnityEngine;
using System;

public class Mission
{
	public enum State
	{
		Locked,
		Pending,
		Completed,
		Claimed
	}
	
	public int unlockLevel;
	public string rewardStr;
	public string quantityStr;
	public int rewardAmount;
	public bool unlocksFeature;

	/// <summary>
	/// Set to Locked by the constructor; within this class only ClaimReward changes it, from
	/// Completed to Claimed.
	/// </summary>
	public State state;
	/// <summary>
	/// Stays null for feature-unlocking missions. GetDescription and PlaceIcon branch on that.
	/// </summary>
	public BonusObject reward;

	public Mission(CSVData data)
	{
		// A value of 1 in "Unlock feature" marks a feature mission, and no reward object is built
		// for it.
		unlocksFeature = data.IntValue("Unlock feature") == 1;
		unlockLevel = data.IntValue("Level");
		rewardStr = data["Reward"];
		quantityStr = data["Quantity"];

		if(!unlocksFeature)
		{
			// reward quantity
			try
			{
				rewardAmount = data.IntValue("Quantity");
			}
			catch (Exception)
			{
				// If Quantity can't be read as an integer, the amount defaults to 1. Portrait
				// rewards use the same column as their item id.
				rewardAmount = 1;
			}
			
			CreateBonusObject();
		}
		
		state = State.Locked;
	}
	
	void CreateBonusObject()
	{
		// Prefixes are checked in order. Offering rewards keep the whole reward string as their
		// inventory item id.
		if(rewardStr.StartsWith("offering"))
		{
			reward = new BonusObject();
			reward.bonusType = BonusType.Offering;
			reward.inventoryItemId = rewardStr;
			reward.bonusNumber = rewardAmount;
		}
		else if(rewardStr.StartsWith("monster_gold_timed"))
		{
			reward = new BonusObject();
			reward.bonusType = BonusType.MonsterGoldTimed;
			// For timed monster gold, the number is fixed at 100 and the quantity becomes the
			// duration instead.
			reward.bonusNumber = 100;
			reward.bonusDuration = rewardAmount;
		}
		else
		{
			reward = new BonusObject();
			reward.bonusType = BonusManager.Instance.BonusTypeFromBonusString(rewardStr);
			if(reward.bonusType == BonusType.ProfilePortrait)
			{
				// Portraits take their id from the raw Quantity text, and bonusNumber is left
				// unset.
				reward.inventoryItemId = quantityStr;
			}
			else
			{
				reward.bonusNumber = rewardAmount;
			}
		}
		
		// An unrecognised reward type is only logged; the reward object is still kept.
		if(reward.bonusType == BonusType.None)
		{
			Debug.LogWarning("[Mission] Invalid reward type: " + rewardStr);
		}
	}
	
	public void ClaimReward()
	{
		// Blocks claiming before completion or claiming a second time.
		if(state != State.Completed)
		{
			Debug.LogWarning("[Mission] Cannot claim mission from state: " + state);
			return;
		}
		
		// Feature missions skip analytics and collection but still move to Claimed and save.
		if(!unlocksFeature)
		{
			AnalyticsManager.Instance.SendMissionRewardClaimed(this);

			BonusManager.Instance.Collect(reward);

			// Runs after Collect, so the inventory counts it reads can include the chests just
			// collected.
			HandleChests();
		}

		state = State.Claimed;
		GameStateManager.Instance.SaveToFileWithMaxFrequency();
	}
	
	private void HandleChests()
	{
		GameplayScene gs = GameplayScene.Instance;
		InventoryManager inventory = InventoryManager.Instance;

		switch (reward.bonusType)
		{
			case BonusType.MysteryChest:
				if (InventoryManager.Instance.mysteryChestNumber <= 0) { return; }
				// Opens every chest of this type now in the inventory, whatever the reward amount,
				// and does nothing when none are held.
				gs.openMysteryChestScreen.chestsToOpen = (int)inventory.mysteryChestNumber;
				gs.openMysteryChestScreen.OpenChest(BonusType.MysteryChest, "missions");
				gs.openMysteryChestScreen.transform.SetAsLastSibling();
				break;
			case BonusType.LegendaryChest:
				if (InventoryManager.Instance.legendaryChestNumber <= 0) { return; }
				gs.openLegendaryChestScreen.chestsToOpen = (int)inventory.legendaryChestNumber;
				gs.openLegendaryChestScreen.OpenChest(BonusType.LegendaryChest, "missions");
				gs.openLegendaryChestScreen.transform.SetAsLastSibling();
				break;
			case BonusType.ArenaGoldChest:
				if (InventoryManager.Instance.arenaGoldChestNumber <= 0) { return; }
				gs.openArenaGoldChestScreen.chestsToOpen = (int)InventoryManager.Instance.arenaGoldChestNumber;
				gs.openArenaGoldChestScreen.OpenChest(BonusType.ArenaGoldChest, "missions");
				gs.openArenaGoldChestScreen.transform.SetAsLastSibling();
				break;
			default:
				break;
		}
	}
	
	// taken from MissionEntryView3
	public string GetRequirement()
	{
		return Locale.GetString("MISSION_LEVEL_TARGET", unlockLevel).ToUpper();
	}

	// taken from MissionEntryView3
	public string GetDescription()
	{
		// With a reward, its localized bonus name is used. Without one, the feature name in
		// rewardStr picks a locale key.
		if (reward != null)
		{
			return CommonUtils.GetBonusObjectNameLocalized(reward, true).ToUpper();
		}
		else
		{
			// missions_unlockables
			if(rewardStr == "Fugitive")
			{
				return Locale.GetString("HP_FUGITIVE").ToUpper();
			}
			else if(rewardStr == "Cosmic TV")
			{
				return Locale.GetString("DAILY_ADS_TITILE").ToUpper();
			}
			else if(rewardStr == "Arena")
			{
				return Locale.GetString("ARENA").ToUpper();
			}
			else if(rewardStr == "League of Tappers")
			{
				return Locale.GetString("EVENT_SUBTITLE").ToUpper();
			}
			else if(rewardStr == "Blessings")
			{
				return Locale.GetString("MISSION_BLESSINGS").ToUpper();
			}
			else if (rewardStr == "Evolution")
			{
				return Locale.GetString("EVOLUTION_CHAMBER").ToUpper();
			}
			else if(rewardStr == "Advanced Blessings")
			{
				return Locale.GetString("MISSION_ADVANCED_BLESSINGS").ToUpper();
			}
			else if(rewardStr == "Guilds")
			{
                return Locale.GetString("GUILDS").ToUpper();
            }
			else
			{
				Debug.LogWarning("[MissionEntryView] Cannot find name for: " + rewardStr);
			}
		}
		
		// Names with no mapping are logged, and the raw reward string is shown in upper case.
		return rewardStr.ToUpper();
	}
	
	public void PlaceIcon(RectTransform parent)
	{
		if (reward != null)
		{
			// Reward icons are handed to GraphicsManager along with the parent transform.
			GraphicsManager.Instance.GetBonusSpriteForType(reward.bonusType, reward.inventoryItemId, parent);
		}
		else
		{
			Sprite unlockingSprite = null;
			
			if(rewardStr == "Fugitive")
			{
				unlockingSprite = StaticResources.Instance.fugitive;
			}
			else if(rewardStr == "Cosmic TV")
			{
				unlockingSprite = StaticResources.Instance.cosmicTV;
			}
			else if(rewardStr == "Arena")
			{
				unlockingSprite = StaticResources.Instance.arena;
			}
			else if(rewardStr == "League of Tappers")
			{
				unlockingSprite = StaticResources.Instance.tappersLeague;
			}
			else if(rewardStr == "Blessings")
			{
				unlockingSprite = StaticResources.Instance.blessing;
			}
			else if (rewardStr == "Evolution")
			{
				unlockingSprite = StaticResources.Instance.evolution;
			}
			else if(rewardStr == "Advanced Blessings")
			{
				unlockingSprite = StaticResources.Instance.blessing2;
			}
			else if(rewardStr == "Guilds")
			{
                unlockingSprite = StaticResources.Instance.guilds;
            }
			else
			{
				Debug.LogWarning("[MissionEntryView] Cannot find sprite for unlockable: " + rewardStr);
			}
			
			// Unknown feature names leave the sprite null, so no image is created.
			if(unlockingSprite != null)
			{
				GameObject rewardGameObj = new GameObject("Unlocking");
				UnityEngine.UI.Image rewardImage = rewardGameObj.AddComponent<UnityEngine.UI.Image>();
				rewardImage.sprite = unlockingSprite;
				rewardImage.preserveAspect = true;
				rewardImage.rectTransform.sizeDelta = parent.sizeDelta;
				// Passing false keeps the local layout, so the image takes the parent's size and
				// position rather than its world placement.
				rewardGameObj.transform.SetParent(parent, false);
			}
		}
	}
}
