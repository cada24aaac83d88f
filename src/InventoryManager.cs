using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The player's inventory: currencies, chests, items (equipment, artefacts, gems, abilities,
/// skills, blessings), the equipped items, the skill tree, boosts and the hero's life.
/// </summary>
public class InventoryManager
{
	private static InventoryManager _instance;

	public static InventoryManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new InventoryManager();
			}
			return _instance;
		}
	}

	#region Currencies

	public ProtectedDouble totalGold;
	public ProtectedDouble totalCredits;

	private double totalEnergy;
	private double totalShards;

	public double TotalEnergy
	{
		get { return totalEnergy; }
		set { totalEnergy = value; }
	}

	public double TotalShards
	{
		get { return totalShards; }
		set { totalShards = value; }
	}

	//unassigned skill points
	public int skillPoints;

	//points assigned to each branch, indexed by SkillType
	public int[] skillPointsAssigned = new int[Enum.GetValues(typeof(SkillType)).Length];

	//offerings (catalysts) per tier, index tier-1
	public int[] totalCatalysts = new int[5];

	//league event badges won
	public Dictionary<EventBadge, int> medals = new Dictionary<EventBadge, int>();

	//each count doubles the power (damage and life), or only the damage, or only the life
	public int doublePowerCount;
	public int doubleDamageCount;
	public int doubleLifeCount;

	#endregion

	#region Chests

	public long goldChestNumber;
	public long bountyChestNumber;
	public long arenaGoldChestNumber;
	public long arenaSilverChestNumber;
	public long arenaBronzeChestNumber;
	public long mysteryChestNumber;
	public long legendaryChestNumber;

	#endregion

	#region Items

	public List<InventoryObject> weapons = new List<InventoryObject>();
	public List<InventoryObject> armors = new List<InventoryObject>();
	public List<InventoryObject> robots = new List<InventoryObject>();
	//weapons, armors and robots together
	public List<InventoryObject> allUpgradableObjectsArray = new List<InventoryObject>();

	public List<Artefact> artefacts = new List<Artefact>();
	public Dictionary<string, Artefact> artefactsDictionary = new Dictionary<string, Artefact>();

	//one gem per type and level
	public List<Gem> gems = new List<Gem>();

	public List<Ability> abilities = new List<Ability>();

	public Dictionary<string, Skill> allSkills = new Dictionary<string, Skill>();

	//tree entries of the Attack, Defense and AutoAttack branches
	public List<SkillTreeEntry>[] skillTree = new List<SkillTreeEntry>[] { new List<SkillTreeEntry>(), new List<SkillTreeEntry>(), new List<SkillTreeEntry>() };

	public BlessingManager blessings = new BlessingManager();

	public Weapon currentWeapon;
	public Armor currentArmor;
	public Robot currentRobot;

	//ids of the items equipped in challenge mode
	public Dictionary<ItemType, string> currentItemChallengeMode = new Dictionary<ItemType, string>
	{
		{ ItemType.Weapon, null },
		{ ItemType.Armor, null },
		{ ItemType.Robot, null }
	};

	public InventoryScrollViewSorter.SortMode weaponSort;
	public InventoryScrollViewSorter.SortMode armorSort;
	public InventoryScrollViewSorter.SortMode robotSort;

	//the gems put in the three fuse slots
	public Gem[] gemsForFuse = new Gem[3];

	#endregion

	#region Life

	public double currentLife;
	public double totalLife;
	public int currentAmmo;

	//life left when a stage was interrupted, as a ratio of the total
	public double lifeRatioSinglePlayerMode;
	public double lifeRatioTournamentMode;

	#endregion

	#region Boosts

	public bool DamageBoostActive { get; set; }
	public bool DamageBoost4xActive { get; set; }
	public bool DamageBoost8xActive { get; set; }
	public bool PremiumDamageBoostActive { get; set; }
	public bool PremiumDamageBoostActive2 { get; set; }
	public bool PremiumDamageBoostActive3 { get; set; }
	public bool PremiumDamageBoostActive4 { get; set; }
	public bool LifeBoost2xActive { get; set; }
	public bool LifeBoost4xActive { get; set; }
	public bool LifeBoost8xActive { get; set; }

	public DateTime autoTapBoostExpiryDate;
	public DateTime goldBoostExpiryDate;
	public DateTime goldBoost4ExpiryDate;

	public DateTime goldBoostExpiry
	{
		get { return goldBoostExpiryDate; }
		set { goldBoostExpiryDate = value; }
	}

	public bool AutoTapBoostActive
	{
		get { return autoTapBoostExpiryDate > DateTime.Now; }
	}

	#endregion

	private InventoryManager()
	{
		// The gem kinds: power and special, levels 1 to 8.
		foreach (GemType gemType in new GemType[] { GemType.Power, GemType.Special })
		{
			for (int level = 1; level <= 8; level++)
			{
				gems.Add(new Gem(gemType, level));
			}
		}

		abilities.Add(new Ability("Nuke"));
		abilities.Add(new Ability("Heal"));
		abilities.Add(new ShieldAbility());
		abilities.Add(new Ability("Rage"));
		abilities.Add(new Ability("Focus"));
		abilities.Add(new Ability("Overdrive"));
	}

	#region Item queries

	private IEnumerable<InventoryObject> GetItemsOfType(ItemType type)
	{
		switch (type)
		{
			case ItemType.Weapon:
				return weapons;
			case ItemType.Armor:
				return armors;
			case ItemType.Robot:
				return robots;
			case ItemType.Artefact:
				return artefacts.Cast<InventoryObject>();
			case ItemType.Ability:
				return abilities.Cast<InventoryObject>();
			case ItemType.Gem:
				return gems.Cast<InventoryObject>();
			case ItemType.Skill:
				return allSkills.Values.Cast<InventoryObject>();
			default:
				return Enumerable.Empty<InventoryObject>();
		}
	}

	/// <summary>
	/// The item with this id, of any type, or null.
	/// </summary>
	public InventoryObject GetInventoryItem(string itemId)
	{
		if (itemId == null)
		{
			return null;
		}
		foreach (ItemType type in Enum.GetValues(typeof(ItemType)))
		{
			InventoryObject item = GetInventoryItemOfType(itemId, type);
			if (item != null)
			{
				return item;
			}
		}
		return null;
	}

	/// <summary>
	/// The item of this type with this id, or null.
	/// </summary>
	public InventoryObject GetInventoryItemOfType(string itemId, ItemType type)
	{
		if (itemId == null)
		{
			return null;
		}
		return GetItemsOfType(type).FirstOrDefault(item => item.ItemId == itemId);
	}

	public UpgradableObject GetCurrentObjectOfType(ItemType type)
	{
		switch (type)
		{
			case ItemType.Weapon:
				return currentWeapon;
			case ItemType.Armor:
				return currentArmor;
			case ItemType.Robot:
				return currentRobot;
			default:
				return null;
		}
	}

	/// <summary>
	/// Equips the object in its type's slot. In challenge mode its id is also kept as the challenge
	/// item of that type.
	/// </summary>
	public void SetCurrentObject(UpgradableObject obj)
	{
		if (ChallengeManager.Instance.challengeModeOn)
		{
			currentItemChallengeMode[obj.type] = obj.ItemId;
		}
		switch (obj.type)
		{
			case ItemType.Weapon:
				currentWeapon = (Weapon)obj;
				break;
			case ItemType.Armor:
				currentArmor = (Armor)obj;
				break;
			case ItemType.Robot:
				currentRobot = (Robot)obj;
				break;
		}
	}

	public bool IsTierUnlockedForItemType(int tier, ItemType type)
	{
		throw new NotImplementedException("inventory");
	}

	/// <summary>
	/// Whether an unlocked item of this type has exactly this tier.
	/// </summary>
	public bool AreAnyObjectsUnlockedForItemType(int tier, ItemType type)
	{
		return GetItemsOfType(type).Any(item => item.tier == tier && item.IsUnlocked);
	}

	public bool AreUnlockedObjectsOfType(ItemType type)
	{
		return GetItemsOfType(type).Any(item => item.IsUnlocked);
	}

	/// <summary>
	/// How many items of this type can be upgraded now.
	/// </summary>
	public int GetNumberOfPossibleUpgradesOfType(ItemType type)
	{
		if (type == ItemType.Artefact)
		{
			return artefacts.Count(artefact => artefact.IsUpgradePossible());
		}
		return GetItemsOfType(type).OfType<UpgradableObject>().Count(obj => obj.IsUpgradePossible());
	}

	public int GetObjectCountOfType(ItemType type)
	{
		return GetItemsOfType(type).Count();
	}

	public int GetUnlockedObjectCountOfType(ItemType type)
	{
		return GetItemsOfType(type).Count(item => item.IsUnlocked);
	}

	/// <summary>
	/// The highest tier among the unlocked equipment, 1 at least.
	/// </summary>
	public int GetMaxUnlockedTierEver()
	{
		int maxTier = 1;
		foreach (InventoryObject item in allUpgradableObjectsArray)
		{
			if (item.IsUnlocked && item.tier > maxTier)
			{
				maxTier = item.tier;
			}
		}
		return maxTier;
	}

	/// <summary>
	/// The element name used in ids ("fire_artefact", "fireBonus", "fire_items" once lower-cased).
	/// </summary>
	public string ElementStringFromElementType(ElementType element)
	{
		if (element == ElementType.Normal)
		{
			return "Normal";
		}
		return element.ToString();
	}

	public string ElementStringFromElementTypeLocalized(ElementType element)
	{
		return Locale.GetString(string.Format("ELEM_{0}", ElementStringFromElementType(element).ToUpper()));
	}

	/// <summary>
	/// The item type name used in challenge rules ("fire_weapon" once lower-cased).
	/// </summary>
	public string GetItemStringTypeFromType(ItemType type)
	{
		return type.ToString();
	}

	public void ResetCurrentWeapon()
	{
		throw new NotImplementedException("inventory");
	}

	public void ResetCurrentArmor()
	{
		throw new NotImplementedException("inventory");
	}

	public void ResetCurrentRobot()
	{
		throw new NotImplementedException("inventory");
	}

	public void UpdateCurrentObjectsAccordingToGameMode(bool equipGems, bool postNotification)
	{
		throw new NotImplementedException("inventory");
	}

	#endregion

	#region Collecting

	/// <summary>
	/// Collects the item with this id. False when there is none, or when onlyIfLocked is set and the
	/// item is already unlocked.
	/// </summary>
	public bool collectInventoryObject(string itemId, bool onlyIfLocked = false)
	{
		InventoryObject item = GetInventoryItem(itemId);
		if (item == null)
		{
			return false;
		}
		if (onlyIfLocked && item.IsUnlocked)
		{
			return false;
		}
		item.Collect();
		return true;
	}

	/// <summary>
	/// Collects the equipment with this id and makes it legendary.
	/// </summary>
	public bool collectLegendaryObject(string itemId)
	{
		UpgradableObject item = GetInventoryItem(itemId) as UpgradableObject;
		if (item == null)
		{
			return false;
		}
		item.isLegendary = true;
		item.Collect();
		return true;
	}

	public void OpenAvailableChests(string location)
	{
		throw new NotImplementedException("store");
	}

	public UpgradableObject GetRandomEquipment()
	{
		throw new NotImplementedException("store");
	}

	public UpgradableObject GetRandomEquipmentOfTierAndType(int tier, ItemType type)
	{
		throw new NotImplementedException("store");
	}

	public UpgradableObject GetRandomLegendaryItemDrop()
	{
		throw new NotImplementedException("store");
	}

	public Artefact GetRandomArtefact()
	{
		throw new NotImplementedException("store");
	}

	public bool ShouldSwitchArtefactForAnotherBonus(Artefact artefact)
	{
		throw new NotImplementedException("store");
	}

	public Gem GetRandomGemOfLevel(int level)
	{
		throw new NotImplementedException("store");
	}

	public List<InventoryObject> GetDailySpecials()
	{
		throw new NotImplementedException("store");
	}

	#endregion

	#region Gems

	public Gem GetGem(GemType gemType, int level)
	{
		return gems.Find(gem => gem.gemType == gemType && gem.level == level);
	}

	public string GetGemIdForLevelAndType(int level, GemType gemType)
	{
		return string.Format("{0}:{1}", (int)gemType, level);
	}

	public static string GemStringNotLocalizedFromGemType(GemType gemType)
	{
		return gemType.ToString();
	}

	public static GemType GemTypeFromGemString(string gemString)
	{
		return (GemType)Enum.Parse(typeof(GemType), gemString, true);
	}

	/// <summary>
	/// The first special gem kind with gems in hand, or null.
	/// </summary>
	public Gem GetFirstSpecialGem()
	{
		return gems.Find(gem => gem.gemType == GemType.Special && gem.stackSize > 0);
	}

	/// <summary>
	/// The gem kinds with gems in hand.
	/// </summary>
	public List<Gem> GetCurrentGems()
	{
		return gems.FindAll(gem => gem.stackSize > 0);
	}

	/// <summary>
	/// The number of gems in hand.
	/// </summary>
	public int GetCurrentGemsNumber()
	{
		return gems.Sum(gem => gem.stackSize);
	}

	/// <summary>
	/// Whether the player owns any gem, in hand or equipped.
	/// </summary>
	public bool HasGems()
	{
		return gems.Any(gem => gem.stackSize > 0 || gem.equippedGemsNumber > 0);
	}

	/// <summary>
	/// The gem that the three fuse slots make: three gems of one kind give one of the next level.
	/// Null while the slots do not hold that, or at the last level.
	/// </summary>
	public Gem GemToFuse()
	{
		Gem first = gemsForFuse[0];
		if (first == null)
		{
			return null;
		}
		for (int i = 1; i < gemsForFuse.Length; i++)
		{
			if (gemsForFuse[i] != first)
			{
				return null;
			}
		}
		return GetGem(first.gemType, first.level + 1);
	}

	/// <summary>
	/// Puts a gem in a fuse slot (1-based). The gem is already out of its stack; a gem it replaces
	/// goes back to its stack.
	/// </summary>
	public void AddGemToFuseSlot(Gem gem, int slot)
	{
		if (gemsForFuse[slot - 1] != null)
		{
			gemsForFuse[slot - 1].stackSize++;
		}
		gemsForFuse[slot - 1] = gem;
	}

	/// <summary>
	/// Empties a fuse slot (1-based). The gem is not returned to its stack: the caller holds it.
	/// </summary>
	public void RemoveGemFromFuseSlot(int slot)
	{
		gemsForFuse[slot - 1] = null;
	}

	#endregion

	#region Skills

	/// <summary>
	/// Moves a free point to the branch. Announces the tree entry that the point unlocks.
	/// </summary>
	public void AssignSkillPointOnSkillType(SkillType skillType)
	{
		if (skillPoints <= 0)
		{
			return;
		}
		skillPoints--;
		skillPointsAssigned[(int)skillType]++;
		foreach (SkillTreeEntry entry in skillTree[(int)skillType])
		{
			if (entry.pointsToUnlock == skillPointsAssigned[(int)skillType])
			{
				NotificationCenter.PostNotification("skillUnlocked", entry);
			}
		}
		NotificationCenter.PostNotification("skillPointsChanged");
	}

	/// <summary>
	/// A branch is complete once its points reach its last entry.
	/// </summary>
	public bool isSkillBranchComplete(SkillType skillType)
	{
		List<SkillTreeEntry> entries = skillTree[(int)skillType];
		if (entries.Count == 0)
		{
			return true;
		}
		return skillPointsAssigned[(int)skillType] >= entries[entries.Count - 1].pointsToUnlock;
	}

	public bool AllSkillBranchesFull()
	{
		return isSkillBranchComplete(SkillType.Attack) && isSkillBranchComplete(SkillType.Defense) && isSkillBranchComplete(SkillType.AutoAttack);
	}

	/// <summary>
	/// Free and assigned points together.
	/// </summary>
	public int GetTotalNumberOfSkillPoints()
	{
		return skillPoints + skillPointsAssigned.Sum();
	}

	public int GetResetSkillPointsCost(int points)
	{
		throw new NotImplementedException("inventory");
	}

	/// <summary>
	/// Pays the reset in credits and gives every assigned point back.
	/// </summary>
	public void ResetSkillPoints()
	{
		int assigned = skillPointsAssigned.Sum();
		totalCredits -= GetResetSkillPointsCost(assigned);
		skillPoints += assigned;
		for (int i = 0; i < skillPointsAssigned.Length; i++)
		{
			skillPointsAssigned[i] = 0;
		}
		NotificationCenter.PostNotification("skillPointsChanged");
	}

	#endregion

	#region Abilities

	private Ability GetAbility(string abilityId)
	{
		return (Ability)GetInventoryItemOfType(abilityId, ItemType.Ability);
	}

	public Ability getNukeAbility()
	{
		return GetAbility("Nuke");
	}

	public Ability getHealAbility()
	{
		return GetAbility("Heal");
	}

	public Ability getShieldAbility()
	{
		return GetAbility("Shield");
	}

	public Ability getExtraDPTAbility()
	{
		return GetAbility("Rage");
	}

	public Ability getExtraCCAbility()
	{
		return GetAbility("Focus");
	}

	public Ability getAutoFireAbility()
	{
		return GetAbility("Overdrive");
	}

	public void ActivateAbilityBoost()
	{
		throw new NotImplementedException("stage");
	}

	public void RechargeAbilityTimers()
	{
		throw new NotImplementedException("stage");
	}

	#endregion

	#region Boost activation

	public void ActivateDamageBoost()
	{
		DamageBoostActive = true;
		NotificationCenter.PostNotification("damageBoostChanged");
	}

	public void ActivateDamageBoost4x()
	{
		DamageBoost4xActive = true;
		NotificationCenter.PostNotification("damageBoostChanged");
	}

	public void ActivateDamageBoost8x()
	{
		DamageBoost8xActive = true;
		NotificationCenter.PostNotification("damageBoostChanged");
	}

	public void ActivatePremiumDamageBoost()
	{
		PremiumDamageBoostActive = true;
		NotificationCenter.PostNotification("damageBoostChanged");
	}

	public void ActivatePremiumDamageBoost2()
	{
		PremiumDamageBoostActive2 = true;
		NotificationCenter.PostNotification("damageBoostChanged");
	}

	public void ActivatePremiumDamageBoost3()
	{
		PremiumDamageBoostActive3 = true;
		NotificationCenter.PostNotification("damageBoostChanged");
	}

	public void ActivatePremiumDamageBoost4()
	{
		PremiumDamageBoostActive4 = true;
		NotificationCenter.PostNotification("damageBoostChanged");
	}

	public void ActivateLifeBoost2x()
	{
		LifeBoost2xActive = true;
		NotificationCenter.PostNotification("lifeBoostChanged");
	}

	public void ActivateLifeBoost4x()
	{
		LifeBoost4xActive = true;
		NotificationCenter.PostNotification("lifeBoostChanged");
	}

	public void ActivateLifeBoost8x()
	{
		LifeBoost8xActive = true;
		NotificationCenter.PostNotification("lifeBoostChanged");
	}

	public void ActivateAutoTapBoost(int duration)
	{
		throw new NotImplementedException("store");
	}

	public void AddGoldBoost(double duration)
	{
		throw new NotImplementedException("store");
	}

	public void AddGoldBoost4(double duration)
	{
		throw new NotImplementedException("store");
	}

	/// <summary>
	/// The names of the active boosts.
	/// </summary>
	public List<string> GetActiveBoosts()
	{
		List<string> boosts = new List<string>();
		if (DamageBoostActive) boosts.Add("DamageBoost");
		if (DamageBoost4xActive) boosts.Add("DamageBoost4x");
		if (DamageBoost8xActive) boosts.Add("DamageBoost8x");
		if (PremiumDamageBoostActive) boosts.Add("PremiumDamageBoost");
		if (PremiumDamageBoostActive2) boosts.Add("PremiumDamageBoost2");
		if (PremiumDamageBoostActive3) boosts.Add("PremiumDamageBoost3");
		if (PremiumDamageBoostActive4) boosts.Add("PremiumDamageBoost4");
		if (LifeBoost2xActive) boosts.Add("LifeBoost2x");
		if (LifeBoost4xActive) boosts.Add("LifeBoost4x");
		if (LifeBoost8xActive) boosts.Add("LifeBoost8x");
		if (AutoTapBoostActive) boosts.Add("AutoTapBoost");
		if (goldBoostExpiryDate > DateTime.Now) boosts.Add("GoldBoost");
		if (goldBoost4ExpiryDate > DateTime.Now) boosts.Add("GoldBoost4");
		return boosts;
	}

	#endregion

	#region Life and stage

	public void ResetLife()
	{
		throw new NotImplementedException("stage");
	}

	public void RestoreLifeInSinglePlayer()
	{
		throw new NotImplementedException("stage");
	}

	public void RestoreLifeInTournament()
	{
		throw new NotImplementedException("stage");
	}

	public void ResetCollectedObjects()
	{
		throw new NotImplementedException("stage");
	}

	public void Update(float delta)
	{
		throw new NotImplementedException("stage");
	}

	#endregion
}
