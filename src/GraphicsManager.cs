/*
 * Central store for the game's UI and monster graphics. Each Load method fills one cache from
 * Unity Resources or sprite lists, and the matching Get method reads from that cache, so each Load
 * call must come before its Get calls. Bonus, store and inventory methods turn game types into a
 * new UI object placed under a given RectTransform. The greyscale helpers reuse the material and
 * colours set by LoadGrayscaleMaterial. Newsfeed images are cached in memory and mirrored to files
 * on disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;


public class GraphicsManager
{
	/// <summary>
	/// Lazily created by Instance and cleared by ResetInstance; every cache below belongs to this
	/// one object.
	/// </summary>
	private static GraphicsManager _instance;

	/// <summary>
	/// Spine monster objects keyed by the monster's "index" column, or by the id given to
	/// SideLoadMonster.
	/// </summary>
	private Dictionary<string, SpineMonsterGraphicalObject> monsterModels;

	/// <summary>
	/// Portrait textures keyed by texture name from the MonsterIcons folder, or by a side-loaded
	/// monster id.
	/// </summary>
	private Dictionary<string, Texture2D> monsterPortraits;

	/// <summary>
	/// Two rows of eight sprites, indexed as [(int)GemType][level - 1]; filled by LoadGemSprites.
	/// </summary>
	public Sprite[][] gemSprites;

	private Dictionary<ElementType, Sprite> elementSprites;

	/// <summary>
	/// Lazy path-to-sprite cache used by GetOtherSprite; a failed load stays stored as null.
	/// </summary>
	private Dictionary<string, Sprite> otherSprites;

	/// <summary>
	/// Three sprites for skill point progress, indexed 0 to 2.
	/// </summary>
	private Sprite[] skillProgressSprites;

	private Material graySpriteMaterialETC1;

	private Material graySpriteMaterial;

	/// <summary>
	/// Tint used with the grey material for locked or disabled images; set by
	/// LoadGrayscaleMaterial.
	/// </summary>
	private Color graySpriteColor;

	/// <summary>
	/// White at 0.55 alpha once LoadGrayscaleMaterial runs; until then it is default(Color), all
	/// zeros.
	/// </summary>
	private Color alphaSpriteColor;

	private Dictionary<string, Sprite> artefactSprites;

	private Dictionary<string, Sprite> skillSprites;

	private Dictionary<string, Sprite> skillSpritesBig;

	private Dictionary<string, Sprite> bulletSprites;

	private Dictionary<string, Sprite> armorSprites;

	private Dictionary<string, Sprite> petSprites;

	/// <summary>
	/// Ordered so that VIP level n maps to index n - 1.
	/// </summary>
	private List<Sprite> vipMedalSprites;

	private Dictionary<string, Sprite> eventBadges;

	private Dictionary<string, Sprite> blessingSprites;

	/// <summary>
	/// Decoded newsfeed textures keyed by the same address used for their file name on disk.
	/// </summary>
	private Dictionary<string, Texture2D> newsfeedImages;

    public ProfileAvatarManager avatars;

    /// <summary>
    /// Builds only the background manager, the newsfeed cache and the avatar manager; every other
    /// cache stays null until its Load method runs.
    /// </summary>
    private GraphicsManager()
    {
        backgrounds = new BackgroundManager();
        // Background infos are read as soon as the singleton exists, so backgrounds is usable
        // without any other Load call.
        backgrounds.LoadLocalInfos();
        newsfeedImages = new Dictionary<string, Texture2D>();
        avatars = new ProfileAvatarManager();
    }

	/// <summary>
	/// Not locked, so the first access from any thread creates the instance.
	/// </summary>
	public static GraphicsManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GraphicsManager();
			}
			return _instance;
		}
	}

	/// <summary>
	/// The next Instance access builds a fresh object, so every Load method has to be called again
	/// before the Get methods work.
	/// </summary>
	public static void ResetInstance()
	{
		_instance = null;
	}

    public BackgroundManager backgrounds { get; protected set; }

	/// <summary>
	/// Creates one Spine object per monster row and places it at the gameplay scene's monster
	/// position; when the test-run cheat is set it returns before creating monsterModels.
	/// </summary>
	public void LoadMonsterModels()
	{
		if (Cheats.Instance.testRun)
		{
			return;
		}
		monsterModels = new Dictionary<string, SpineMonsterGraphicalObject>();
		foreach (CSVData monsterRow in GameManager.Instance.allMonsterParameters)
		{
			// Rows with an empty or null index are skipped; a later row with the same index
			// replaces the earlier object.
			string monsterIndex = monsterRow["index"];
			if (!string.IsNullOrEmpty(monsterIndex))
			{
				string skeletonDataName = monsterRow["skeleton"];
				string skin = monsterRow["skin"];
				SpineMonsterGraphicalObject spineMonsterGraphicalObject = SpineMonsterGraphicalObject.CreateMonsterGraphicalObject(skeletonDataName, skin);
				spineMonsterGraphicalObject.transform.position = GameplayScene.Instance.GetMonsterPosition();
				monsterModels[monsterIndex] = spineMonsterGraphicalObject;
			}
		}
	}

	/// <summary>
	/// Needs monsterModels to exist already, since its count sets the starting capacity of the
	/// portrait dictionary.
	/// </summary>
	public void LoadMonsterIcons()
	{
		monsterPortraits = new Dictionary<string, Texture2D>(monsterModels.Count);
		UnityEngine.Object[] iconAssets = Resources.LoadAll("MonsterIcons");
		foreach (UnityEngine.Object asset in iconAssets)
		{
			// A loaded asset that is not a Texture2D throws InvalidCastException on the cast; it
			// is logged and the loop continues with the next asset.
			try
			{
				Texture2D texture2D = (Texture2D)asset;
				// Keyed by the texture's asset name, so the file name must equal the monster id
				// that GetMonsterPortrait is asked for.
				monsterPortraits[texture2D.name] = texture2D;
			}
			catch (Exception e)
			{
				Debug.LogWarning("[GraphicsManager] Could not load monster icon: " + e.Message);
			}
		}
	}

	/// <summary>
	/// Adds a monster outside the CSV data; an id already in monsterModels is kept as is and the
	/// call does nothing but warn.
	/// </summary>
	public void SideLoadMonster(GameObject monsterPrefab, string monsterId, string skeleton, string skin, Texture2D portrait)
	{
		if (monsterModels.ContainsKey(monsterId))
		{
			Debug.LogWarning("Monster " + monsterId + " already exists. Will not load.");
			return;
		}
		SpineMonsterGraphicalObject prefabModel = monsterPrefab.GetComponent<SpineMonsterGraphicalObject>();
		// Builds from the prefab's SpineMonsterGraphicalObject with the given skin; the skeleton
		// argument is not used here.
		SpineMonsterGraphicalObject model = SpineMonsterGraphicalObject.CreateMonsterGraphicalObject(prefabModel, skin);
		monsterModels[monsterId] = model;
		// Sets the portrait even if one with this id came from LoadMonsterIcons.
		monsterPortraits[monsterId] = portrait;
	}

	public void LoadVipSprites()
	{
		vipMedalSprites = SpriteList.LoadSpriteList("SpriteLists/vipMedals");
	}

	public void LoadEventBadgeSprites()
	{
		eventBadges = SpriteList.LoadSpriteDictionary("SpriteLists/eventBadges");
	}

	public void LoadBlessingSprites()
	{
		blessingSprites = SpriteList.LoadSpriteDictionary("SpriteLists/blessings");
	}

	/// <summary>
	/// Row 0 loads from the "4" folder and row 1 from the "3" folder; for i = 0 the paths are
	/// "Sprites/gems/4/41" and "Sprites/gems/3/31", up to "48" and "38" for i = 7.
	/// </summary>
	public void LoadGemSprites()
	{
		gemSprites = new Sprite[2][];
		gemSprites[0] = new Sprite[8];
		gemSprites[1] = new Sprite[8];
		for (int i = 0; i < 8; i++)
		{
			gemSprites[0][i] = Resources.Load<Sprite>(string.Format("Sprites/gems/4/4{0}", i + 1));
			gemSprites[1][i] = Resources.Load<Sprite>(string.Format("Sprites/gems/3/3{0}", i + 1));
		}
	}

	public void LoadSpriteLists()
	{
		skillSprites = SpriteList.LoadSpriteDictionary("SpriteLists/skillIconsSmall");
		skillSpritesBig = SpriteList.LoadSpriteDictionary("SpriteLists/skillIconsBig");
		artefactSprites = SpriteList.LoadSpriteDictionary("SpriteLists/artefacts");
		bulletSprites = SpriteList.LoadSpriteDictionary("SpriteLists/bullets");
		armorSprites = SpriteList.LoadSpriteDictionary("SpriteLists/armors");
		petSprites = SpriteList.LoadSpriteDictionary("SpriteLists/pets");
	}

	/// <summary>
	/// Each ElementType maps to a file; Mech uses the file named "tech".
	/// </summary>
	public void LoadElementSprites()
	{
		elementSprites = new Dictionary<ElementType, Sprite>(6);
		elementSprites[ElementType.Fire] = Resources.Load<Sprite>("Sprites/elements/fire");
		elementSprites[ElementType.Water] = Resources.Load<Sprite>("Sprites/elements/water");
		elementSprites[ElementType.Bio] = Resources.Load<Sprite>("Sprites/elements/bio");
		elementSprites[ElementType.Mech] = Resources.Load<Sprite>("Sprites/elements/tech");
		elementSprites[ElementType.Light] = Resources.Load<Sprite>("Sprites/elements/light");
		elementSprites[ElementType.Dark] = Resources.Load<Sprite>("Sprites/elements/dark");
		elementSprites[ElementType.Common] = Resources.Load<Sprite>("Sprites/elements/common");
	}

	public void LoadSkillProgressSprites()
	{
		// Paths run from active_skill_point_01 to active_skill_point_03 for i = 0 to 2.
		skillProgressSprites = new Sprite[3];
		for (int i = 0; i < 3; i++)
		{
			skillProgressSprites[i] = Resources.Load<Sprite>(string.Format("Sprites/skills/active_skill_point_0{0}", i + 1));
		}
	}

	/// <summary>
	/// Like the other named getters, returns null for an unknown key but throws if its Load method
	/// has not run yet, because the dictionary is still null.
	/// </summary>
	public Sprite GetPetSprite(string name)
	{
		if (petSprites.ContainsKey(name))
		{
			return petSprites[name];
		}
		return null;
	}

	public Texture2D GetMonsterPortrait(string monsterId)
	{
		if (monsterPortraits.ContainsKey(monsterId))
		{
			return monsterPortraits[monsterId];
		}
		return null;
	}

	/// <summary>
	/// A null or empty id returns null before the dictionary is read.
	/// </summary>
	public TBGraphicalObject GetMonsterModel(string monsterId)
	{
		if (string.IsNullOrEmpty(monsterId))
		{
			return null;
		}
		if (monsterModels.ContainsKey(monsterId))
		{
			return monsterModels[monsterId];
		}
		return null;
	}

	/// <summary>
	/// No bounds check: the GemType's integer value must be 0 or 1 and level must be 1 to 8, for
	/// example level 3 reads column 2; anything else throws IndexOutOfRangeException.
	/// </summary>
	public Sprite GetGemSprite(GemType type, int level)
	{
		return gemSprites[(int)type][level - 1];
	}

	public Sprite GetElementSprite(ElementType type)
	{
		if (elementSprites.ContainsKey(type))
		{
			return elementSprites[type];
		}
		return null;
	}

	/// <summary>
	/// bigSprite chooses between the big and small icon sets; a missing name gives null.
	/// </summary>
	public Sprite GetSkillSprite(string name, bool bigSprite = false)
	{
		try
		{
			if (bigSprite)
			{
				if (skillSpritesBig.ContainsKey(name))
				{
					return skillSpritesBig[name];
				}
			}
			else if (skillSprites.ContainsKey(name))
			{
				return skillSprites[name];
			}
		}
		catch (Exception e)
		{
			Debug.LogWarning("[GraphicsManager] Cannot fetch sprite for skill: " + name + " -- " + e.Message);
		}
		return null;
	}

	public Sprite GetArtefactSprite(string name)
	{
		if (artefactSprites.ContainsKey(name))
		{
			return artefactSprites[name];
		}
		return null;
	}

	public Sprite GetArmorSprite(string name)
	{
		if (armorSprites.ContainsKey(name))
		{
			return armorSprites[name];
		}
		return null;
	}

	/// <summary>
	/// Valid indexes are 0 to 2; others throw.
	/// </summary>
	public Sprite GetSkillProgressSprite(int index)
	{
		return skillProgressSprites[index];
	}

	public Sprite GetBulletSprite(string name)
	{
		if (bulletSprites.ContainsKey(name))
		{
			return bulletSprites[name];
		}
		return null;
	}

	/// <summary>
	/// Loads on first request and caches the result, so later calls for the same path skip
	/// Resources.Load.
	/// </summary>
	public Sprite GetOtherSprite(string path)
	{
		if (otherSprites == null)
		{
			otherSprites = new Dictionary<string, Sprite>();
		}
		if (!otherSprites.ContainsKey(path))
		{
			otherSprites[path] = Resources.Load<Sprite>(path);
			// A missing asset is stored as null, so the error is logged only once per path and
			// later calls return null silently.
			if (otherSprites[path] == null)
			{
				Debug.LogError("failed to load sprite at " + path);
			}
		}
		return otherSprites[path];
	}

	/// <summary>
	/// Level 1 returns the first medal; level 0, negative levels and levels beyond the loaded list
	/// return null.
	/// </summary>
	public Sprite GetVipMedalSprite(int vipLevel)
	{
		if (vipLevel <= 0 || vipLevel > vipMedalSprites.Count)
		{
			return null;
		}
		return vipMedalSprites[vipLevel - 1];
	}

	/// <summary>
	/// The enum value is turned into a sprite-list name by GameEventBadges.GetName before the
	/// lookup.
	/// </summary>
	public Sprite GetEventBadge(EventBadge badge)
	{
		string name = GameEventBadges.GetName(badge);
		if (eventBadges.ContainsKey(name))
		{
			return eventBadges[name];
		}
		return null;
	}

	public Sprite GetBlessingSprite(string id)
	{
		if (blessingSprites.ContainsKey(id))
		{
			return blessingSprites[id];
		}
		return null;
	}

	/// <summary>
	/// Reads the gameplay scene's sprite dictionary; on a miss it logs an error and returns null,
	/// which callers treat as "no sprite".
	/// </summary>
	public Sprite GetSpritefromDictionary(string name)
	{
		Sprite value;
		if (!GameplayScene.Instance.spritesDictionary.TryGetValue(name, out value))
		{
			Debug.LogError(string.Format("Sprite {0} not found in dictionary", name));
		}
		return value;
	}

	/// <summary>
	/// Places a new Image named BonusSprite under parentTransform for shop-style bonus types; types
	/// not listed here, or ones whose sprite lookup returns null, are passed to
	/// GetCollectableBonusSpriteForType instead.
	/// </summary>
	public void GetBonusSpriteForType(BonusType type, string inventoryId, RectTransform parentTransform, bool fitInParent = false)
	{
		Sprite sprite = null;
		switch (type)
		{
		case BonusType.Gold:
		case BonusType.GoldBig:
			sprite = GetSpritefromDictionary("drops/gold_icon");
			break;
		case BonusType.Credits:
			sprite = GetSpritefromDictionary("shop/credits-1");
			break;
		case BonusType.GemStackPower:
			sprite = GetSpritefromDictionary("shop/gems-red");
			break;
		case BonusType.GemStackSpecial:
			sprite = GetSpritefromDictionary("shop/gems-blue");
			break;
		case BonusType.GoldBoost:
		case BonusType.GoldBoost4:
			sprite = GetSpritefromDictionary("shop/2x-gold");
			break;
		case BonusType.AutoTapBoost:
			sprite = GetSpritefromDictionary("shop/robo_finger");
			break;
		case BonusType.DamageBoost:
		case BonusType.PremiumDamageBoost:
		case BonusType.DoubleDamage:
		case BonusType.PremiumDamageBoost2:
		case BonusType.PremiumDamageBoost3:
		case BonusType.PremiumDamageBoost4:
		case BonusType.DamageBoost4x:
		case BonusType.DamageBoost8x:
			sprite = GetSpritefromDictionary("shop/2x-damage");
			break;
		case BonusType.DoubleLife:
		case BonusType.LifeBoost2x:
		case BonusType.LifeBoost4x:
		case BonusType.LifeBoost8x:
			sprite = GetSpritefromDictionary("shop/2x-life");
			break;
		case BonusType.AbilityDurationBoost:
			sprite = GetSpritefromDictionary("shop/2x-duration");
			break;
		case BonusType.ResetAbilityTimers:
			sprite = GetSpritefromDictionary("shop/2x-duration");
			break;
		// The ability charge types take their icons from Resources through the GetOtherSprite
		// cache, not from the scene dictionary.
		case BonusType.NukeCharge:
			sprite = GetOtherSprite("Sprites/hud/abilityIcons/Fat_NUKE");
			break;
		case BonusType.HealCharge:
			sprite = GetOtherSprite("Sprites/hud/abilityIcons/HEAL_serum");
			break;
		case BonusType.ShieldCharge:
			sprite = GetOtherSprite("Sprites/hud/abilityIcons/SHIELD_orb");
			break;
		case BonusType.ExtraDPT:
		case BonusType.ExtraDPTCharge:
			sprite = GetOtherSprite("Sprites/hud/abilityIcons/RAGE_venom");
			break;
		case BonusType.ExtraCC:
		case BonusType.ExtraCCCharge:
			sprite = GetOtherSprite("Sprites/hud/abilityIcons/FOCUS_eye_implant");
			break;
		case BonusType.AutoFire:
		case BonusType.AutoFireCharge:
			sprite = GetOtherSprite("Sprites/hud/abilityIcons/OVERDRIVE_carrot");
			break;
		case BonusType.MonsterGoldBoostPermanent:
			sprite = GetSpritefromDictionary("shop/monster_gold");
			break;
		case BonusType.SkipAdsPermanent:
			sprite = GetSpritefromDictionary("shop/no_ads_glasses");
			break;
		case BonusType.SkipLevelsBoost:
			sprite = GetArtefactSprite("Artefact_TimejumpShoes");
			break;
		case BonusType.EnergyBoostPermanent:
			sprite = GetSpritefromDictionary("shop/energy_boost");
			break;
		case BonusType.AutoAttackBoostPermanent:
			sprite = GetSpritefromDictionary("shop/auto_tap_boost");
			break;
		case BonusType.CreditBoostPermanent:
			sprite = GetSpritefromDictionary("shop/credits_boost");
			break;
		case BonusType.VipPointsBoost:
			sprite = GetSpritefromDictionary("shop/vip_points_boost");
			break;
		case BonusType.GoldBoostPermanent:
			sprite = GetSpritefromDictionary("shop/2x-gold");
			break;
		case BonusType.IdleGoldBoostPermanent:
			sprite = GetSpritefromDictionary("shop/idle_gold_boost");
			break;
		case BonusType.DailyAdsTimeBoost:
			sprite = GetSpritefromDictionary("shop/daily_ads_boost");
			break;
		case BonusType.FugitiveRewardsBoost:
			sprite = GetSpritefromDictionary("shop/fugitive_rewards_boost");
			break;
		case BonusType.GoldBoostTimed:
			sprite = GetSpritefromDictionary("shop/2x-gold");
			break;
		case BonusType.WeaponDamageTimed:
			sprite = GetSpritefromDictionary("shop/weapon_dmg_boost");
			break;
		case BonusType.LifeBoostTimed:
			sprite = GetSpritefromDictionary("shop/life_boost");
			break;
		case BonusType.MinionSpeedTimed:
			sprite = GetSpritefromDictionary("shop/minion_speed_boost");
			break;
		case BonusType.MonsterLifeTimed:
			sprite = GetSpritefromDictionary("shop/monster_life");
			break;
		case BonusType.MinionDamageTimed:
			sprite = GetSpritefromDictionary("shop/minion_dmg_boost");
			break;
		case BonusType.MonsterGoldTimed:
			sprite = GetSpritefromDictionary("shop/monster_gold_boost");
			break;
		}
		if (sprite != null)
		{
			// The image takes the parent's sizeDelta and keeps its aspect ratio; SetParent with
			// false keeps those local values in the parent's space.
			GameObject gameObject = new GameObject("BonusSprite");
			Image image = gameObject.AddComponent<Image>();
			image.sprite = sprite;
			image.preserveAspect = true;
			image.rectTransform.sizeDelta = parentTransform.sizeDelta;
			gameObject.transform.SetParent(parentTransform, false);
		}
		else
		{
			// The fallback's return value is dropped; it parents its own object when
			// parentTransform is not null.
			GetCollectableBonusSpriteForType(type, inventoryId, parentTransform, fitInParent);
		}
	}

    /// <summary>
    /// Returns the created Graphic. Object, Artefact and LegendaryObject types are drawn through
    /// GetGraphicalRepresentationOfInventoryObject, with locked darkening off and the legendary
    /// look forced only for LegendaryObject.
    /// </summary>
    public UnityEngine.UI.Graphic GetCollectableBonusSpriteForType(BonusType type, string inventoryObjectId, RectTransform parentTransform, bool fitInParent = false)
    {
        if (type == BonusType.Object || type == BonusType.Artefact || type == BonusType.LegendaryObject)
        {
            // inventoryObjectId is looked up in InventoryManager for these three types.
            InventoryObject inventoryItem = InventoryManager.Instance.GetInventoryItem(inventoryObjectId);
            return GetGraphicalRepresentationOfInventoryObject(inventoryItem, parentTransform, false, fitInParent, type == BonusType.LegendaryObject);
        }
        // For types the switch does not list, the Image is still created and returned with no
        // sprite set.
        GameObject gameObject = new GameObject("CollectableSprite");
        Image image = gameObject.AddComponent<Image>();
        switch (type)
        {
            case BonusType.Gold:
            case BonusType.GoldBig:
                image.sprite = GetSpritefromDictionary("drops/gold_icon");
                break;
            case BonusType.Credits:
                image.sprite = GetOtherSprite("Sprites/hud/bounty_tickets");
                break;
            case BonusType.Shards:
            case BonusType.ShardsPack1:
            case BonusType.ShardsPack2:
                image.sprite = GetOtherSprite("Sprites/inventory/SHARD_Arena_Currency");
                break;
            case BonusType.SkillPoints:
                image.sprite = GetOtherSprite("Sprites/inventory/Skill_Point_Icon");
                break;
            case BonusType.NukeCharge:
                image.sprite = GetOtherSprite("Sprites/hud/abilityIcons/Fat_NUKE");
                // The ability charge icons are scaled to 80% inside the parent-sized rect.
                image.transform.localScale = Vector3.one * 0.8f;
                break;
            case BonusType.HealCharge:
                image.sprite = GetOtherSprite("Sprites/hud/abilityIcons/HEAL_serum");
                image.transform.localScale = Vector3.one * 0.8f;
                break;
            case BonusType.ShieldCharge:
                image.sprite = GetOtherSprite("Sprites/hud/abilityIcons/SHIELD_orb");
                image.transform.localScale = Vector3.one * 0.8f;
                break;
            case BonusType.ExtraDPT:
            case BonusType.ExtraDPTCharge:
                image.sprite = GetOtherSprite("Sprites/hud/abilityIcons/RAGE_venom");
                image.transform.localScale = Vector3.one * 0.8f;
                break;
            case BonusType.ExtraCC:
            case BonusType.ExtraCCCharge:
                image.sprite = GetOtherSprite("Sprites/hud/abilityIcons/FOCUS_eye_implant");
                image.transform.localScale = Vector3.one * 0.8f;
                break;
            case BonusType.AutoFire:
            case BonusType.AutoFireCharge:
                image.sprite = GetOtherSprite("Sprites/hud/abilityIcons/OVERDRIVE_carrot");
                image.transform.localScale = Vector3.one * 0.8f;
                break;
            case BonusType.Gem:
                {
                    // Uses the owned gem's own type and level; an id that does not resolve to a
                    // Gem makes gem null and the next line throws.
                    Gem gem = InventoryManager.Instance.GetInventoryItem(inventoryObjectId) as Gem;
                    image.sprite = GetGemSprite(gem.gemType, gem.level);
                    break;
                }
            case BonusType.GemStackPower:
                // Gem stacks show the level 1 sprite of their gem type.
                image.sprite = GetGemSprite(GemType.Power, 1);
                break;
            case BonusType.GemStackSpecial:
                image.sprite = GetGemSprite(GemType.Special, 1);
                break;
            case BonusType.Energy:
            case BonusType.Energy1:
            case BonusType.Energy2:
                image.sprite = GetOtherSprite("Sprites/inventory/ENERGY_Arena_Currency");
                break;
            case BonusType.ArenaBronzeChest:
                image.sprite = GetOtherSprite("Sprites/chests/ChestIcons/BRONZE_ArenaChest");
                break;
            case BonusType.ArenaSilverChest:
                image.sprite = GetOtherSprite("Sprites/chests/ChestIcons/SILVER_ArenaChest");
                break;
            case BonusType.ArenaGoldChest:
                image.sprite = GetOtherSprite("Sprites/chests/ChestIcons/GOLD_ArenaChest");
                break;
            case BonusType.GoldChest:
                image.sprite = GetSpritefromDictionary("shop/chest-gold");
                break;
            case BonusType.BountyChest:
                image.sprite = GetSpritefromDictionary("shop/chest-bounty");
                break;
            case BonusType.MysteryChest:
                image.sprite = GetSpritefromDictionary("shop/chest-mystery");
                break;
            case BonusType.LegendaryChest:
                image.sprite = GetSpritefromDictionary("shop/chest-legendary");
                break;
            case BonusType.Offering:
                // For offerings, inventoryObjectId holds the blessing id.
                image.sprite = Instance.GetBlessingSprite(inventoryObjectId);
                break;
            case BonusType.ProfilePortrait:
                // For profile portraits, inventoryObjectId holds the avatar id passed to the
                // avatar manager.
                var profilePortrait = avatars.GetAvatar(inventoryObjectId, true);
                image.sprite = profilePortrait.picture;
                break;
            case BonusType.VipPoints:
                image.sprite = GetSpritefromDictionary("shop/vip_points_boost");
                break;
        }
        image.preserveAspect = true;
        // With a null parent the object stays unparented at default size, and the caller must
        // place it.
        if (parentTransform != null)
        {
            image.rectTransform.sizeDelta = parentTransform.sizeDelta;
            gameObject.transform.SetParent(parentTransform, false);
        }
        return image;
    }

	/// <summary>
	/// Places a credit-pack sprite under parentTransform; the key is compared without case, and a
	/// key matching none of the listed products adds nothing.
	/// </summary>
	public void GetStoreProductSprite(string productKey, RectTransform parentTransform)
	{
		Sprite sprite = null;
		if (productKey.Equals("creditpack0", StringComparison.OrdinalIgnoreCase))
		{
			sprite = GetSpritefromDictionary("shop/credits-1");
		}
		else if (productKey.Equals("creditpack1", StringComparison.OrdinalIgnoreCase))
		{
			sprite = GetSpritefromDictionary("shop/credits-2");
		}
		if (productKey.Equals("creditpack2", StringComparison.OrdinalIgnoreCase))
		{
			sprite = GetSpritefromDictionary("shop/credits-3");
		}
		if (productKey.Equals("creditpack3", StringComparison.OrdinalIgnoreCase))
		{
			sprite = GetSpritefromDictionary("shop/credits-4");
		}
		if (productKey.Equals("creditpack4", StringComparison.OrdinalIgnoreCase))
		{
			sprite = GetSpritefromDictionary("shop/credits-5");
		}
		if (productKey.Equals("creditpack5", StringComparison.OrdinalIgnoreCase))
		{
			sprite = GetSpritefromDictionary("shop/credits-6");
		}
        if (productKey.Equals("monthlycard", StringComparison.OrdinalIgnoreCase))
		{
			sprite = GetSpritefromDictionary("shop/credits-7");
		}
		if (sprite != null)
		{
			GameObject gameObject = new GameObject("BonusSprite");
			Image image = gameObject.AddComponent<Image>();
			image.sprite = sprite;
			image.preserveAspect = true;
			image.rectTransform.sizeDelta = parentTransform.sizeDelta;
			gameObject.transform.SetParent(parentTransform, false);
		}
	}

	/// <summary>
	/// Only the three arena chest types have a sprite here; every other type returns null.
	/// </summary>
	public Sprite GetArenaChestSprite(BonusType type)
	{
		switch (type)
		{
		case BonusType.ArenaBronzeChest:
			return GetOtherSprite("Sprites/chests/ChestIcons/BRONZE_ArenaChest");
		case BonusType.ArenaSilverChest:
			return GetOtherSprite("Sprites/chests/ChestIcons/SILVER_ArenaChest");
		case BonusType.ArenaGoldChest:
			return GetOtherSprite("Sprites/chests/ChestIcons/GOLD_ArenaChest");
		default:
			return null;
		}
	}

    /// <summary>
    /// Returns null without creating anything when no hero exists, since weapon graphics come from
    /// the hero's Spine skeletons. Otherwise a child named after the item id is always created
    /// under parentTransform, even for item types with no branch below, which return null.
    /// </summary>
    public UnityEngine.UI.Graphic GetGraphicalRepresentationOfInventoryObject(InventoryObject targetObject, RectTransform parentTransform, bool darkenLocked, bool fitInParent = false, bool forceLegendaryAppearence = false)
    {
        if (GameManager.Instance.hero == null)
        {
            return null;
        }
        GameObject gameObject = new GameObject("Graphic_" + targetObject.ItemId, typeof(RectTransform));
        gameObject.transform.SetParent(parentTransform, false);
        UnityEngine.UI.Graphic graphic = null;
        if (targetObject.type == ItemType.Weapon)
        {
            // Weapons are drawn from a Spine region attachment, not a sprite, so the UI shows the
            // same art the hero uses.
            SpineRegionUIRenderer spineRegionUIRenderer = gameObject.AddComponent<SpineRegionUIRenderer>();
            spineRegionUIRenderer.rectTransform.sizeDelta = parentTransform.sizeDelta;
            // skeletonIndex picks which of the hero's graphical objects holds this weapon's
            // attachments.
            HeroGraphicalObject heroGraphicalObject = GameManager.Instance.hero.heroGraphicalObjects[((Weapon)targetObject).skeletonIndex];
            Spine.Skeleton spineSkeleton = heroGraphicalObject.GetSpineSkeleton();
            string attachmentName = ((Weapon)targetObject).modelName;
            // Legendary weapons, or any weapon when forced, use the attachment whose name is the
            // model name followed by "2".
            if (targetObject.isLegendary || forceLegendaryAppearence)
            {
                attachmentName += "2";
            }
            // The attachment is read from the "GUN" slot; if it is missing or not a
            // RegionAttachment, the as cast gives null.
            spineRegionUIRenderer.Region = spineSkeleton.GetAttachment("GUN", attachmentName) as Spine.RegionAttachment;
            // Scale uses the smaller of the two parent-to-renderer ratios so the weapon fits both
            // sides; for example a 200x100 parent and a 100x100 renderer give ratios 2 and 1, so
            // the scale is 1.
            float widthRatio = parentTransform.sizeDelta.x / spineRegionUIRenderer.rectTransform.sizeDelta.x;
            float heightRatio = parentTransform.sizeDelta.y / spineRegionUIRenderer.rectTransform.sizeDelta.y;
            switch (targetObject.tier)
            {
                case 1:
                    // Tier 1 weapons cut the height ratio by 20%; in the example above it drops to
                    // 0.8, which then becomes the scale.
                    heightRatio = heightRatio * 0.8f;
                    break;
            }
                            
            spineRegionUIRenderer.rectTransform.localScale = Vector3.one * Mathf.Min(widthRatio, heightRatio);
            graphic = spineRegionUIRenderer;
        }
        else if (targetObject.type == ItemType.Armor)
        {
            Image image = gameObject.AddComponent<Image>();
            image.sprite = GetArmorSprite(((Armor)targetObject).modelName);
            // Armor starts at the sprite's pixel size; when fitted, a 240x160 sprite in a 120x120
            // parent gets ratios 0.5 and 0.75 and is scaled by 0.5.
            image.SetNativeSize();
            if (fitInParent)
            {
                float widthRatio = parentTransform.sizeDelta.x / image.rectTransform.sizeDelta.x;
                float heightRatio = parentTransform.sizeDelta.y / image.rectTransform.sizeDelta.y;
                image.rectTransform.localScale = Vector3.one * Mathf.Min(widthRatio, heightRatio);
                image.preserveAspect = true;
            }
            else
            {
                // Without fitting, armor is drawn 10% larger than native size, so it may overflow
                // the parent.
                image.rectTransform.localScale = Vector3.one * 1.1f;
            }
            graphic = image;
        }
        else if (targetObject.type == ItemType.Robot)
        {
            Image petImage = gameObject.AddComponent<Image>();
            petImage.sprite = GetPetSprite(((Robot)targetObject).modelName);
            // Pets keep their native pixel size with no scaling to the parent.
            petImage.SetNativeSize();
            petImage.preserveAspect = true;
            graphic = petImage;
        }
        else if (targetObject.type == ItemType.Artefact)
        {
            Image artefactImage = gameObject.AddComponent<Image>();
            artefactImage.sprite = GetArtefactSprite(targetObject.iconFileName);
            artefactImage.rectTransform.sizeDelta = parentTransform.sizeDelta;
            // SetNativeSize sets the rect to the sprite's pixel size, which the smaller ratio
            // below then scales to fit the parent, up or down.
            artefactImage.SetNativeSize();
            float widthRatio = parentTransform.sizeDelta.x / artefactImage.rectTransform.sizeDelta.x;
            float heightRatio = parentTransform.sizeDelta.y / artefactImage.rectTransform.sizeDelta.y;
            artefactImage.rectTransform.localScale = Vector3.one * Mathf.Min(widthRatio, heightRatio);
            artefactImage.preserveAspect = true;
            graphic = artefactImage;
        }
        if (graphic != null)
        {
            // Raycasts are turned off so the graphic does not catch clicks meant for the slot
            // beneath it.
            graphic.raycastTarget = false;
            // Only when darkenLocked is set: locked items get the grey material and dark tint, and
            // unlocked ones are reset to the default material and white. Otherwise the Graphic
            // keeps its defaults.
            if (darkenLocked)
            {
                if (targetObject.IsUnlocked)
                {
                    graphic.material = null;
                    graphic.color = Color.white;
                }
                else
                {
                    graphic.material = graySpriteMaterial;
                    graphic.color = graySpriteColor;
                }
            }
        }
        return graphic;
    }

	/// <summary>
	/// Applies the same grey material and tint, or the same reset, used for locked inventory
	/// graphics; LoadGrayscaleMaterial must run first or the material is null and the tint is fully
	/// transparent black.
	/// </summary>
	public void SetGreyscaleSprite(Image image, bool dark)
	{
		if (dark)
		{
			image.material = graySpriteMaterial;
			image.color = graySpriteColor;
		}
		else
		{
			image.material = null;
			image.color = Color.white;
		}
	}

	/// <summary>
	/// Toggles between 55% opacity and plain white; any earlier tint, including the grey one, is
	/// replaced.
	/// </summary>
	public void SetTransparentImage(Image image, bool transparent)
	{
		if (transparent)
		{
			image.color = alphaSpriteColor;
		}
		else
		{
			image.color = Color.white;
		}
	}

	/// <summary>
	/// Sets the shared grey material, the dark tint (0.16 grey) and the 55% alpha colour used by
	/// the helpers above.
	/// </summary>
	public void LoadGrayscaleMaterial()
	{
		graySpriteMaterial = Resources.Load<Material>("Materials/UIGraySprite");
		graySpriteColor = new Color(0.16f, 0.16f, 0.16f);
		alphaSpriteColor = new Color(1f, 1f, 1f, 0.55f);
	}

	public Material GetGrayscaleMaterial()
	{
		return graySpriteMaterial;
	}

	public Color GetGrayscaleColor()
	{
		return graySpriteColor;
	}

	/// <summary>
	/// Normally the full screen with a y offset of 1. The iPhoneXMode cheat swaps in a fixed
	/// 1125x2202 area that starts 102 units from the top.
	/// </summary>
	public Rect GetSafeArea()
	{
		float x = 0f;
		float y = 1f;
		float width = Screen.width;
		float height = Screen.height;
		if (Cheats.Instance.iPhoneXMode)
		{
			x = 0f;
			y = 102f;
			height = 2202f;
			width = 1125f;
		}
		return new Rect(x, y, width, height);
	}

	/// <summary>
	/// Screen height minus safe-area height; normally 0, and in cheat mode on a screen 2436 tall it
	/// is 2436 - 2202 = 234.
	/// </summary>
	public float GetSafeAreaYDiff()
	{
		Rect safeArea = GetSafeArea();
		return Screen.height - safeArea.height;
	}

	/// <summary>
	/// Also subtracts the top offset; normally -1, and in the 2436 example 234 - 102 = 132.
	/// </summary>
	public float GetSafeAreaYDiffBottom()
	{
		Rect safeArea = GetSafeArea();
		return Screen.height - safeArea.height - safeArea.y;
	}

	/// <summary>
	/// Moves the object down by the safe area's y offset, 1 unit normally and 102 in cheat mode,
	/// and leaves x unchanged; each call shifts it again.
	/// </summary>
	public void CheckSafeAreaTop(GameObject gameObject)
	{
		Rect safeArea = Instance.GetSafeArea();
		gameObject.transform.localPosition = new Vector2(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y - safeArea.y);
	}

	/// <summary>
	/// Checks the in-memory cache first, then the file at LocalImagePath plus the address; it
	/// returns null when neither has the image.
	/// </summary>
	public Texture2D GetLocalNewsfeedImage(string textureAddress)
	{
		if (newsfeedImages.ContainsKey(textureAddress))
		{
			return newsfeedImages[textureAddress];
		}
		string filePath = NewsManager.LocalImagePath + textureAddress;
		if (!File.Exists(filePath))
		{
			return null;
		}
		byte[] data = File.ReadAllBytes(filePath);
		// The 1x1 size is only a starting value; LoadImage resizes the texture to the decoded
		// image.
		Texture2D texture2D = new Texture2D(1, 1, TextureFormat.RGBA32, false);
		texture2D.LoadImage(data);
		// Cached so later requests skip the disk read and decode.
		newsfeedImages[textureAddress] = texture2D;
		return texture2D;
	}

	/// <summary>
	/// Non-null data is written to disk, decoded and cached, replacing any earlier entry for that
	/// address. Null data instead deletes the file and cache entry and returns null.
	/// </summary>
	public Texture2D SaveLocalNewsfeedImage(string textureAddress, byte[] imageData)
	{
		string filePath = NewsManager.LocalImagePath + textureAddress;
		if (imageData != null)
		{
			File.WriteAllBytes(filePath, imageData);
			Texture2D texture2D = new Texture2D(1, 1, TextureFormat.RGBA32, false);
			texture2D.LoadImage(imageData);
			newsfeedImages[textureAddress] = texture2D;
			return texture2D;
		}
		// File.Delete does not throw when the file is already gone, so clearing an address that
		// was never saved is allowed.
		File.Delete(filePath);
		newsfeedImages.Remove(textureAddress);
		return null;
	}
}
