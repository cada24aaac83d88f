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

	#region Loading

	/// <summary>
	/// Builds the items of a new player from the game-design tables of GameDesign/Inventory:
	/// skills and the skill tree, the equipment with its perks, artefacts, gems, abilities and
	/// blessings. Every item is locked at level 1, except the starting equipment, which is unlocked
	/// and equipped.
	/// </summary>
	public void LoadItems()
	{
		allSkills = new Dictionary<string, Skill>();
		foreach (CSVData row in CSVLoader.LoadMultiple("GameDesign/Inventory/skills"))
		{
			Skill skill = new Skill();
			skill.type = ItemType.Skill;
			skill.ItemId = row["id"];
			skill.skillName = row["skillName"];
			skill.skillDescription = row["skillDescription"];
			skill.perkName = row["perkName"];
			skill.perkDescription = row["perkDescription"];
			skill.iconFileName = row["iconFileName"];
			skill.isSkillMultiplying = row.IntValue("multiplying") == 1;
			skill.isSkillBonusValue = row.IntValue("bonusValue") == 1;
			skill.isSkillLocal = row.IntValue("local") == 1;
			allSkills[skill.ItemId] = skill;
		}

		skillTree = new List<SkillTreeEntry>[] { new List<SkillTreeEntry>(), new List<SkillTreeEntry>(), new List<SkillTreeEntry>() };
		foreach (CSVData row in CSVLoader.LoadMultiple("GameDesign/Inventory/skillTree"))
		{
			SkillTreeEntry entry = new SkillTreeEntry();
			entry.skill = allSkills[row["skill"]];
			entry.skillType = (SkillType)Enum.Parse(typeof(SkillType), row["branch"]);
			entry.value = row.DoubleValue("value");
			entry.pointsToUnlock = row.IntValue("pointsToUnlock");
			entry.skillIndex = skillTree[(int)entry.skillType].Count;
			skillTree[(int)entry.skillType].Add(entry);
			entry.skill.AddSkillEntryInTree(entry);
		}

		weapons = LoadEquipment("weapons", () => new Weapon());
		armors = LoadEquipment("armors", () => new Armor());
		robots = LoadEquipment("robots", () => new Robot());
		allUpgradableObjectsArray = new List<InventoryObject>();
		allUpgradableObjectsArray.AddRange(weapons);
		allUpgradableObjectsArray.AddRange(armors);
		allUpgradableObjectsArray.AddRange(robots);

		// Perks are listed in the order of the item's perk slots.
		foreach (CSVData row in CSVLoader.LoadMultiple("GameDesign/Inventory/itemPerks"))
		{
			UpgradableObject item = (UpgradableObject)allUpgradableObjectsArray.Find(x => x.ItemId == row["itemId"]);
			PerkInstance perk = new PerkInstance();
			perk.skill = allSkills[row["skill"]];
			perk.unlockLevel = row.IntValue("unlockLevel");
			perk.skillValue = row.DoubleValue("value");
			perk.perkIndex = item.perks.Count;
			item.perks.Add(perk);
			perk.skill.giveSkillAsPerkFromItem(item);
		}

		// Only the starting equipment is unlocked at this point.
		currentWeapon = (Weapon)weapons.Find(x => x.IsUnlocked);
		currentArmor = (Armor)armors.Find(x => x.IsUnlocked);
		currentRobot = (Robot)robots.Find(x => x.IsUnlocked);

		artefacts = new List<Artefact>();
		artefactsDictionary = new Dictionary<string, Artefact>();
		foreach (CSVData row in CSVLoader.LoadMultiple("GameDesign/Inventory/artefacts"))
		{
			Artefact artefact = new Artefact();
			artefact.ItemId = row["id"];
			artefact.itemName = row["itemName"];
			artefact.itemDescription = row["itemDescription"];
			artefact.iconFileName = row["iconFileName"];
			artefact.tier = row.IntValue("tier");
			artefact.isElementalArtefact = row.IntValue("elemental") == 1;
			// The value and the energy cost of each level grow by a fixed step.
			int levels = row.IntValue("levels");
			for (int level = 1; level <= levels; level++)
			{
				artefact.values.Add(row.DoubleValue("value1") + (level - 1) * row.DoubleValue("valueStep"));
				if (level < levels)
				{
					artefact.upgradeCosts.Add(row.DoubleValue("cost1") + (level - 1) * row.DoubleValue("costStep"));
				}
			}
			artefacts.Add(artefact);
			artefactsDictionary[artefact.ItemId] = artefact;
		}

		gems = new List<Gem>();
		gemsForFuse = new Gem[3];
		foreach (CSVData row in CSVLoader.LoadMultiple("GameDesign/Inventory/gems"))
		{
			Gem gem = new Gem(GemTypeFromGemString(row["gemType"]), row.IntValue("level"));
			gem.itemName = row["itemName"];
			gem.valuesForItemType[ItemType.Weapon] = row.DoubleValue("weapon");
			gem.valuesForItemType[ItemType.Armor] = row.DoubleValue("armor");
			gem.valuesForItemType[ItemType.Robot] = row.DoubleValue("robot");
			gems.Add(gem);
		}

		abilities = new List<Ability>();
		foreach (CSVData row in CSVLoader.LoadMultiple("GameDesign/Inventory/abilities"))
		{
			Ability ability = row["id"] == "Shield" ? new ShieldAbility() : new Ability(row["id"]);
			ability.itemName = row["itemName"];
			ability.itemDescription = row["itemDescription"];
			ability.iconFileName = row["iconFileName"];
			ability.CooldownTime = row.DoubleValue("cooldown");
			ability.DurationTime = row.DoubleValue("duration");
			abilities.Add(ability);
		}

		blessings = new BlessingManager();
		foreach (CSVData row in CSVLoader.LoadMultiple("GameDesign/Inventory/blessings"))
		{
			BlessingData data = new BlessingData();
			data.id = row["id"];
			data.skill = allSkills[row["skill"]];
			data.permanent = row.IntValue("permanent") == 1;
			data.unlockStage = row.IntValue("unlockStage");
			data.values[BlessingData.Type.Uncommon] = row.DoubleValue("uncommon");
			data.values[BlessingData.Type.Epic] = row.DoubleValue("epic");
			data.values[BlessingData.Type.Legendary] = row.DoubleValue("legendary");
			blessings.blessings.Add(data);
		}
	}

	/// <summary>
	/// The weapons, armors or robots of a table, locked at level 1; the rows marked "starting" are
	/// unlocked.
	/// </summary>
	private List<InventoryObject> LoadEquipment(string table, Func<UpgradableObject> create)
	{
		List<InventoryObject> items = new List<InventoryObject>();
		foreach (CSVData row in CSVLoader.LoadMultiple("GameDesign/Inventory/" + table))
		{
			UpgradableObject item = create();
			item.ItemId = row["id"];
			item.itemName = row["itemName"];
			item.itemDescription = row["itemDescription"];
			item.tier = row.IntValue("tier");
			item.itemElement = (ElementType)Enum.Parse(typeof(ElementType), row["element"]);
			item.secondaryElement = (ElementType)Enum.Parse(typeof(ElementType), row["secondaryElement"]);
			item.SecondaryElementRatio = row.DoubleValue("secondaryElementRatio");
			item.multiplier = row.DoubleValue("multiplier");
			item.modelName = row["modelName"];
			item.premium = row.IntValue("premium") == 1;
			item.currentLevel = 1;
			item.IsUnlocked = row.IntValue("starting") == 1;
			if (item is Weapon)
			{
				item.skeletonIndex = row.IntValue("skeletonIndex");
			}
			if (item is Robot)
			{
				((Robot)item).AttackInterval = row.DoubleValue("attackInterval");
			}
			items.Add(item);
		}
		return items;
	}

	#endregion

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

	/// <summary>
	/// Tier 1 is always open; a higher tier opens for a type once an item of that type of the tier
	/// below (or higher) is unlocked.
	/// </summary>
	public bool IsTierUnlockedForItemType(int tier, ItemType type)
	{
		return tier <= 1 || GetItemsOfType(type).Any(item => item.IsUnlocked && item.tier >= tier - 1);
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

	//possible upgrades per tab type at the last check, null before the first
	private int[] knownUpgrades;

	/// <summary>
	/// Posts "newUpgradesAvailable" when, for a tab type (weapons to artefacts), more upgrades have
	/// become possible since the last check (that type's new count), or none is left any more (0).
	/// The first check only takes the counts.
	/// </summary>
	public void CheckForNewUpgrades()
	{
		System.Collections.Hashtable changes = new System.Collections.Hashtable();
		int[] counts = new int[(int)ItemType.Artefact + 1];
		for (int i = 0; i < counts.Length; i++)
		{
			counts[i] = GetNumberOfPossibleUpgradesOfType((ItemType)i);
			if (knownUpgrades != null && (counts[i] > knownUpgrades[i] || (counts[i] == 0 && knownUpgrades[i] > 0)))
			{
				changes[(ItemType)i] = counts[i];
			}
		}
		knownUpgrades = counts;
		if (changes.Count > 0)
		{
			NotificationCenter.PostNotification("newUpgradesAvailable", null, changes);
		}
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
		currentWeapon = (Weapon)ValidCurrentObject(currentWeapon, weapons);
	}

	public void ResetCurrentArmor()
	{
		currentArmor = (Armor)ValidCurrentObject(currentArmor, armors);
	}

	public void ResetCurrentRobot()
	{
		currentRobot = (Robot)ValidCurrentObject(currentRobot, robots);
	}

	/// <summary>
	/// The current item while it is one of the list and unlocked, else the first unlocked item of
	/// the list.
	/// </summary>
	private InventoryObject ValidCurrentObject(InventoryObject current, List<InventoryObject> items)
	{
		if (current != null && current.IsUnlocked && items.Contains(current))
		{
			return current;
		}
		return items.Find(item => item.IsUnlocked) ?? current;
	}

	//ids of the items equipped in normal mode, kept while challenge mode is on
	private Dictionary<ItemType, string> currentItemNormalMode = new Dictionary<ItemType, string>();

	/// <summary>
	/// Equips the items of the mode that is on: in challenge mode the items chosen for it (the
	/// normal ones until a choice is made), else the normal ones again. With equipGems, each item
	/// gives its gems back to the stacks and takes the gems chosen for that mode; with
	/// postNotification, "challengeModeChanged" is posted.
	/// </summary>
	public void UpdateCurrentObjectsAccordingToGameMode(bool equipGems, bool postNotification)
	{
		bool challenge = ChallengeManager.Instance.challengeModeOn;
		foreach (ItemType type in new ItemType[] { ItemType.Weapon, ItemType.Armor, ItemType.Robot })
		{
			UpgradableObject current = GetCurrentObjectOfType(type);
			string id;
			if (challenge)
			{
				if (!currentItemNormalMode.ContainsKey(type) && current != null)
				{
					currentItemNormalMode[type] = current.ItemId;
				}
				id = currentItemChallengeMode[type];
			}
			else if (currentItemNormalMode.TryGetValue(type, out id))
			{
				currentItemNormalMode.Remove(type);
			}
			UpgradableObject obj = GetInventoryItemOfType(id, type) as UpgradableObject;
			if (obj != null)
			{
				SetCurrentObject(obj);
			}
		}
		if (equipGems)
		{
			foreach (UpgradableObject obj in allUpgradableObjectsArray)
			{
				obj.UnequipAllGems(false);
				obj.EquipGemsAccordingToGameMode();
			}
		}
		if (postNotification)
		{
			NotificationCenter.PostNotification("challengeModeChanged");
		}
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

	/// <summary>
	/// Opens all the saved chests of the first kind the player holds (bounty, arena gold, silver,
	/// bronze, mystery, legendary); the chest screen comes back here after the last one.
	/// </summary>
	public void OpenAvailableChests(string location)
	{
		GameplayScene scene = GameplayScene.Instance;
		KeyValuePair<long, OpenChestScreen>[] kinds =
		{
			new KeyValuePair<long, OpenChestScreen>(bountyChestNumber, scene.openBountyChestScreen),
			new KeyValuePair<long, OpenChestScreen>(arenaGoldChestNumber, scene.openArenaGoldChestScreen),
			new KeyValuePair<long, OpenChestScreen>(arenaSilverChestNumber, scene.openArenaSilverChestScreen),
			new KeyValuePair<long, OpenChestScreen>(arenaBronzeChestNumber, scene.openArenaBronzeChestScreen),
			new KeyValuePair<long, OpenChestScreen>(mysteryChestNumber, scene.openMysteryChestScreen),
			new KeyValuePair<long, OpenChestScreen>(legendaryChestNumber, scene.openLegendaryChestScreen)
		};
		BonusType[] types = { BonusType.BountyChest, BonusType.ArenaGoldChest, BonusType.ArenaSilverChest, BonusType.ArenaBronzeChest, BonusType.MysteryChest, BonusType.LegendaryChest };
		for (int i = 0; i < kinds.Length; i++)
		{
			if (kinds[i].Key > 0)
			{
				kinds[i].Value.chestsToOpen = (int)kinds[i].Key;
				kinds[i].Value.OpenChest(types[i], location, true);
				return;
			}
		}
	}

	/// <summary>
	/// A weapon, armor or robot drop: any item that is not exclusive (premium), of a tier open for
	/// its type; null when there is none.
	/// </summary>
	public UpgradableObject GetRandomEquipment()
	{
		return RandomItem(allUpgradableObjectsArray.Where(item => !item.premium && IsTierUnlockedForItemType(item.tier, item.type)));
	}

	/// <summary>
	/// A drop of this tier and type that is not exclusive; null when there is none.
	/// </summary>
	public UpgradableObject GetRandomEquipmentOfTierAndType(int tier, ItemType type)
	{
		return RandomItem(GetItemsOfType(type).Where(item => !item.premium && item.tier == tier));
	}

	private UpgradableObject RandomItem(IEnumerable<InventoryObject> items)
	{
		List<InventoryObject> list = items.ToList();
		return list.Count == 0 ? null : (UpgradableObject)list[UnityEngine.Random.Range(0, list.Count)];
	}

	/// <summary>
	/// A legendary drop: an item that is not exclusive, of a tier open for its type, and not
	/// legendary yet; null when there is none.
	/// </summary>
	public UpgradableObject GetRandomLegendaryItemDrop()
	{
		return RandomItem(allUpgradableObjectsArray.Where(item => !item.premium && !item.isLegendary && IsTierUnlockedForItemType(item.tier, item.type)));
	}

	/// <summary>
	/// One of the artefacts not collected yet; null once all are.
	/// </summary>
	public Artefact GetRandomArtefact()
	{
		List<Artefact> locked = artefacts.FindAll(artefact => !artefact.IsUnlocked);
		return locked.Count == 0 ? null : locked[UnityEngine.Random.Range(0, locked.Count)];
	}

	/// <summary>
	/// An artefact of a tier above the player's equipment is not given yet.
	/// </summary>
	public bool ShouldSwitchArtefactForAnotherBonus(Artefact artefact)
	{
		return artefact.tier > GetMaxUnlockedTierEver();
	}

	/// <summary>
	/// A power or a special gem of this level; null when there is no gem of this level.
	/// </summary>
	public Gem GetRandomGemOfLevel(int level)
	{
		List<Gem> ofLevel = gems.FindAll(gem => gem.level == level);
		return ofLevel.Count == 0 ? null : ofLevel[UnityEngine.Random.Range(0, ofLevel.Count)];
	}

	/// <summary>
	/// The items the daily specials can offer: equipment not owned yet, not exclusive (premium),
	/// of a tier open for its type; and, once artefacts are open, the artefacts not owned yet whose
	/// tier the equipment reached. A new list.
	/// </summary>
	public List<InventoryObject> GetDailySpecials()
	{
		List<InventoryObject> items = allUpgradableObjectsArray.Where(item => !item.IsUnlocked && !item.premium && IsTierUnlockedForItemType(item.tier, item.type)).ToList();
		if (GameManager.Instance.IsFeatureUnlocked("artefacts"))
		{
			items.AddRange(artefacts.Where(artefact => !artefact.IsUnlocked && !ShouldSwitchArtefactForAnotherBonus(artefact)));
		}
		return items;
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

	/// <summary>
	/// Fuses the three gems of the fuse slots into one gem of the next level, which is left in the
	/// middle slot (the inventory screen then moves it to its stack), and posts "gemFused". Null,
	/// and nothing changes, while the slots cannot be fused.
	/// </summary>
	public Gem FuseGems()
	{
		Gem fused = GemToFuse();
		if (fused == null)
		{
			return null;
		}
		gemsForFuse[0] = null;
		gemsForFuse[1] = fused;
		gemsForFuse[2] = null;
		NotificationCenter.PostNotification("gemFused", fused);
		return fused;
	}

	/// <summary>
	/// The quick fuse: the gems in hand of this kind, three by three, become gems of the next
	/// level. Returns how many were made.
	/// </summary>
	public int QuickFuse(Gem gem)
	{
		Gem next = GetGem(gem.gemType, gem.level + 1);
		int made = next == null ? 0 : gem.stackSize / 3;
		if (made > 0)
		{
			gem.stackSize -= made * 3;
			next.stackSize += made;
			NotificationCenter.PostNotification("gemFused", next);
		}
		return made;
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

	//credits that getting back one assigned skill point costs
	public const int ResetCreditsPerSkillPoint = 5;

	/// <summary>
	/// Credits for getting back the given number of assigned points.
	/// </summary>
	public int GetResetSkillPointsCost(int points)
	{
		return points * ResetCreditsPerSkillPoint;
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

	//abilities last twice as long until the next stage is loaded
	public bool abilityDurationBoostActive;

	public void ActivateAbilityBoost()
	{
		abilityDurationBoostActive = true;
	}

	/// <summary>
	/// One recharge of every unlocked ability: its cooldown ends, or it gets a charge.
	/// </summary>
	public void RechargeAbilityTimers()
	{
		foreach (Ability ability in abilities)
		{
			if (ability.IsUnlocked)
			{
				ability.BonusRecharge();
			}
		}
	}

	/// <summary>
	/// Each ability opens at its level of GameDesign/featureUnlocks (the ability id is the feature),
	/// from the highest bounty level reached, which the save keeps.
	/// </summary>
	public void UnlockAbilities()
	{
		foreach (Ability ability in abilities)
		{
			ability.IsUnlocked = GameManager.Instance.IsFeatureUnlocked(ability.ItemId);
		}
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

	/// <summary>
	/// Adds minutes of auto tap: from now, or onto the time still running.
	/// </summary>
	public void ActivateAutoTapBoost(int duration)
	{
		autoTapBoostExpiryDate = ExtendBoost(autoTapBoostExpiryDate, duration);
	}

	/// <summary>
	/// Adds minutes of the 2x gold boost.
	/// </summary>
	public void AddGoldBoost(double duration)
	{
		goldBoostExpiryDate = ExtendBoost(goldBoostExpiryDate, duration);
	}

	/// <summary>
	/// Adds minutes of the 4x gold boost.
	/// </summary>
	public void AddGoldBoost4(double duration)
	{
		goldBoost4ExpiryDate = ExtendBoost(goldBoost4ExpiryDate, duration);
	}

	private static DateTime ExtendBoost(DateTime expiry, double minutes)
	{
		DateTime now = DateTime.Now;
		return (expiry > now ? expiry : now).AddMinutes(minutes);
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

	/// <summary>
	/// Full life: the current armor's.
	/// </summary>
	public void ResetLife()
	{
		totalLife = currentArmor.Life;
		currentLife = totalLife;
	}

	/// <summary>
	/// The life left when the single player stage was left, as a part of the current total.
	/// </summary>
	public void RestoreLifeInSinglePlayer()
	{
		totalLife = currentArmor.Life;
		currentLife = totalLife * lifeRatioSinglePlayerMode;
	}

	public void RestoreLifeInTournament()
	{
		totalLife = currentArmor.Life;
		currentLife = totalLife * lifeRatioTournamentMode;
	}

	/// <summary>
	/// A new stage starts without the effects collected in the last one: abilities running from a
	/// bonus stop, and the ability duration boost ends.
	/// </summary>
	public void ResetCollectedObjects()
	{
		foreach (Ability ability in abilities)
		{
			ability.IsInstantActive = false;
		}
		abilityDurationBoostActive = false;
	}

	/// <summary>
	/// Once a frame of a stage: life regeneration, the abilities' timers, and the life ratio kept
	/// for the mode (a stage left now restarts with this life).
	/// </summary>
	public void Update(float delta)
	{
		if (currentLife > 0 && currentLife < totalLife)
		{
			currentLife = Math.Min(totalLife, currentLife + totalLife * GameManager.Instance.currentRegenPercentIncrease / 100 * delta);
		}

		foreach (Ability ability in abilities)
		{
			ability.Update(delta);
		}

		if (totalLife > 0)
		{
			if (GameManager.Instance.currentGameMode == GameMode.SinglePlayer)
			{
				lifeRatioSinglePlayerMode = currentLife / totalLife;
			}
			else if (GameManager.Instance.currentGameMode == GameMode.Tournament)
			{
				lifeRatioTournamentMode = currentLife / totalLife;
			}
		}

		// Gold and energy earned in the stage may make new upgrades possible: the tabs show them.
		CheckForNewUpgrades();
	}

	#endregion
}
