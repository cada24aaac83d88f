/*
 * Tracks profile portraits in two lists: armor portraits built from the inventory's armors, and
 * unlockable portraits built from a sprite list and categorized by the portraits table. The Load
 * methods fill these lists. UpdateUnlockStatus then applies the saved entries in saveData (id plus
 * viewed flag), and ComputeSaveData rebuilds those entries from the lists. Notifications about
 * unlocked or legendary armor update the armor list, and Unlock marks reward portraits. GetAvatar
 * resolves ids, including an L_ prefix for a legendary frame, and falls back to the default armor
 * portrait.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProfileAvatarManager
{
	/// <summary>
	/// One saved record per unlocked portrait. A locked portrait is implied by having no record.
	/// </summary>
	public struct SaveInfo
	{
		public string id;
		public bool viewed;
	}
	
	/// <summary>
	/// Used as the fallback id in GetAvatar and, in Unlock, as the sign that a lookup found
	/// nothing.
	/// </summary>
	public const string defaultAvatar = "Generic Armor 1";
	
	private List<ProfileAvatar> armorAvatars;
	private List<ProfileAvatar> avatars;
	/// <summary>
	/// Rows of the portraits table, read once here and used only to categorize unlockable
	/// portraits.
	/// </summary>
	private List<CSVData> unlockRules;
	public List<SaveInfo> saveData;

	public ProfileAvatarManager()
	{
		armorAvatars = new List<ProfileAvatar>();
		avatars = new List<ProfileAvatar>();
		saveData = new List<SaveInfo>();
		
		TextAsset csvAsset = Resources.Load<TextAsset>("GameDesign/portraits");
		CSVReadAction csvReadAction = new CSVReadAction(csvAsset.bytes);
		
		unlockRules = csvReadAction.data;
		
		// Registered at construction, so notifications reach this instance from then on.
		NotificationCenter.AddObserver(OnObjectUnlocked, "objectUnlocked");
		NotificationCenter.AddObserver(OnLegendaryCollected, "legendaryCollected");
	}
	
	//-------------------------------------------------------------------------
	//                      LOADING & UPDATING
	//-------------------------------------------------------------------------
	public void LoadArmorAvatars()
	{
		Dictionary<string, Sprite> avatarsDict = SpriteList.LoadSpriteDictionary("SpriteLists/guildAvatars");
	
		InventoryManager inventoryManager = InventoryManager.Instance;
		for (int i = 0; i < inventoryManager.armors.Count; i++)
		{
			var newAvatar = new ProfileAvatar();
			newAvatar.category = ProfileAvatar.Category.Armor;
			newAvatar.id = inventoryManager.armors[i].ItemId;
			newAvatar.unlocked = inventoryManager.armors[i].IsUnlocked;
			newAvatar.hasLegendaryFrame = inventoryManager.armors[i].isLegendary;
			
			string spriteKey = newAvatar.id + "_avatar";
			// Armors with no sprite under "<id>_avatar" are skipped with a warning, so this list
			// can be shorter than the inventory's armors.
			if (avatarsDict.ContainsKey(spriteKey))
			{
				newAvatar.picture = avatarsDict[spriteKey];
				armorAvatars.Add(newAvatar);
			}
			else
			{
				Debug.LogWarning("[ProfileAvatarManager] Cannot find avatar for armor: " + newAvatar.id);
			}
		}
	}
	
	public void LoadUnlockableAvatars()
	{
		Dictionary<string, Sprite> avatarsDict = SpriteList.LoadSpriteDictionary("SpriteLists/avatars_unlockables");

		foreach (var curEntry in avatarsDict)
		{
			var newAvatar = new ProfileAvatar();

			// Every table row is scanned. If several rows share the name, the last match sets the
			// category. With no match, the category stays at its default.
			for(int i=0; i<unlockRules.Count; i++)
			{
				CSVData data = unlockRules[i];
				if(data["portrait_name"] == curEntry.Key)
				{
					// Flag precedence is legendary, then missions, then bundles. A matching row
					// with none of these flags is marked Unusued.
					if(data.IntValue("legendary") == 1)
					{
						newAvatar.category = ProfileAvatar.Category.LegendaryChest;
					}
					else if(data.IntValue("missions") == 1)
					{
						newAvatar.category = ProfileAvatar.Category.Mission;
					}
					else if(data.IntValue("bundles") == 1)
					{
						newAvatar.category = ProfileAvatar.Category.Bundle;
					}
					else
					{
						newAvatar.category = ProfileAvatar.Category.Unusued;
					}
				}
			}
			
			newAvatar.id = curEntry.Key;
			// Starts locked; UpdateUnlockStatus or Unlock sets it later.
			newAvatar.unlocked = false;
			newAvatar.hasLegendaryFrame = false;
			newAvatar.picture = curEntry.Value;
			avatars.Add(newAvatar);
		}
	}

	public void UpdateUnlockStatus()
	{
		for(int i=0; i<armorAvatars.Count; i++)
		{
			ProfileAvatar avatar = armorAvatars[i];
			bool unlockStatusFound = false;
			// Any saved record with this id marks the portrait unlocked and restores its viewed
			// flag.
			for(int j=0; j<saveData.Count; j++)
			{
				if(saveData[j].id == avatar.id)
				{
					avatar.unlocked = true;
					avatar.viewed = saveData[j].viewed;
					unlockStatusFound = true;
				}
			}
			// fallback: check inventory manager as well
			if(!unlockStatusFound)
			{
				InventoryObject inventoryItem = InventoryManager.Instance.GetInventoryItemOfType(avatar.id, ItemType.Armor);
				
				if(inventoryItem!=null && inventoryItem.IsUnlocked)
				{
					avatar.unlocked = true;
					avatar.viewed = false;
					unlockStatusFound = true;
				}
			}
			
			// With no source confirming it, the portrait is forced locked, even if an earlier call
			// had unlocked it.
			if(!unlockStatusFound)
			{
				avatar.unlocked = false;
				avatar.viewed = false;
			}
			// The updated entry is stored back at the same index.
			armorAvatars[i] = avatar;
		}
		
		// Unlockable portraits have only the save data as their source of unlock state.
		for(int i=0; i<avatars.Count; i++)
		{
			ProfileAvatar avatar = avatars[i];
			bool unlockStatusFound = false;
			for(int j=0; j<saveData.Count; j++)
			{
				if(saveData[j].id == avatar.id)
				{
					avatar.unlocked = true;
					avatar.viewed = saveData[j].viewed;
					unlockStatusFound = true;
				}
			}
			
			if(!unlockStatusFound)
			{
				avatar.unlocked = false;
				avatar.viewed = false;
			}
			avatars[i] = avatar;
		}
	}
	
	public List<SaveInfo> ComputeSaveData()
	{
		// Rebuilt from scratch on each call. It returns the same list held in saveData, so later
		// calls change what an earlier caller received.
		saveData.Clear();
		
		for(int i=0; i<armorAvatars.Count; i++)
		{
			if(!armorAvatars[i].unlocked)
			{
				continue;
			}

			SaveInfo info = new SaveInfo();
			info.id = armorAvatars[i].id;
			info.viewed = armorAvatars[i].viewed;
			saveData.Add(info);
		}

		for(int i=0; i<avatars.Count; i++)
		{
			if(!avatars[i].unlocked)
			{
				continue;
			}

			SaveInfo info = new SaveInfo();
			info.id = avatars[i].id;
			info.viewed = avatars[i].viewed;
			saveData.Add(info);
		}
		
		return saveData;
	}

	//-------------------------------------------------------------------------
	//                              GETTERS
	//-------------------------------------------------------------------------
	public ProfileAvatar GetAvatar(string id, bool doFallback = true)
	{
		// Only the id is set, so this entry reads as locked, unframed and without a picture.
		ProfileAvatar defaultEntry = new ProfileAvatar();
		defaultEntry.id = defaultAvatar;
		
		if(string.IsNullOrEmpty(id))
		{
			if(doFallback)
			{
                // List.Find yields the type's default value when no armor carries the default id.
                return armorAvatars.Find(x => x.id == defaultAvatar);
			}

			return defaultEntry;
		}

		bool hasLegendaryFrame = false;
		// For example, "L_X" is looked up as "X", and a match in the armor list comes back with
		// the legendary frame set. Unlockable portraits are returned as stored.
		if (id.StartsWith("L_"))
		{
			id = id.Substring(2);
			hasLegendaryFrame = true;
		}

		for(int i=0; i<armorAvatars.Count; i++)
		{
			if(armorAvatars[i].id == id)
			{
				ProfileAvatar avatar = armorAvatars[i];
				avatar.hasLegendaryFrame = hasLegendaryFrame;
				return avatar;
			}
		}
		
		for(int i=0; i<avatars.Count; i++)
		{
			if(avatars[i].id == id)
			{
				return avatars[i];
			}
		}
		
		// fallback
		if(doFallback)
		{
			// The nested call does not fall back again, so without a default portrait in the lists
			// it returns the bare default entry.
			return GetAvatar(defaultAvatar, false);
		}
		
		return defaultEntry;
	}
	
	public List<ProfileAvatar> GetAvatarsForCategory(ProfileAvatar.Category category, bool lockedOnly = true)
	{
		if(category == ProfileAvatar.Category.Armor)
        {
            // With lockedOnly, only armors not yet unlocked are returned. Otherwise the result is
            // a new list holding all armor portraits.
            if (lockedOnly)
            {
				List<ProfileAvatar> lockedAvatars = new List<ProfileAvatar>();
                armorAvatars.ForEach(x => 
				{
					if (!x.unlocked)
					{
						lockedAvatars.Add(x);
					}
				});
				return lockedAvatars;
            }
            else
            {
                return new List<ProfileAvatar>(armorAvatars);
            }
		}

		List<ProfileAvatar> entries = new List<ProfileAvatar>();
		avatars.ForEach(x => 
		{ 
			// When lockedOnly is false, unlocked portraits of the category are included too.
			if(x.category == category && (!lockedOnly || !x.unlocked))
			{ 
				entries.Add(x); 
			} 
		});
		return entries;
	}
	
	public List<ProfileAvatar> GetAllAvatars()
    {
		List<ProfileAvatar> allAvatars = new List<ProfileAvatar>();
		// Armor portraits come first, then unlockables.
		allAvatars.AddRange(armorAvatars);
		allAvatars.AddRange(avatars);
		return allAvatars;
    }

	public void OnObjectUnlocked(Notification n)
	{
		// Only armor items are handled. The first portrait with a matching id is unlocked, and the
		// search stops there.
		if(n.sender is UpgradableObject)
		{
			UpgradableObject unlockedItem = (UpgradableObject) n.sender;
			
			if(unlockedItem.type == ItemType.Armor)
			{
				for(int i=0; i<armorAvatars.Count; i++)
				{
					ProfileAvatar avatar = armorAvatars[i];
					if(avatar.id == unlockedItem.ItemId)
					{
						avatar.unlocked = true;
						armorAvatars[i] = avatar;
						return;
					}
				}
			}
		}
	}
	
	public void OnLegendaryCollected(Notification n)
	{
		if(n.sender is UpgradableObject)
		{
			UpgradableObject legendaryItem = (UpgradableObject) n.sender;
			
			if(legendaryItem.type == ItemType.Armor)
			{
				for(int i=0; i<armorAvatars.Count; i++)
				{
					ProfileAvatar avatar = armorAvatars[i];
					if(avatar.id == legendaryItem.ItemId)
					{
						avatar.hasLegendaryFrame = true;
						armorAvatars[i] = avatar;
						
						// Only a current avatar id without the prefix can match. It is switched to
						// the L_ form and a profile update is requested, so the prefix is never
						// added twice.
						if (avatar.id == GameManager.Instance.avatarId)
						{
							GameManager.Instance.avatarId = "L_" + avatar.id;
							LoginManager.Instance.RequestUpdateProfile();
						}

						return;
					}
				}
			}
		}
	}

	public void Unlock(BonusObject bonus)
	{
		if(bonus.bonusType != BonusType.ProfilePortrait)
		{
			Debug.LogWarning("[ProfileAvatarManager] Cannot consume this bonus object here.");
			return;
		}
		
		string id = bonus.inventoryItemId;
		ProfileAvatar avatar = GetAvatar(id);
		// Because GetAvatar falls back to the default portrait, the default id here means the
		// lookup failed. This also means the default portrait can't be unlocked through this path.
		if (avatar.id == defaultAvatar)
		{
			Debug.LogWarning("[ProfileAvatarManager] Could not find avatar of id : " + id);
			return;
		}
		
		// Armor portraits are unlocked only through notifications, save data or the inventory.
		if (avatar.category == ProfileAvatar.Category.Armor)
		{
			Debug.LogWarning("[ProfileAvatarManager] Armor avatars don't get unlocked this way.");
			return;
		}

		if (avatar.unlocked)
		{
			Debug.LogWarning("[ProfileAvatarManager] Portrait " + id + " was already unlocked.");
			return;
		}

		// IndexOf finds the stored entry equal to the one returned, so the unlocked copy replaces
		// it in place.
		int avatarIndex = avatars.IndexOf(avatar);
		avatar.unlocked = true;
		avatars[avatarIndex] = avatar;
	}

	public void SetViewed(ProfileAvatar avatar)
	{
		// Every entry with this id in either list is marked viewed, not just the first.
		for(int i=0; i<avatars.Count; i++)
		{
			ProfileAvatar current = avatars[i];
			if(current.id == avatar.id)
			{
				current.viewed = true;
				avatars[i] = current;
			}
		}

		for (int i = 0; i < armorAvatars.Count; i++)
		{
			ProfileAvatar current = armorAvatars[i];
			if (current.id == avatar.id)
			{
				current.viewed = true;
				armorAvatars[i] = current;
			}
		}
	}
}
