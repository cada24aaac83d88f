/*
 * Runs a 28-day cycle of daily fugitives. Initialize builds one entry per row of the daily rewards
 * table and gives each valid row the next monster from the game's monster list. GetCurrent picks
 * the entry for currentDay. CanPlay gates play on connectivity, untampered time, the feature
 * unlock and nextEventDate. When today's fugitive is killed, its reward is read and the day
 * advances, rebuilding the list after day 28. The reward then goes either into a chest counter
 * with its opening screen or to the bonus manager, and the game state is saved.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FugitiveManager
{
	/// <summary>
	/// Created lazily on first access. After ResetInstance, the next access builds a fresh manager
	/// with currentDay back at 1 and an empty list until Initialize runs.
	/// </summary>
	private static FugitiveManager _instance;
	public static FugitiveManager Instance
	{
		get
		{
			if (_instance == null)
			{
				Debug.Log("new FugitiveManager()");
				_instance = new FugitiveManager();
			}
			
			return _instance;
		}
	}
	
	public static void ResetInstance()
	{
		_instance = null;
	}
	
	/// <summary>
	/// Indexed by day minus one. Rows that fail to load are stored as null, so positions still line
	/// up with days.
	/// </summary>
	public List<Fugitive> entries;
	public int currentDay = 1;
	public System.DateTime nextEventDate;
	
	public FugitiveManager()
	{
		entries = new List<Fugitive>(28);
	}
	
	public void Initialize()
	{
		entries.Clear();	
		// Monsters are handed out in turn. The exception at the reward check is thrown before a
		// monster is taken, so invalid rows don't use one up.
		List<CSVData> allMonsters = GameManager.Instance.allMonsterParameters;
		int monsterIndex = 0;

		List<CSVData> rewards = CSVLoader.LoadMultiple("GameDesign/Inventory/dailyRewards");
		for(int i=0; i<rewards.Count; i++)
		{
			CSVData entryData = rewards[i];
			
			try
			{
				Fugitive entry = new Fugitive();
				// "reward" field.
				entry.rewardType = BonusManager.Instance.BonusTypeFromBonusString(entryData["reward_type"]);
				entry.rewardCount = entryData.IntValue("number");
				// invalid reward, skip
				if(entry.rewardType == BonusType.None)
				{
					throw new System.Exception("Invalid reward type");
				}
				
				CSVData allMonstersEntry = allMonsters[monsterIndex];
				// Round-robin over the monster list: with 3 monsters, valid days get monsters 0,
				// 1, 2, 0, 1 in order. If the list is empty, the index access throws, so every row
				// becomes null.
				monsterIndex = (monsterIndex+1) % allMonsters.Count;

				entry.monsterID = allMonstersEntry["index"];
				entry.monsterName = allMonstersEntry["monsterName"];
				entry.day = i+1;
				entries.Add(entry);
			}
			catch(System.Exception e)
			{
				Debug.LogWarning("[FugitiveManager] Cannot add fugitive day: " + e.Message);
				// Keeps day-to-index alignment; GetCurrent returns null for this day.
				entries.Add(null);
			}
		}
	}
	
	public Fugitive GetCurrent()
	{
		// currentDay is 1-based. Past the end of the table, for example day 25 of a 20-row table,
		// the result is null.
		if(currentDay <= entries.Count)
		{
			return entries[currentDay-1];
		}
		return null;
	}
	
	public bool CanPlay()
	{
		if(!NetworkWatcher.Instance.hasInternet || NetworkWatcher.Instance.IsTimeTampered())
		{
			return false;
		}
		
		if(!GameManager.Instance.IsFeatureUnlocked("fugitive"))
		{
			return false;
		}
		
		// The cheat path sets nextEventDate to the default DateTime, the earliest value, so this
		// comparison always passes.
		return nextEventDate <= System.DateTime.Now;
	}
	
	private void AdvanceDay()
	{
		currentDay++;
		// Moving past day 28 wraps back to day 1 and rebuilds the entries from the table.
		if(currentDay == 1+28) 
		{
			currentDay = 1;
			Initialize();
		}
		
		if (!Cheats.Instance.fugitiveAlwaysUnlocked)
        {
			nextEventDate = StoreManager.Instance.GetNextDayDate(); // Depends on the server machine day.
		}
		else
		{
			nextEventDate = new System.DateTime();
		}
		
		NotificationsManager.Instance.RefreshSpecialEventNotification();
	}
	
	public void OnTodaysFugitiveKilled()
	{
		// The reward must be read before AdvanceDay, which moves currentDay and would make
		// GetCurrent return the next day's entry.
		BonusObject rewardObj = GetCurrent().GetReward();
		AdvanceDay();
		GameManager.Instance.ResetFugitive();
		BonusType type = rewardObj.bonusType;
		int numToCollect = (int)rewardObj.bonusNumber;
		OpenChestScreen chestToOpen = null;

		// Chest rewards add to the matching inventory counter and open that chest screen. Every
		// other type is collected through BonusManager.
		switch(type)
		{
			case BonusType.ArenaGoldChest:
				chestToOpen = GameplayScene.Instance.openArenaGoldChestScreen;
				InventoryManager.Instance.arenaGoldChestNumber += numToCollect;
				break;
			case BonusType.ArenaSilverChest:
				chestToOpen = GameplayScene.Instance.openArenaSilverChestScreen;
				InventoryManager.Instance.arenaSilverChestNumber += numToCollect;
				break;
			case BonusType.ArenaBronzeChest:
				chestToOpen = GameplayScene.Instance.openArenaBronzeChestScreen;
				InventoryManager.Instance.arenaBronzeChestNumber += numToCollect;
				break;
			case BonusType.BountyChest:
				chestToOpen = GameplayScene.Instance.openBountyChestScreen;
				InventoryManager.Instance.bountyChestNumber += numToCollect;
				break;
				case BonusType.MysteryChest:
				chestToOpen = GameplayScene.Instance.openMysteryChestScreen;
				InventoryManager.Instance.mysteryChestNumber += numToCollect;
				break;
			default:
				BonusObject bonusObject = new BonusObject();
				bonusObject.bonusType = type;
				bonusObject.bonusNumber = numToCollect;
				BonusManager.Instance.Collect(bonusObject);
				break;
		}
		
		if(chestToOpen != null)
		{
			// The screen opens as many chests as were earned. SetAsLastSibling puts it last among
			// its siblings, so it draws over them.
			chestToOpen.chestsToOpen = numToCollect;
			chestToOpen.OpenChest(type, "dailyFugitive");
			chestToOpen.transform.SetAsLastSibling();
		}
		
		// Saves once, after both the day change and the reward are applied.
		GameStateManager.Instance.SaveToFile();
	}
}
