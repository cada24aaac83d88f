/*
 * Turns the running game's state, spread over many singleton managers, into one JSON object and
 * back, and keeps it in a single file under the app's persistent data path. Saving runs Collect,
 * serializes the result with LitJson, converts it to UTF-8 and passes the bytes through
 * EncodeData. Loading runs the same steps in reverse and hands the parsed object to Apply, which
 * writes the values back into the managers. Top-level keys that are absent fall back to defaults,
 * so an empty object gives a new player's state, and ResetGameState relies on that.
 * OverrideAndLoadGameData and ResetGameState share one sequence: reload items, apply, restore this
 * device's id, refresh the inventory screen, restart the stage, then write the file without a
 * cloud upload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LitJson;
using UnityEngine;

/// <summary>
/// Writes the game state to the save file and reads it back. The file is encoded with EncodeData.
/// </summary>
public class GameStateManager
{
	/// <summary>
	/// Created by Instance on first access; every later access returns that same object.
	/// </summary>
	private static GameStateManager _instance;
	public static GameStateManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameStateManager();
			}

			return _instance;
		}
	}

	/// <summary>
	/// The player accepted the terms of use and the privacy policy.
	/// </summary>
	public bool gdprAccepted;

	/// <summary>
	/// Shortest time between two saves made through SaveToFileWithMaxFrequency.
	/// </summary>
	private const double minSaveIntervalSeconds = 10;

	/// <summary>
	/// Starts at MinValue, so the first SaveToFileWithMaxFrequency call always saves. Only that
	/// method updates it, so calls to SaveToFile made directly do not delay the next throttled
	/// save.
	/// </summary>
	private DateTime lastFrequentSave = DateTime.MinValue;

	/// <summary>
	/// The bytes EncodeData cycles through. Loading decodes with the same key, so changing it
	/// leaves existing save files unreadable: the decoded bytes would not parse as JSON.
	/// </summary>
	private static readonly byte[] encodingKey = Encoding.ASCII.GetBytes("game-save:encoding-key");

	/// <summary>
	/// Identifies this device to the game server (LoginManager); made once and kept in the save.
	/// </summary>
	public string deviceId;

	public static string SaveFilePath
	{
		get { return Path.Combine(Application.persistentDataPath, "gamestate.dat"); }
	}

	/// <summary>
	/// Writes the whole game state to the save file; with uploadToCloud the save is also sent to
	/// the cloud save when that is enabled.
	/// </summary>
	public void SaveToFile(bool uploadToCloud = true)
	{
		// Cloud: sent first, so that the file written next records the sent save as synced.
		if (uploadToCloud)
		{
			CloudSaveManager.Instance.Upload();
		}
		// GetSaveData collects the state as it is after the upload call, and WriteAllBytes
		// replaces the whole file.
		File.WriteAllBytes(SaveFilePath, GetSaveData());
	}

	/// <summary>
	/// Reads the save file into the game at start; a missing file leaves a new player's state.
	/// </summary>
	public void LoadFromFile()
	{
		if (File.Exists(SaveFilePath))
		{
			// Reverses GetSaveData: the same XOR, then UTF-8 text, LitJson parsing and Apply.
			// Without a file, Apply is not called and the managers keep the values they already
			// hold.
			Apply(JsonMapper.ToObject(Encoding.UTF8.GetString(EncodeData(File.ReadAllBytes(SaveFilePath)))));
		}
		// Apply sets deviceId from the save with an empty fallback, so a save without an id, or no
		// save at all, gets a new 32-hex-digit id here, which the next save stores.
		if (string.IsNullOrEmpty(deviceId))
		{
			deviceId = Guid.NewGuid().ToString("N");
		}
		// Guilds: a new player has joined no guild yet.
		if (GuildManager.Instance.lastJoinDates == null)
		{
			GuildManager.Instance.lastJoinDates = new List<DateTime>();
		}
	}

	/// <summary>
	/// The save file's contents: the game state as JSON, encoded with EncodeData.
	/// </summary>
	public byte[] GetSaveData()
	{
		// Collect builds the JSON object, ToJson makes the text, and EncodeData scrambles its
		// UTF-8 bytes; LoadFromFile and OverrideAndLoadGameData undo these steps in reverse order.
		return EncodeData(Encoding.UTF8.GetBytes(Collect().ToJson()));
	}

	/// <summary>
	/// Saves unless the last save made this way is more recent than minSaveIntervalSeconds.
	/// </summary>
	public void SaveToFileWithMaxFrequency()
	{
		// If the last throttled save was 4 seconds ago, the call returns without saving; at 10
		// seconds or more, it saves and restarts the interval.
		if ((DateTime.Now - lastFrequentSave).TotalSeconds < minSaveIntervalSeconds)
		{
			return;
		}

		// Set before saving, so the interval starts even if SaveToFile then throws.
		lastFrequentSave = DateTime.Now;
		SaveToFile();
	}

	/// <summary>
	/// Replaces the current game state with the given save file contents (as written by
	/// SaveToFile) and applies it to the running game.
	/// </summary>
	public void OverrideAndLoadGameData(byte[] data)
	{
		// Runs before Apply, as in ResetGameState; Apply then finds items by id in the inventory
		// lists as they stand after this call.
		InventoryManager.Instance.LoadItems();
		// The save may come from another device: this device keeps its own id for the server.
		string device = deviceId;
		Apply(JsonMapper.ToObject(Encoding.UTF8.GetString(EncodeData(data))));
		// Apply has just replaced deviceId with the one in the save (or an empty string); this
		// puts back the id that was read before.
		deviceId = device;
		RefreshInventoryLists();
		RestartStage();
		// uploadToCloud is false, so this writes the file without calling CloudSaveManager.Upload.
		SaveToFile(false);
	}

	/// <summary>
	/// Puts the game back to the state of a new player.
	/// </summary>
	public void ResetGameState()
	{
		InventoryManager.Instance.LoadItems();
		string device = deviceId;
		// An empty JsonData: every Read returns its fallback and every optional list is treated as
		// absent, which yields the defaults Apply uses for a new player.
		Apply(new JsonData());
		deviceId = device;
		RefreshInventoryLists();
		RestartStage();
		SaveToFile(false);
	}

	/// <summary>
	/// A state loaded into the running game plays from its own stage.
	/// </summary>
	private static void RestartStage()
	{
		// Acts only while a level is loaded. The current location and the bounty in progress are
		// cleared before PlaySinglePlayer, so the run that was going is not carried into the
		// restarted play.
		GameManager game = GameManager.Instance;
		if (game.currentLevel != null)
		{
			game.currentSinglePlayerLocation = null;
			game.singlePlayerBountyInProgress = null;
			game.PlaySinglePlayer();
		}
	}

	/// <summary>
	/// Inventory: the inventory screen lists the items just loaded.
	/// </summary>
	private static void RefreshInventoryLists()
	{
		// The scene instance can be null, and then the refresh is skipped.
		if (GameplayScene.Instance != null)
		{
			GameplayScene.Instance.RefreshInventoryLists();
		}
	}

	#region State

	/// <summary>
	/// Builds the save object by reading fields of the managers. The keys written here are the keys
	/// Apply reads, so a key renamed on only one side takes its default on load. Dates are stored
	/// as strings of DateTime.ToBinary and read back with long.Parse and DateTime.FromBinary. Lists
	/// keep their order, and Apply matches several of them by index.
	/// </summary>
	private JsonData Collect()
	{
		GameManager game = GameManager.Instance;
		InventoryManager inventory = InventoryManager.Instance;
		JsonData save = new JsonData();
		save["deviceId"] = deviceId ?? "";
		save["gdprAccepted"] = gdprAccepted;
		save["savedAt"] = DateTime.UtcNow.ToBinary().ToString();

		save["bountyLevel"] = game.BountyLevel;
		save["maxBountyLevelReached"] = game.maxBountyLevelReached;
		save["evolutionStage"] = game.evolutionStage;
		save["stageResetCount"] = game.stageResetCount;
		save["monsterIndexSinglePlayer"] = game.monsterIndexSinglePlayer;
		// Stored inverted: the flag is true once the start tutorial is no longer in progress, and
		// Apply sets startGameTutorial to null when it reads true.
		save["introDone"] = !game.StartGameTutorialInProgress;
		save["nickname"] = game.nickname ?? "";
		save["avatarId"] = game.avatarId ?? "";
		save["soundVolume"] = game.soundVolume;
		save["musicVolume"] = game.musicVolume;
		save["autoContinue"] = game.autoContinue;
		save["alienAdsEnabled"] = game.alienAdsEnabled;

		// Written as double; Apply reads it with a double fallback, which also accepts int and
		// long JSON values.
		save["gold"] = (double)inventory.totalGold;
		save["credits"] = (double)inventory.totalCredits;
		save["energy"] = inventory.TotalEnergy;
		save["shards"] = inventory.TotalShards;
		save["skillPoints"] = inventory.skillPoints;
		save["skillPointsAssigned"] = IntList(inventory.skillPointsAssigned);
		save["catalysts"] = IntList(inventory.totalCatalysts);
		// Seven chest counts in a fixed order. Apply copies them back by index 0 to 6, so this
		// order and the one in Apply must match.
		save["chests"] = IntList(new int[] {
			(int)inventory.goldChestNumber, (int)inventory.bountyChestNumber, (int)inventory.arenaGoldChestNumber,
			(int)inventory.arenaSilverChestNumber, (int)inventory.arenaBronzeChestNumber,
			(int)inventory.mysteryChestNumber, (int)inventory.legendaryChestNumber });
		save["lifeRatioSinglePlayer"] = inventory.lifeRatioSinglePlayerMode;
		JsonData tutorialsDone = new JsonData();
		tutorialsDone.SetJsonType(JsonType.Array);
		foreach (string tutorial in TutorialManager.Instance.completedTutorials)
		{
			tutorialsDone.Add(tutorial);
		}
		save["tutorialsDone"] = tutorialsDone;
		JsonData abilityCharges = new JsonData();
		abilityCharges.SetJsonType(JsonType.Object);
		foreach (Ability ability in inventory.abilities)
		{
			// Keyed by ItemId; if two abilities shared an id, the later one's charges would
			// overwrite the earlier one's.
			abilityCharges[ability.ItemId] = ability.charges;
		}
		save["abilityCharges"] = abilityCharges;

		JsonData items = new JsonData();
		items.SetJsonType(JsonType.Array);
		foreach (InventoryObject item in inventory.allUpgradableObjectsArray)
		{
			// Every object in allUpgradableObjectsArray must be an UpgradableObject, or this cast
			// throws.
			UpgradableObject upgradable = (UpgradableObject)item;
			JsonData entry = new JsonData();
			entry["id"] = item.ItemId;
			entry["unlocked"] = item.IsUnlocked;
			// The level comes from GetRealCurrentLevel, but Apply writes it back into
			// currentLevel.
			entry["level"] = upgradable.GetRealCurrentLevel();
			entry["duplicates"] = upgradable.duplicates;
			entry["skillPointsToCollect"] = upgradable.skillPointsToCollect;
			entry["legendary"] = upgradable.isLegendary;
			JsonData gems = new JsonData();
			gems.SetJsonType(JsonType.Array);
			foreach (Gem gem in upgradable.gemsNormalMode)
			{
				// An empty gem slot is written as an empty string, so each later gem keeps its
				// slot index in the list.
				gems.Add(gem != null ? gem.ItemId : "");
			}
			entry["gems"] = gems;
			items.Add(entry);
		}
		save["items"] = items;

		JsonData artefacts = new JsonData();
		foreach (Artefact artefact in inventory.artefacts)
		{
			// A locked artefact is written as level 0. Apply reads 0 as locked and then sets the
			// level to 1.
			artefacts[artefact.ItemId] = artefact.IsUnlocked ? artefact.level : 0;
		}
		save["artefacts"] = artefacts;
		JsonData gemStacks = new JsonData();
		foreach (Gem gem in inventory.gems)
		{
			gemStacks[gem.ItemId] = gem.stackSize;
		}
		save["gemStacks"] = gemStacks;
		save["currentWeapon"] = inventory.currentWeapon != null ? inventory.currentWeapon.ItemId : "";
		save["currentArmor"] = inventory.currentArmor != null ? inventory.currentArmor.ItemId : "";
		save["currentRobot"] = inventory.currentRobot != null ? inventory.currentRobot.ItemId : "";

		// Inventory: the gems left in the fuse slots (they are in no stack).
		JsonData fuseGems = new JsonData();
		fuseGems.SetJsonType(JsonType.Array);
		foreach (Gem gem in inventory.gemsForFuse)
		{
			// Empty fuse slots are kept as empty strings, so slot positions survive the round
			// trip.
			fuseGems.Add(gem != null ? gem.ItemId : "");
		}
		save["fuseGems"] = fuseGems;

		// Progress: the power doublings of evolving, and each item's blessing (its record and
		// rarity).
		save["doublePowerCount"] = inventory.doublePowerCount;
		JsonData itemBlessings = new JsonData();
		itemBlessings.SetJsonType(JsonType.Object);
		foreach (InventoryObject item in inventory.allUpgradableObjectsArray)
		{
			// Items without a blessing get no entry. Apply gives any item missing from this object
			// a null blessing.
			Blessing blessing = ((UpgradableObject)item).blessing;
			if (blessing != null)
			{
				JsonData entry = new JsonData();
				entry["id"] = blessing.id;
				// Stored as the enum member's name. Apply parses it with Enum.Parse, which throws
				// on a name the enum no longer has.
				entry["type"] = blessing.type.ToString();
				itemBlessings[item.ItemId] = entry;
			}
		}
		save["itemBlessings"] = itemBlessings;
		// Progress: the unlocked portraits and whether each was viewed.
		JsonData avatars = new JsonData();
		avatars.SetJsonType(JsonType.Array);
		foreach (ProfileAvatarManager.SaveInfo info in GraphicsManager.Instance.avatars.ComputeSaveData())
		{
			JsonData entry = new JsonData();
			entry["id"] = info.id;
			entry["viewed"] = info.viewed;
			avatars.Add(entry);
		}
		save["avatars"] = avatars;

		// Cloud: settings, cloud save, and what the cloud save shows of this save.
		save["notificationsEnabled"] = NotificationsManager.Instance.ApplicationNotificationsEnabled;
		save["locale"] = Locale.GetCurrentLocale();
		save["cloudSaveEnabled"] = CloudSaveManager.Instance.Enabled;
		// The time of the save the cloud save last synced, stored in the same ToBinary string form
		// as the other dates.
		save["cloudSyncedAt"] = CloudSaveManager.Instance.SyncedSaveTime.ToBinary().ToString();
		save["deviceName"] = DravaRio.TPDeviceInfo.DeviceModel;
		save["version"] = Application.version;

		// News: what the player did with each news item, and whether the settings hint was shown.
		NewsManager news = NewsManager.Instance;
		JsonData newsStates = new JsonData();
		newsStates.SetJsonType(JsonType.Array);
		foreach (NewsItem item in news.news)
		{
			JsonData entry = new JsonData();
			entry["id"] = item.id;
			entry["viewed"] = item.state.visualized;
			entry["claimed"] = item.state.claimed;
			newsStates.Add(entry);
		}
		save["newsStates"] = newsStates;
		save["newsTipDisplayed"] = news.tipDisplayed;

		// Guilds: when the player joined guilds (the daily join limit), and when they last read
		// the guild chat.
		GuildManager guilds = GuildManager.Instance;
		JsonData joins = new JsonData();
		joins.SetJsonType(JsonType.Array);
		// A null list is saved as an empty array.
		foreach (DateTime joined in guilds.lastJoinDates ?? new List<DateTime>())
		{
			joins.Add(joined.ToBinary().ToString());
		}
		save["guildJoinDates"] = joins;
		save["guildChatSeenAt"] = guilds.lastMessageStamp.ToBinary().ToString();

		// Boss hunt: the guild's id and name (the hunt rewards not taken yet come back with it),
		// those rewards, the gifts paid for (the gifting budget; receipts not among them are
		// charged), and the fights.
		save["guildId"] = guilds.lastGuildId;
		save["guildName"] = guilds.lastGuildName;
		JsonData huntRewards = new JsonData();
		huntRewards.SetJsonType(JsonType.Array);
		// With an active guild, its pending rewards are saved; otherwise the manager's own list is
		// saved, or nothing when that list is null. Apply restores rewards only into
		// guilds.pendingRewards, and only when that list exists.
		foreach (BossHuntReward reward in guilds.activeGuild != null ? guilds.activeGuild.pendingRewards : guilds.pendingRewards ?? new List<BossHuntReward>())
		{
			huntRewards.Add(reward.ToJSON());
		}
		save["bossHuntRewards"] = huntRewards;
		JsonData gifts = new JsonData();
		gifts.SetJsonType(JsonType.Array);
		foreach (GuildManager.GiftEntry gift in guilds.issuedGifts)
		{
			JsonData entry = new JsonData();
			// The long gift id is stored as a string; Apply reads it back with long.Parse.
			entry["id"] = gift.giftId.ToString();
			entry["issued"] = gift.issued.ToBinary().ToString();
			entry["price"] = gift.price;
			gifts.Add(entry);
		}
		save["guildGifts"] = gifts;
		ChallengeManager challenges = ChallengeManager.Instance;
		// A null hunt is written as an empty string, and Apply turns an empty string back into
		// null.
		save["bossHuntInProgress"] = challenges.bossHuntInProgress ?? string.Empty;
		save["bossHuntFights"] = challenges.nbFights;
		save["bossHuntFightTime"] = (double)challenges.fightTime;

		// Store: the free chest timer, the timed boosts and the other boosts, VIP points, the
		// monthly card, and whether a purchase was made.
		BonusManager bonus = BonusManager.Instance;
		StoreManager store = StoreManager.Instance;
		save["freeChestAvailable"] = bonus.freeChestAvailable;
		save["freeChestDate"] = bonus.freeChestDate.ToBinary().ToString();
		JsonData timedBoosts = new JsonData();
		timedBoosts.SetJsonType(JsonType.Object);
		foreach (KeyValuePair<BonusType, DateTime> boost in bonus.timedBonusExpiryDates ?? new Dictionary<BonusType, DateTime>())
		{
			// Keyed by the BonusType name; Apply rebuilds the dictionary with Enum.Parse on each
			// key.
			timedBoosts[boost.Key.ToString()] = boost.Value.ToBinary().ToString();
		}
		save["timedBoosts"] = timedBoosts;
		JsonData boosts = new JsonData();
		boosts.SetJsonType(JsonType.Array);
		// The names GetActiveBoosts returns. Apply sets ten boost flags, each by checking for its
		// name in this list.
		inventory.GetActiveBoosts().ForEach(name => boosts.Add(name));
		save["boosts"] = boosts;
		save["autoTapBoostExpiry"] = inventory.autoTapBoostExpiryDate.ToBinary().ToString();
		save["goldBoostExpiry"] = inventory.goldBoostExpiryDate.ToBinary().ToString();
		save["goldBoost4Expiry"] = inventory.goldBoost4ExpiryDate.ToBinary().ToString();
		// Saved as double; Apply casts it back to long, so a fractional part would be dropped.
		save["vipPoints"] = (double)VipManager.Instance.currentVipPoints;
		save["monthlyCardDate"] = store.dateOfMonthlyCardPurchase.ToBinary().ToString();
		save["freeCreditsDate"] = store.freeCreditsDate.ToBinary().ToString();
		save["purchaseMade"] = store.atLeastOnePurchaseMade;

		// Offers: each special offer's start and whether it was bought or its reminder shown, each
		// bundle's start and purchases, the daily specials and their renewal date, the daily ads
		// (bonus, ads watched, dates), and the ad reporting's count.
		JsonData offerStates = new JsonData();
		offerStates.SetJsonType(JsonType.Object);
		foreach (SpecialOffer offer in StoreManager.Instance.specialOffers.Values)
		{
			JsonData entry = new JsonData();
			entry["activated"] = offer.activationDate.ToBinary().ToString();
			entry["purchased"] = offer.purchased;
			entry["promptShown"] = offer.promptShown;
			// Keyed by storeProductId; offers sharing an id would overwrite each other's entry.
			offerStates[offer.storeProductId] = entry;
		}
		save["specialOffers"] = offerStates;
		JsonData bundleStates = new JsonData();
		bundleStates.SetJsonType(JsonType.Object);
		foreach (Bundle bundle in BundlesManager.Instance.bundles)
		{
			JsonData entry = new JsonData();
			entry["activated"] = bundle.activationDate.ToBinary().ToString();
			entry["purchases"] = bundle.nbPurchases;
			bundleStates[bundle.bundleId] = entry;
		}
		save["bundles"] = bundleStates;
		JsonData specialSlots = new JsonData();
		specialSlots.SetJsonType(JsonType.Array);
		foreach (BonusObject offer in StoreManager.Instance.dailySpecials.offerBonusObjects)
		{
			JsonData entry = new JsonData();
			// An empty slot gets an empty type. Apply loads only slots whose type is not empty, so
			// this slot stays null.
			entry["type"] = offer != null ? offer.bonusType.ToString() : "";
			entry["item"] = offer != null && offer.inventoryItemId != null ? offer.inventoryItemId : "";
			entry["collected"] = offer != null && offer.isCollected;
			specialSlots.Add(entry);
		}
		save["dailySpecials"] = specialSlots;
		save["dailySpecialsExpiry"] = StoreManager.Instance.dailySpecials.offerExpiryDate.ToBinary().ToString();
		DailyAdsManager dailyAds = DailyAdsManager.Instance;
		save["dailyAdsBonus"] = dailyAds.currentDailyBonus.ToString();
		save["dailyAdsWatched"] = dailyAds.adsWatched;
		save["dailyAdsActivate"] = dailyAds.bonusActivateDate.ToBinary().ToString();
		save["dailyAdsChange"] = dailyAds.bonusChangeDate.ToBinary().ToString();
		save["adCount"] = AdCounter.Instance.adsWatched;
		save["adReportSent"] = AdCounter.Instance.powerViewerSent;
		save["adFirstRun"] = AdCounter.Instance.firstRunDate.ToBinary().ToString();

		// Arena: arena points, the wins in each arena tier, the last tournament whose reward was
		// collected and the last close date, the tournament joined (its score...), the league
		// event medals and the last league event rewarded.
		MultiplayerManager arena = MultiplayerManager.Instance;
		save["arenaPoints"] = (double)arena.arenaPoints;
		// One win count per arena tier, in tier order; Apply maps them back by the same index.
		save["arenaWins"] = IntList(arena.arenaTiers.ConvertAll(x => x.nbWins).ToArray());
		save["arenaLastCollected"] = arena.lastCollectedTournamentID ?? "";
		save["arenaCloseDate"] = arena.latestTournamentCloseDate.ToBinary().ToString();
		// Stored as SaveTournament returns it. Apply keeps it only when it is an object with an
		// "id" key.
		save["arenaTournament"] = arena.SaveTournament();
		JsonData medals = new JsonData();
		medals.SetJsonType(JsonType.Object);
		foreach (KeyValuePair<EventBadge, int> medal in inventory.medals)
		{
			medals[medal.Key.ToString()] = medal.Value;
		}
		save["medals"] = medals;
		save["eventLastRewarded"] = GameEventsManager.Instance.lastRewardedEventID;

		// Missions: the state of each mission (in table order), the fugitive's day and when it can
		// be fought next.
		JsonData missionStates = new JsonData();
		missionStates.SetJsonType(JsonType.Array);
		// Each mission's state as an int, by its position in the list, so a mission's saved state
		// is tied to its index.
		MissionManager.Instance.missions.ForEach(x => missionStates.Add((int)x.state));
		save["missionStates"] = missionStates;
		save["fugitiveDay"] = FugitiveManager.Instance.currentDay;
		save["fugitiveNextDate"] = FugitiveManager.Instance.nextEventDate.ToBinary().ToString();
		return save;
	}

	/// <summary>
	/// Writes the saved values into their managers and replaces what those managers held. Top-level
	/// keys go through Read or a Keys.Contains check and take a default when absent. Fields inside
	/// list entries (items, avatars, news, gifts) are read with direct casts, so each entry needs
	/// every field it was written with. Enum names are parsed with Enum.Parse, which throws on a
	/// name the enum does not have. Some steps depend on order: ability charges come before
	/// UnlockAbilities, saved mission states before CheckMissions, and arena wins before the arena
	/// index is computed.
	/// </summary>
	private void Apply(JsonData save)
	{
		GameManager game = GameManager.Instance;
		InventoryManager inventory = InventoryManager.Instance;
		deviceId = Read(save, "deviceId", "");
		gdprAccepted = Read(save, "gdprAccepted", false);

		game.BountyLevel = Read(save, "bountyLevel", 1);
		game.maxBountyLevelReached = Read(save, "maxBountyLevelReached", 1);
		game.evolutionStage = Read(save, "evolutionStage", 1);
		game.stageResetCount = Read(save, "stageResetCount", 0);
		game.monsterIndexSinglePlayer = Read(save, "monsterIndexSinglePlayer", 0);
		// introDone true leaves no start tutorial; false or absent starts a new one.
		game.startGameTutorial = Read(save, "introDone", false) ? null : new Tutorial();
		game.nickname = Read(save, "nickname", "");
		game.avatarId = Read(save, "avatarId", "");
		game.soundVolume = Read(save, "soundVolume", 3);
		game.musicVolume = Read(save, "musicVolume", 3);
		game.autoContinue = Read(save, "autoContinue", false);
		game.alienAdsEnabled = Read(save, "alienAdsEnabled", true);

		// The double fallback selects Read's double branch, so an int, long or double in the JSON
		// all load correctly.
		inventory.totalGold = Read(save, "gold", 0.0);
		inventory.totalCredits = Read(save, "credits", 0.0);
		inventory.TotalEnergy = Read(save, "energy", 0.0);
		inventory.TotalShards = Read(save, "shards", 0.0);
		inventory.skillPoints = Read(save, "skillPoints", 0);
		ReadInts(save, "skillPointsAssigned", inventory.skillPointsAssigned);
		ReadInts(save, "catalysts", inventory.totalCatalysts);
		// All seven counts start at 0. A missing key also clears them, and a shorter saved list
		// leaves the remaining counts at 0.
		int[] chests = new int[7];
		ReadInts(save, "chests", chests);
		inventory.goldChestNumber = chests[0];
		inventory.bountyChestNumber = chests[1];
		inventory.arenaGoldChestNumber = chests[2];
		inventory.arenaSilverChestNumber = chests[3];
		inventory.arenaBronzeChestNumber = chests[4];
		inventory.mysteryChestNumber = chests[5];
		inventory.legendaryChestNumber = chests[6];
		inventory.lifeRatioSinglePlayerMode = Read(save, "lifeRatioSinglePlayer", 0.0);
		// Cleared first, so tutorials that are not in the save do not stay completed.
		TutorialManager.Instance.completedTutorials.Clear();
		if (save.Keys.Contains("tutorialsDone"))
		{
			for (int i = 0; i < save["tutorialsDone"].Count; i++)
			{
				TutorialManager.Instance.completedTutorials.Add((string)save["tutorialsDone"][i]);
			}
		}
		foreach (Ability ability in inventory.abilities)
		{
			// Any ability absent from the save, or all abilities when the key is missing, gets 0
			// charges.
			ability.charges = save.Keys.Contains("abilityCharges") ? Read(save["abilityCharges"], ability.ItemId, 0) : 0;
		}
		inventory.UnlockAbilities();

		if (save.Keys.Contains("gemStacks"))
		{
			foreach (Gem gem in inventory.gems)
			{
				// Runs only when the key exists. A gem missing from the stacks then gets 0, but
				// with no key at all the current stacks are left as they are.
				gem.stackSize = Read(save["gemStacks"], gem.ItemId, 0);
			}
		}
		if (save.Keys.Contains("artefacts"))
		{
			foreach (Artefact artefact in inventory.artefacts)
			{
				// A saved 3 gives an unlocked artefact at level 3. A saved 0, or a missing id,
				// gives a locked artefact at level 1.
				int level = Read(save["artefacts"], artefact.ItemId, 0);
				artefact.IsUnlocked = level > 0;
				artefact.level = Math.Max(1, level);
			}
		}
		if (save.Keys.Contains("items"))
		{
			for (int i = 0; i < save["items"].Count; i++)
			{
				JsonData entry = save["items"][i];
				// Items are matched by id. An id with no matching item is skipped, and items that
				// are not in the save keep their current values.
				UpgradableObject item = (UpgradableObject)inventory.allUpgradableObjectsArray.Find(x => x.ItemId == (string)entry["id"]);
				if (item == null)
				{
					continue;
				}
				item.IsUnlocked = (bool)entry["unlocked"];
				item.currentLevel = (int)entry["level"];
				item.duplicates = (int)entry["duplicates"];
				item.skillPointsToCollect = (int)entry["skillPointsToCollect"];
				item.isLegendary = Read(entry, "legendary", false);
				// Stops at the shorter of the saved list and the item's slots; with 3 saved gems
				// and 2 slots, only slots 0 and 1 are set. Find's result, which is null when no
				// gem has the id, is put in both gem lists.
				for (int slot = 0; slot < entry["gems"].Count && slot < item.gemsNormalMode.Count; slot++)
				{
					Gem gem = inventory.gems.Find(x => x.ItemId == (string)entry["gems"][slot]);
					item.gemsNormalMode[slot] = gem;
					item.gems[slot] = gem;
				}
				item.valueCached = false;
			}
		}
		// If the id matches no item in the list, the equipped object stays as it was.
		SetCurrent(inventory.weapons, Read(save, "currentWeapon", ""));
		SetCurrent(inventory.armors, Read(save, "currentArmor", ""));
		SetCurrent(inventory.robots, Read(save, "currentRobot", ""));

		// Inventory
		for (int i = 0; i < inventory.gemsForFuse.Length; i++)
		{
			// Slots past the end of the saved list, or all slots when the key is missing, get an
			// empty id to look up.
			string fuseGem = save.Keys.Contains("fuseGems") && i < save["fuseGems"].Count ? (string)save["fuseGems"][i] : "";
			inventory.gemsForFuse[i] = inventory.gems.Find(x => x.ItemId == fuseGem);
		}

		// Progress
		inventory.doublePowerCount = Read(save, "doublePowerCount", 0);
		foreach (InventoryObject item in inventory.allUpgradableObjectsArray)
		{
			UpgradableObject upgradable = (UpgradableObject)item;
			// Every item is visited. With no entry, or with a blessing id that matches no
			// BlessingData, the item gets a null blessing; otherwise the saved type is parsed and
			// paired with the data.
			JsonData entry = save.Keys.Contains("itemBlessings") && save["itemBlessings"].Keys.Contains(item.ItemId) ? save["itemBlessings"][item.ItemId] : null;
			BlessingData data = entry == null ? null : inventory.blessings.blessings.Find(x => x.id == (string)entry["id"]);
			upgradable.SetBlessing(data == null ? null : new Blessing(data, (BlessingData.Type)Enum.Parse(typeof(BlessingData.Type), (string)entry["type"])), false);
		}
		// Progress: the unlocked portraits, before UpdateUnlockStatus applies them.
		ProfileAvatarManager avatars = GraphicsManager.Instance.avatars;
		avatars.saveData.Clear();
		for (int i = 0; save.Keys.Contains("avatars") && i < save["avatars"].Count; i++)
		{
			ProfileAvatarManager.SaveInfo info = new ProfileAvatarManager.SaveInfo();
			info.id = (string)save["avatars"][i]["id"];
			info.viewed = (bool)save["avatars"][i]["viewed"];
			avatars.saveData.Add(info);
		}
		avatars.UpdateUnlockStatus();

		// Cloud
		CloudSaveManager.Instance.Enabled = Read(save, "cloudSaveEnabled", false);
		// The "0" fallback makes DateTime.FromBinary return DateTime.MinValue; the same applies to
		// every date read this way below.
		CloudSaveManager.Instance.SyncedSaveTime = DateTime.FromBinary(long.Parse(Read(save, "cloudSyncedAt", "0")));
		NotificationsManager.Instance.ApplicationNotificationsEnabled = Read(save, "notificationsEnabled", false);
		Locale.SetLocale(Read(save, "locale", ""));

		// News
		NewsManager news = NewsManager.Instance;
		news.tipDisplayed = Read(save, "newsTipDisplayed", false);
		// Rebuilt from the save, then each known news item gets its saved state, or a new state
		// when the save has none for its id.
		news.states.Clear();
		for (int i = 0; save.Keys.Contains("newsStates") && i < save["newsStates"].Count; i++)
		{
			JsonData entry = save["newsStates"][i];
			NewsItemState newsState = new NewsItemState((string)entry["id"]);
			newsState.visualized = (bool)entry["viewed"];
			newsState.claimed = (bool)entry["claimed"];
			news.states.Add(newsState);
		}
		news.news.ForEach(x => x.state = news.states.Find(y => y.id == x.id) ?? new NewsItemState(x.id));

		// Guilds
		GuildManager guilds = GuildManager.Instance;
		// Replaced rather than cleared, so this list is never null after loading.
		guilds.lastJoinDates = new List<DateTime>();
		for (int i = 0; save.Keys.Contains("guildJoinDates") && i < save["guildJoinDates"].Count; i++)
		{
			guilds.lastJoinDates.Add(DateTime.FromBinary(long.Parse((string)save["guildJoinDates"][i])));
		}
		guilds.lastMessageStamp = DateTime.FromBinary(long.Parse(Read(save, "guildChatSeenAt", "0")));

		// Boss hunt
		guilds.lastGuildId = Read(save, "guildId", string.Empty);
		guilds.lastGuildName = Read(save, "guildName", string.Empty);
		// When the list is null, the saved rewards are not read at all.
		if (guilds.pendingRewards != null)
		{
			guilds.pendingRewards.Clear();
			for (int i = 0; save.Keys.Contains("bossHuntRewards") && i < save["bossHuntRewards"].Count; i++)
			{
				guilds.pendingRewards.Add(BossHuntReward.FromJSON(save["bossHuntRewards"][i]));
			}
		}
		guilds.issuedGifts = new List<GuildManager.GiftEntry>();
		for (int i = 0; save.Keys.Contains("guildGifts") && i < save["guildGifts"].Count; i++)
		{
			JsonData entry = save["guildGifts"][i];
			GuildManager.GiftEntry gift = new GuildManager.GiftEntry();
			gift.giftId = long.Parse((string)entry["id"]);
			gift.issued = DateTime.FromBinary(long.Parse((string)entry["issued"]));
			gift.price = Read(entry, "price", 0.0);
			guilds.issuedGifts.Add(gift);
		}
		ChallengeManager challenges = ChallengeManager.Instance;
		challenges.bossHuntInProgress = Read(save, "bossHuntInProgress", string.Empty);
		// Reverses Collect, which wrote null as an empty string.
		if (challenges.bossHuntInProgress.Length == 0)
		{
			challenges.bossHuntInProgress = null;
		}
		challenges.nbFights = Read(save, "bossHuntFights", 0);
		challenges.fightTime = (float)Read(save, "bossHuntFightTime", 0.0);

		// Store
		BonusManager bonus = BonusManager.Instance;
		StoreManager store = StoreManager.Instance;
		bonus.freeChestAvailable = Read(save, "freeChestAvailable", false);
		bonus.freeChestDate = DateTime.FromBinary(long.Parse(Read(save, "freeChestDate", "0")));
		// A new dictionary holds only the boosts in the save; an unknown BonusType name makes
		// Enum.Parse throw.
		bonus.timedBonusExpiryDates = new Dictionary<BonusType, DateTime>();
		foreach (string boost in save.Keys.Contains("timedBoosts") ? save["timedBoosts"].Keys : new List<string>())
		{
			bonus.timedBonusExpiryDates[(BonusType)Enum.Parse(typeof(BonusType), boost)] = DateTime.FromBinary(long.Parse((string)save["timedBoosts"][boost]));
		}
		List<string> boosts = new List<string>();
		for (int i = 0; save.Keys.Contains("boosts") && i < save["boosts"].Count; i++)
		{
			boosts.Add((string)save["boosts"][i]);
		}
		// A boost name that is missing from the list turns that flag off, so boosts active before
		// loading do not carry over.
		inventory.DamageBoostActive = boosts.Contains("DamageBoost");
		inventory.DamageBoost4xActive = boosts.Contains("DamageBoost4x");
		inventory.DamageBoost8xActive = boosts.Contains("DamageBoost8x");
		inventory.PremiumDamageBoostActive = boosts.Contains("PremiumDamageBoost");
		inventory.PremiumDamageBoostActive2 = boosts.Contains("PremiumDamageBoost2");
		inventory.PremiumDamageBoostActive3 = boosts.Contains("PremiumDamageBoost3");
		inventory.PremiumDamageBoostActive4 = boosts.Contains("PremiumDamageBoost4");
		inventory.LifeBoost2xActive = boosts.Contains("LifeBoost2x");
		inventory.LifeBoost4xActive = boosts.Contains("LifeBoost4x");
		inventory.LifeBoost8xActive = boosts.Contains("LifeBoost8x");
		inventory.autoTapBoostExpiryDate = DateTime.FromBinary(long.Parse(Read(save, "autoTapBoostExpiry", "0")));
		inventory.goldBoostExpiryDate = DateTime.FromBinary(long.Parse(Read(save, "goldBoostExpiry", "0")));
		inventory.goldBoost4ExpiryDate = DateTime.FromBinary(long.Parse(Read(save, "goldBoost4Expiry", "0")));
		// Read as double to accept any JSON number, then truncated to long.
		VipManager.Instance.currentVipPoints = (long)Read(save, "vipPoints", 0.0);
		store.dateOfMonthlyCardPurchase = DateTime.FromBinary(long.Parse(Read(save, "monthlyCardDate", "0")));
		store.freeCreditsDate = DateTime.FromBinary(long.Parse(Read(save, "freeCreditsDate", "0")));
		store.atLeastOnePurchaseMade = Read(save, "purchaseMade", false);

		// Offers
		foreach (SpecialOffer offer in StoreManager.Instance.specialOffers.Values)
		{
			// A missing offer entry becomes an empty JsonData, so every Read below returns its
			// fallback: activation at MinValue, not purchased, prompt not shown.
			JsonData entry = save.Keys.Contains("specialOffers") && save["specialOffers"].Keys.Contains(offer.storeProductId) ? save["specialOffers"][offer.storeProductId] : new JsonData();
			offer.activationDate = DateTime.FromBinary(long.Parse(Read(entry, "activated", "0")));
			offer.purchased = Read(entry, "purchased", false);
			offer.promptShown = Read(entry, "promptShown", false);
		}
		foreach (Bundle bundle in BundlesManager.Instance.bundles)
		{
			JsonData entry = save.Keys.Contains("bundles") && save["bundles"].Keys.Contains(bundle.bundleId) ? save["bundles"][bundle.bundleId] : new JsonData();
			bundle.activationDate = DateTime.FromBinary(long.Parse(Read(entry, "activated", "0")));
			bundle.nbPurchases = Read(entry, "purchases", 0);
			// Every bundle is marked as not expired after loading.
			bundle.isExpired = false;
		}
		DailySpecialsManager dailySpecials = StoreManager.Instance.dailySpecials;
		// A new array of offerCount slots, all null until LoadOffer fills one. Saved slots beyond
		// offerCount are ignored.
		dailySpecials.offerBonusObjects = new BonusObject[dailySpecials.offerCount];
		for (int i = 0; save.Keys.Contains("dailySpecials") && i < save["dailySpecials"].Count && i < dailySpecials.offerCount; i++)
		{
			JsonData entry = save["dailySpecials"][i];
			if (Read(entry, "type", "").Length > 0)
			{
				dailySpecials.LoadOffer(i, (BonusType)Enum.Parse(typeof(BonusType), Read(entry, "type", "")), Read(entry, "item", ""), Read(entry, "collected", false));
			}
		}
		dailySpecials.offerExpiryDate = DateTime.FromBinary(long.Parse(Read(save, "dailySpecialsExpiry", "0")));
		DailyAdsManager dailyAds = DailyAdsManager.Instance;
		dailyAds.adsWatched = Read(save, "dailyAdsWatched", 0);
		dailyAds.bonusActivateDate = DateTime.FromBinary(long.Parse(Read(save, "dailyAdsActivate", "0")));
		// The bonus and its change date are restored together; a save without a bonus gets a new
		// one from RefreshBonus, and the saved change date is not read.
		if (save.Keys.Contains("dailyAdsBonus"))
		{
			dailyAds.currentDailyBonus = (BonusType)Enum.Parse(typeof(BonusType), Read(save, "dailyAdsBonus", ""));
			dailyAds.bonusChangeDate = DateTime.FromBinary(long.Parse(Read(save, "dailyAdsChange", "0")));
		}
		else
		{
			dailyAds.RefreshBonus();
		}
		AdCounter.Instance.adsWatched = Read(save, "adCount", 0);
		AdCounter.Instance.powerViewerSent = Read(save, "adReportSent", false);
		// With no saved first-run date, the current local time is used.
		AdCounter.Instance.firstRunDate = save.Keys.Contains("adFirstRun") ? DateTime.FromBinary(long.Parse(Read(save, "adFirstRun", "0"))) : DateTime.Now;

		// Arena
		MultiplayerManager arena = MultiplayerManager.Instance;
		arena.arenaPoints = (long)Read(save, "arenaPoints", 0.0);
		// Sized to the current tier count. ReadInts leaves extra tiers at 0 and ignores extra
		// saved counts.
		int[] arenaWins = new int[arena.arenaTiers.Count];
		ReadInts(save, "arenaWins", arenaWins);
		for (int i = 0; i < arenaWins.Length; i++)
		{
			arena.arenaTiers[i].nbWins = arenaWins[i];
		}
		// Computed from the wins just restored.
		arena.currentArenaIndex = arena.GetMaxUnlockedArenaTierIndex();
		string lastCollected = Read(save, "arenaLastCollected", "");
		// An empty string goes back to null, reversing Collect's null-to-empty.
		arena.lastCollectedTournamentID = lastCollected.Length > 0 ? lastCollected : null;
		arena.latestTournamentCloseDate = DateTime.FromBinary(long.Parse(Read(save, "arenaCloseDate", "0")));
		arena.currentTournament = null;
		// The saved tournament is kept only when it has an id; the current tournament is always
		// cleared.
		arena.savedTournament = save.Keys.Contains("arenaTournament") && save["arenaTournament"].Keys.Contains("id") ? save["arenaTournament"] : null;
		inventory.medals.Clear();
		foreach (string medal in save.Keys.Contains("medals") ? save["medals"].Keys : new List<string>())
		{
			// Cleared first, so only medals in the save remain; each key is an EventBadge name.
			inventory.medals[(EventBadge)Enum.Parse(typeof(EventBadge), medal)] = (int)save["medals"][medal];
		}
		GameEventsManager.Instance.lastRewardedEventID = Read(save, "eventLastRewarded", 0);

		// Missions: the saved states, then those the level reached gives.
		MissionManager missions = MissionManager.Instance;
		for (int i = 0; i < missions.missions.Count; i++)
		{
			// States are matched by index. Missions past the saved list, or all missions when the
			// key is missing, start Locked before CheckMissions runs.
			missions.missions[i].state = save.Keys.Contains("missionStates") && i < save["missionStates"].Count ? (Mission.State)(int)save["missionStates"][i] : Mission.State.Locked;
		}
		missions.CheckMissions();
		FugitiveManager.Instance.currentDay = Read(save, "fugitiveDay", 1);
		FugitiveManager.Instance.nextEventDate = DateTime.FromBinary(long.Parse(Read(save, "fugitiveNextDate", "0")));
	}

	/// <summary>
	/// Equips the item with the given id through SetCurrentObject. An id that matches nothing in
	/// the list changes nothing, and a match must be an UpgradableObject or the cast throws.
	/// </summary>
	private static void SetCurrent(List<InventoryObject> items, string id)
	{
		InventoryObject item = items.Find(x => x.ItemId == id);
		if (item != null)
		{
			InventoryManager.Instance.SetCurrentObject((UpgradableObject)item);
		}
	}

	/// <summary>
	/// Copies the ints into a JsonData typed as an array, so even an empty input saves as an array.
	/// </summary>
	private static JsonData IntList(int[] values)
	{
		JsonData list = new JsonData();
		list.SetJsonType(JsonType.Array);
		foreach (int value in values)
		{
			list.Add(value);
		}
		return list;
	}

	/// <summary>
	/// Copies saved ints into an existing array. A missing key sets every element to 0. A shorter
	/// saved list leaves the later elements as they were, so with 7 elements and 5 saved, elements
	/// 5 and 6 keep their earlier values. A longer saved list has its extra values ignored.
	/// </summary>
	private static void ReadInts(JsonData save, string key, int[] into)
	{
		if (!save.Keys.Contains(key))
		{
			Array.Clear(into, 0, into.Length);
			return;
		}
		for (int i = 0; i < into.Length && i < save[key].Count; i++)
		{
			into[i] = (int)save[key][i];
		}
	}

	/// <summary>
	/// Returns fallback when data is not a JSON object or lacks the key, which also covers an empty
	/// JsonData. Otherwise it converts by T: double, int and bool get their casts, and any other T
	/// is read as a string. A value of a different JSON type than the cast expects makes the cast
	/// throw.
	/// </summary>
	private static T Read<T>(JsonData data, string key, T fallback)
	{
		if (data.GetJsonType() != JsonType.Object || !data.Keys.Contains(key))
		{
			return fallback;
		}
		JsonData value = data[key];
		object result;
		if (typeof(T) == typeof(double))
		{
			// Both arms of the conditional convert to double, so an int 5 or a long 5 in the JSON
			// come back as 5.0.
			result = value.IsInt ? (int)value : value.IsLong ? (long)value : (double)value;
		}
		else if (typeof(T) == typeof(int))
		{
			result = (int)value;
		}
		else if (typeof(T) == typeof(bool))
		{
			result = (bool)value;
		}
		else
		{
			result = (string)value;
		}
		return (T)result;
	}

	#endregion

	/// <summary>
	/// The game's file encoding: each byte is XORed with a fixed key sequence. Applying it to
	/// encoded data gives back the original, so the same call encodes and decodes.
	/// </summary>
	public static byte[] EncodeData(byte[] data)
	{
		// XOR with the key repeated over the data: for a key of n bytes, byte n uses key byte 0
		// again. Since a ^ k ^ k equals a, passing the encoded output through again gives back the
		// input, and the length never changes.
		byte[] result = new byte[data.Length];
		for (int i = 0; i < data.Length; i++)
		{
			result[i] = (byte)(data[i] ^ encodingKey[i % encodingKey.Length]);
		}
		return result;
	}
}
