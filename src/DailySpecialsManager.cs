/*
 * Keeps a rotating set of store offers priced mostly in credits, with the slot count, refresh
 * interval and refresh cost read from server parameters. The constructor and every
 * "swrve_resource_refresh" notification load those parameters. Update regenerates the set once
 * offerExpiryDate has passed. GenerateOffers draws from an item list and a progression-bonus list,
 * fills each slot through LoadOffer, then sets the next expiry and refreshes the store panel. A
 * purchase runs OnMoreOfferInfo, which remembers the slot and opens a prompt, then
 * OnMoreInfoPromptResult, then BuyOffer, which prices the offer through GetOfferPrice and
 * GetCostForBonusType.
 */
using System.Collections.Generic;
using UnityEngine;

public class DailySpecialsManager {			
	/// <summary>
	/// One entry per slot, sized from offerCount at construction and on each GenerateOffers. A slot
	/// stays null when both candidate lists run out.
	/// </summary>
	public BonusObject[] offerBonusObjects;
	/// <summary>
	/// A default DateTime equals DateTime.MinValue, which Update treats as no expiry stored yet.
	/// </summary>
	public System.DateTime offerExpiryDate;
	/// <summary>
	/// Overwritten in the constructor as hours times 60, so the default of 8 hours gives 480.
	/// </summary>
	public int offerRefreshTimeMinutes = 480;		
	public int offerRefreshCreditCost = 25;
	public int offerCount = 3;
	/// <summary>
	/// Indexed by tier - 1 for non-premium equipment, so tier 2 costs 300; only tiers 1 to 5 have
	/// an entry.
	/// </summary>
	private int[] pricesEquipment = new int[] {150, 300, 500, 500, 500};
	/// <summary>
	/// Indexed by tier - 1 for premium equipment, so tier 3 costs 1500.
	/// </summary>
	private int[] pricesEquipmentArenaExclusive = new int[] {500, 1000, 1500, 2000, 3000};		
	/// <summary>
	/// Slot index of the offer whose prompt is open; set back to -1 after the prompt is answered.
	/// </summary>
	private int purchaseInProgressIdx = -1;
	/// <summary>
	/// The offer shown by the open prompt, so a set renewed meanwhile is not bought in its place.
	/// </summary>
	private BonusObject purchaseInProgressOffer;
			
	/// <summary>
	/// The offerCount default passed to the parameter lookup is the field initializer, 3. The array
	/// starts with every slot null, and offers are only filled by GenerateOffers or LoadOffer.
	/// </summary>
	public DailySpecialsManager() {
		offerRefreshTimeMinutes = 60 * SwrveManager.Instance.GetDailySpecialParameter<int>("refreshIntervalHours", 8);
		offerRefreshCreditCost = SwrveManager.Instance.GetDailySpecialParameter<int>("refreshCreditCost", 25);
		offerCount = SwrveManager.Instance.GetDailySpecialParameter<int>("offerCount", offerCount);
		offerBonusObjects = new BonusObject[offerCount];
		NotificationCenter.AddObserver(OnSwrveResourcesChanged, "swrve_resource_refresh");
	}
	
	/// <summary>
	/// Reloads the parameters. The set is rebuilt only when the slot count changes, because the
	/// array must be reallocated at the new size; a new interval or cost takes effect at the next
	/// regular generation.
	/// </summary>
	private void OnSwrveResourcesChanged(Notification notification) {
		int prevOfferCount = offerCount;
		
		// swrve resource pulled in from server
		offerRefreshTimeMinutes = 60 * SwrveManager.Instance.GetDailySpecialParameter<int>("refreshIntervalHours", 8);
		offerRefreshCreditCost = SwrveManager.Instance.GetDailySpecialParameter<int>("refreshCreditCost", 25);
		offerCount = SwrveManager.Instance.GetDailySpecialParameter<int>("offerCount", offerCount);
		
		if (prevOfferCount != offerCount) {
			GenerateOffers();
		}
	}
		
	public void Update() {
		// if there's no stored expiry date instance it shouldn't want to be the min date time!
		// so overwrite with time now
		if (offerExpiryDate.CompareTo(System.DateTime.MinValue) == 0) {
			offerExpiryDate = System.DateTime.Now;
		}
		
		if (offerExpiryDate.CompareTo(System.DateTime.Now) < 0) {
			GenerateOffers();
		}
	}
		
	/// <summary>
	/// Old offers are passed to CleanupBonus before the array is replaced, skipping empty slots.
	/// Slots 0, 3, 6 and so on take a random item while any remain, and fall back to a progression
	/// bonus otherwise. Every other slot takes only a progression bonus, or stays null when none
	/// remain. With 3 slots: slot 0 gets an item, and slots 1 and 2 get two different progression
	/// types. Each pick is removed from its list so a later slot does not draw it again.
	/// </summary>
	public void GenerateOffers() {
		// reset any existing daily offers (need to clear the data in case it was offering more than one copy of the same item
		foreach (BonusObject offer in offerBonusObjects) {
			if (offer == null) {
				continue;
			}
			BonusManager.Instance.CleanupBonus(offer);
		}
		
		offerBonusObjects = new BonusObject[offerCount];
		
		List<InventoryObject> itemsOfferList = GetItemsOfferList();
		List<BonusType> progressionOfferList = GetProgressionOfferList();
		
		for (int i = 0; i < offerBonusObjects.Length; i++) {
			// the first item will always be an item (equipment or artefact)
			bool itemsFirst = i % 3 == 0;
			if (itemsFirst && itemsOfferList.Count > 0) {
				InventoryObject item = itemsOfferList[Random.Range(0, itemsOfferList.Count)];
				if (item.type == ItemType.Artefact) {
					LoadOffer(i, BonusType.Artefact, item.ItemId, false);
				} else {
					LoadOffer(i, BonusType.Object, item.ItemId, false);
				}			
				itemsOfferList.Remove(item);
			} else if (progressionOfferList.Count > 0) {			
				// generate progression type offers
				BonusType type = progressionOfferList[Random.Range(0, progressionOfferList.Count)];
				LoadOffer(i, type, null, false); // isCollected should be false
				progressionOfferList.Remove(type);
			} else {
				offerBonusObjects[i] = null;
			}
		}
				
		// With the default 480 minutes, the next set appears 8 hours after this one.
		offerExpiryDate = System.DateTime.Now.AddMinutes(offerRefreshTimeMinutes);
		
		InventoryScreen.Instance.storeScreen.dailySpecialsPanel.Refresh();
	}
	
	/// <summary>
	/// Starts from the inventory's daily-special list, then adds locked items from qualifying
	/// special offers and locked arena-exclusive items. The same item can be added more than once.
	/// </summary>
	private List<InventoryObject> GetItemsOfferList() {
		List<InventoryObject> items = InventoryManager.Instance.GetDailySpecials();
					
		// another 3 items will be:
		// any equipment in current special offers (that isn't IAP based)
		// any arena exclusive items
		StoreManager store = StoreManager.Instance;
		foreach (SpecialOffer specialOffer in store.specialOffers.Values) {
			// Only active offers, and expired ones that were never bought, get past this check. An
			// offer that was never activated, or that was purchased (IsActive false, and purchased
			// true), is skipped.
			if (!specialOffer.IsActive() && (!specialOffer.IsExpired() || specialOffer.purchased)) {
				// item should be currently available to purchase through a special offer (also expired ones that the player didn't want to buy before they ran out)
				// lets see if the item can be bought only through the special offer
				continue;
			}
			
			if (specialOffer.storeProductId.Contains("xmasspack")) {
				continue; // these are meant only for purchases and can't be bonused (if someone gets it as an unlocked item its simply unusable)
			}

			// add any items not yet unlocked to the list
			foreach (BonusObject offerBonusObject in specialOffer.items) {
				if (offerBonusObject.bonusType == BonusType.Object || offerBonusObject.bonusType == BonusType.Artefact) {
					// Only Object and Artefact bonuses map to inventory items, so other bundle
					// contents are ignored.
					InventoryObject inventoryItem = InventoryManager.Instance.GetInventoryItem(offerBonusObject.inventoryItemId);														
																										
					if(!inventoryItem.IsUnlocked) {
						items.Add(inventoryItem);
					}					
				}
			}
		}		
		
		// add the next arena exclusive item to unlock (and then any for the following tier that might have levelled in the meantime without the player unlocking the previous one)
		int maxUnlockedArenaTierIdx = MultiplayerManager.Instance.GetMaxUnlockedArenaTierIndex();
		// The bound is exclusive, so a maximum index of 2 scans tiers 0 and 1 only. Null entries
		// in a tier's list are skipped.
		for (int ati = 0; ati < maxUnlockedArenaTierIdx; ati++) {
			for (int j = 0; j < MultiplayerManager.Instance.arenaTiers[ati].exclusiveItems.Count; j++) {
				string itemId = MultiplayerManager.Instance.arenaTiers[ati].exclusiveItems[j];
				if (itemId != null) {
					InventoryObject inventoryItem = InventoryManager.Instance.GetInventoryItem(itemId);
					if (!inventoryItem.IsUnlocked) {
						items.Add(inventoryItem);
					}
				}
			}
		}
		
		return items;
	}
			
	/// <summary>
	/// Builds the candidate bonus types. Each type is added at most once, so GenerateOffers never
	/// repeats one within a set.
	/// </summary>
	private List<BonusType> GetProgressionOfferList() {
		List<BonusType> list = new List<BonusType>();
		
		// always gem stacks
		list.Add(BonusType.GemStackPower);
		list.Add(BonusType.GemStackSpecial);
		if (GameManager.Instance.IsFeatureUnlocked("tournament")) {
			// energy pick-ups (500 and 1500 also for low level players)
			list.Add(BonusType.Energy1);
			list.Add(BonusType.Energy2);
		}
		if (GameManager.Instance.IsFeatureUnlocked("offerings")) {
			// forge shards (500 and 1500 also for low level players)
			list.Add(BonusType.ShardsPack1);
			list.Add(BonusType.ShardsPack2);
		}
		
		// Offered only when no gold boost expiry is stored. One of the two strengths is chosen by
		// comparing GetRandomChance with 50.
		if (InventoryManager.Instance.goldBoostExpiry == System.DateTime.MinValue) {
			// gold boost from the premium store
			if (CommonUtils.GetRandomChance() < 50f) {
				list.Add(BonusType.GoldBoost);
			} else {
				list.Add(BonusType.GoldBoost4);
			}
		}
		
		// Offers the next strength above the strongest active damage boost: none active gives
		// DamageBoost, 4x active gives 8x, and nothing is offered while 8x is active. The life
		// boost chain below follows the same pattern.
		if (!InventoryManager.Instance.DamageBoost8xActive) {
			if (!InventoryManager.Instance.DamageBoost4xActive) {
				if(!InventoryManager.Instance.DamageBoostActive) {
					list.Add(BonusType.DamageBoost);
				} else {
					list.Add(BonusType.DamageBoost4x);
				}
			} else {
				list.Add(BonusType.DamageBoost8x);
			}
		}
		
		if (!InventoryManager.Instance.LifeBoost8xActive) {
			if (!InventoryManager.Instance.LifeBoost4xActive) {
				if (!InventoryManager.Instance.LifeBoost2xActive) {
					list.Add(BonusType.LifeBoost2x);
				} else {
					list.Add(BonusType.LifeBoost4x);
				}
			} else {
				list.Add(BonusType.LifeBoost8x);
			}
		}
		
		// Ability charges are offered only for abilities already unlocked.
		if (InventoryManager.Instance.getNukeAbility().IsUnlocked) {
			list.Add(BonusType.NukeCharge);
		}

		if (InventoryManager.Instance.getExtraCCAbility().IsUnlocked) {
			list.Add(BonusType.ExtraCCCharge);
		}

		if (InventoryManager.Instance.getAutoFireAbility().IsUnlocked) {
			list.Add(BonusType.AutoFireCharge);
		}

		if (InventoryManager.Instance.getShieldAbility().IsUnlocked) {
			list.Add(BonusType.ShieldCharge);
		}

		if (InventoryManager.Instance.getHealAbility().IsUnlocked) {
			list.Add(BonusType.HealCharge);
		}

		if (InventoryManager.Instance.getExtraDPTAbility().IsUnlocked) {
			list.Add(BonusType.ExtraDPTCharge);
		}
			
		return list;
	}
		
	/// <summary>
	/// No range check; empty slots return null.
	/// </summary>
	public BonusObject GetOffer(int index) {
		return offerBonusObjects[index];
	}
	
	/// <summary>
	/// Equipment is priced by tier when its item resolves to an UpgradableObject. Otherwise the
	/// Object case of GetCostForBonusType returns 0, as does any index at or beyond offerCount.
	/// </summary>
	public double GetOfferPrice(int index) {		
		if (index < offerCount) {
			if (offerBonusObjects[index].bonusType == BonusType.Object) {
				string itemId = offerBonusObjects[index].inventoryItemId;
				if (itemId != null) {
					UpgradableObject inventoryItem = InventoryManager.Instance.GetInventoryItem(itemId) as UpgradableObject;
					if (inventoryItem != null) {
						return GetCostForBonusType(BonusType.Object, inventoryItem);
					}
				}
				return GetCostForBonusType(BonusType.Object);
			} else {
				return GetCostForBonusType(offerBonusObjects[index].bonusType);
			}
		}
		
		return 0.0;
	}
	
	/// <summary>
	/// Builds the bonus for one slot. GenerateOffers always passes collected as false. Items are
	/// flagged static. Gem stacks get bonusNumber 5, gold boosts 1440, energy and shards 500 or
	/// 1500. Damage and life boosts set only their type. For an unhandled type a warning is logged
	/// and the slot is left as it was.
	/// </summary>
	public void LoadOffer(int idx, BonusType type, string itemId, bool collected) {
		if (type == BonusType.Object || type == BonusType.Artefact) {
			offerBonusObjects[idx] = BonusManager.Instance.ConstructInventoryBonusObject(itemId, type);  
			offerBonusObjects[idx].isStaticBonus = true;
		} else {
			switch (type) {
				case BonusType.GemStackPower:
					offerBonusObjects[idx] = BonusManager.Instance.ConstructInventoryBonusObject("0:1", BonusType.GemStackPower);
					offerBonusObjects[idx].bonusNumber = 5;
					break;
				case BonusType.GemStackSpecial:
					offerBonusObjects[idx] = BonusManager.Instance.ConstructInventoryBonusObject("1:1", BonusType.GemStackSpecial);
					offerBonusObjects[idx].bonusNumber = 5;
					break;
				case BonusType.NukeCharge:
					offerBonusObjects[idx] = BonusManager.Instance.ConstructAbilityBonusWithName(InventoryManager.Instance.getNukeAbility(), true, 5, false);
					break;
				case BonusType.ExtraCCCharge:
					offerBonusObjects[idx] = BonusManager.Instance.ConstructAbilityBonusWithName(InventoryManager.Instance.getExtraCCAbility(), true, 5, false);
					break;
				case BonusType.AutoFireCharge:
					offerBonusObjects[idx] = BonusManager.Instance.ConstructAbilityBonusWithName(InventoryManager.Instance.getAutoFireAbility(), true, 5, false);
					break;
				case BonusType.ShieldCharge:
					offerBonusObjects[idx] = BonusManager.Instance.ConstructAbilityBonusWithName(InventoryManager.Instance.getShieldAbility(), true, 5, false);
					break;
				case BonusType.HealCharge:		
					offerBonusObjects[idx] = BonusManager.Instance.ConstructAbilityBonusWithName(InventoryManager.Instance.getHealAbility(), true, 5, false);
					break;
				case BonusType.ExtraDPTCharge:
					offerBonusObjects[idx] = BonusManager.Instance.ConstructAbilityBonusWithName(InventoryManager.Instance.getExtraDPTAbility(), true, 5, false);
					break;
				case BonusType.GoldBoost4:
				case BonusType.GoldBoost:
					BonusObject goldBonus = new BonusObject();
					goldBonus.bonusType = type;
					goldBonus.bonusNumber = 1440; // 24 hours (minutes)
					offerBonusObjects[idx] = goldBonus;
					break;
				case BonusType.DamageBoost4x:
				case BonusType.DamageBoost8x:
				case BonusType.LifeBoost2x:
				case BonusType.LifeBoost4x:
				case BonusType.LifeBoost8x:
				case BonusType.DamageBoost:
					BonusObject damageBonus = new BonusObject();
					damageBonus.bonusType = type; // bonuses for the next 24 HRS will always be no-stacking
					offerBonusObjects[idx] = damageBonus;
					break;
				case BonusType.Energy1:
					BonusObject energy1 = new BonusObject();
					energy1.bonusType = BonusType.Energy1;
					energy1.bonusNumber = 500;
					offerBonusObjects[idx] = energy1;
					break;
				case BonusType.Energy2:
					BonusObject energy2 = new BonusObject();
					energy2.bonusType = BonusType.Energy2;
					energy2.bonusNumber = 1500;
					offerBonusObjects[idx] = energy2;
					break;
				case BonusType.ShardsPack1:
					BonusObject shards1 = new BonusObject();
					shards1.bonusType = BonusType.ShardsPack1;
					shards1.bonusNumber = 500;
					offerBonusObjects[idx] = shards1;
					break;
				case BonusType.ShardsPack2:
					BonusObject shards2 = new BonusObject();
					shards2.bonusType = BonusType.ShardsPack2;
					shards2.bonusNumber = 1500;
					offerBonusObjects[idx] = shards2;
					break;
				default:
					Debug.LogWarning("Unhandled bonus type: " + type);
					break;
			}		
		}
		
		// Collected offers are ignored by OnMoreOfferInfo, so they cannot be bought again.
		offerBonusObjects[idx].isCollected = collected;
	}	
	
	/// <summary>
	/// Does nothing for empty or collected slots. It stores both the index and the offer object, so
	/// the answer can be matched to what the prompt showed, then opens the equipment or bonus
	/// prompt with OnMoreInfoPromptResult as the callback.
	/// </summary>
	public void OnMoreOfferInfo(int offerIdx) {
		BonusObject offerBonusObject = GetOffer(offerIdx);
		if (offerBonusObject == null || offerBonusObject.isCollected) {
			return;
		}
		
		purchaseInProgressIdx = offerIdx;
		purchaseInProgressOffer = offerBonusObject;
		if (offerBonusObject.bonusType == BonusType.Object || offerBonusObject.bonusType == BonusType.Artefact) {
			// show popup for items
			GameplayScene.Instance.equipmentConfirmation.ShowForItem(offerBonusObject.inventoryItemId, GetOfferPrice(offerIdx), OnMoreInfoPromptResult);
		} else {
			GameplayScene.Instance.bonusConfirmation.ShowForBonusObject(offerBonusObject, GetOfferPrice(offerIdx), 0.0, OnMoreInfoPromptResult, true);
		}
	}
	
	public void OnMoreInfoPromptResult(bool optionYESChosen) {		
		// If GenerateOffers replaced the set while the prompt was open, the slot now holds a
		// different object and nothing is bought.
		if (!optionYESChosen || GetOffer(purchaseInProgressIdx) != purchaseInProgressOffer) {
			return;
		}
		// BuyOffer returns false only for an invalid or empty slot or too few credits. The
		// network, time and IAP paths return true after showing their own dialogs, so they skip
		// the credits dialog.
		bool purchaseSuccess = BuyOffer(purchaseInProgressIdx);
		if (!purchaseSuccess) {
			// not enough credits.
			GameplayScene.Instance.notEnoughCredits.ShowWithDelegate(OnNotEnoughCreditsClosed);
			
			SoundManager.Instance.PlayInterfaceErrorSound();
		}
				
		purchaseInProgressIdx = -1;
	}		
		
	/// <summary>
	/// Steps run in a fixed order: validate the slot, block timed bonuses when offline or when the
	/// time is tampered, hand premium equipment to IAP, check credits, then collect, deduct, report
	/// analytics, complete the tutorial step and play the sound.
	/// </summary>
	private bool BuyOffer(int offerIdx) {
		// check if enough credits are available to buy, else return false
		if (offerIdx >= offerBonusObjects.Length || offerBonusObjects[offerIdx] == null) {
			return false;
		}
		
		BonusObject offerBonusObject = offerBonusObjects[offerIdx];
		
		// fail if offline and bonus is timed and activation would be possible
		if (BonusManager.IsTimedBonus(offerBonusObject.bonusType)) {
			ConfirmationWindow confirmationWindow = GameplayScene.Instance.confirmationWindow;
			if (!NetworkWatcher.Instance.hasInternet) {				
				confirmationWindow.ShowWithTitle(Locale.GetString("ERROR").ToUpper(), Locale.GetString("FEATURE_LOCKED_NETWORK"), true, null);
				return true;
			} else if (NetworkWatcher.Instance.IsTimeTampered())  {
				confirmationWindow.ShowWithTitle(Locale.GetString("TIME_ERROR").ToUpper(), Locale.GetString("FEATURE_LOCKED_TAMPERED"), true, null);
				return true;
			}				
		}
		
		// if its a premium item, launch IAP for the item
		if (offerBonusObject.bonusType == BonusType.Object) {
			// Premium equipment without a product key falls through to a credit purchase priced
			// from the arena-exclusive table.
			UpgradableObject inventoryItem = (UpgradableObject)InventoryManager.Instance.GetInventoryItem(offerBonusObject.inventoryItemId);
			if (inventoryItem.premium) {
				// item is premium
				string productId = StoreManager.Instance.GetPremiumItemKey(inventoryItem.ItemId);
				if (productId != null) {
					// item has IAP
					if (StoreManager.Instance.productsInitialized) {
						StoreManager.Instance.LaunchInAppPurchaseWithKey(productId, string.Empty);
						return true;
					} else {
						string title = Locale.GetString("ERROR");
						string message = Locale.GetString("STORE_NOT_INITIALIZED");
						GameplayScene.Instance.confirmationWindow.ShowWithTitle(title, message, true, null);
						return true;
					}
				}
			}
		}
		
		double price = GetOfferPrice(offerIdx);
		// With a price of 1000 and 999 credits, nothing is collected or charged.
		if (price > InventoryManager.Instance.totalCredits) {
			return false;
		}
		
		// The bonus is collected before the credits are deducted; the price was already confirmed
		// to be affordable above.
		BonusManager.Instance.Collect(offerBonusObject, false, true);
		
		// give player bonus
		InventoryManager.Instance.totalCredits -= price;
		
		string bonusTypeAsString;
		if (offerBonusObject.bonusType == BonusType.Object || offerBonusObject.bonusType == BonusType.Artefact) {
			AnalyticsManager.Instance.SendPurchaseEquipmentEvent(offerBonusObject.inventoryItemId, (float)price);
			bonusTypeAsString = offerBonusObject.inventoryItemId;
		} else {
			bonusTypeAsString = BonusManager.Instance.BonusStringFromBonusType(offerBonusObject.bonusType);
		}
		
		// Uses bonusNumber as the reported quantity when it is positive, so a gem stack reports 5;
		// otherwise it reports 1.
		int bonusAmount = offerBonusObject.bonusNumber > 0 ? (int)offerBonusObject.bonusNumber : 1;

		long timedAmt = 0;
		// Energy is reported as a timed amount of 500 or 1500, with a quantity of 1.
		if(offerBonusObject.bonusType == BonusType.Energy1 || offerBonusObject.bonusType == BonusType.Energy2) {
			timedAmt = (long)(offerBonusObject.bonusNumber);
			bonusAmount = 1;
		}
		AnalyticsManager.Instance.SendCreditsSpendEvent((int)price, "offer", bonusTypeAsString, "Store", bonusAmount, timedAmt);

		if (TutorialManager.Instance.TutorialPending("spendCredits")) {
			NotificationCenter.PostNotification("tutorialCompleted", "spendCredits");
		}

		SoundManager.Instance.PlayPurchaseWithCreditsSound();
		
		return true;
	}
	
	/// <summary>
	/// Called by the not-enough-credits dialog; a yes answer scrolls the store to the credit packs.
	/// </summary>
	private void OnNotEnoughCreditsClosed(bool optionYESChosen) {
		if (optionYESChosen) {
			InventoryScreen.Instance.storeScreen.ScrollToCredits();
		}
	}
	
	/// <summary>
	/// Returns a credit price for each type. Gold boosts are read from store parameters, with
	/// defaults of 400 and 750. Equipment uses the tier tables, premium items the higher one: a
	/// non-premium tier 1 item costs 150. Object with no item, and any unlisted type, cost 0.
	/// </summary>
	public double GetCostForBonusType(BonusType type, UpgradableObject item = null) {
		double cost = 0; // things that are priced on the server will be added here (for reference)
		switch (type) {
		case BonusType.NukeCharge:		
		case BonusType.HealCharge:
		case BonusType.ExtraDPTCharge:
		case BonusType.ExtraCCCharge:
		case BonusType.AutoFireCharge:
		case BonusType.ShieldCharge:  
		case BonusType.GemStackPower:
		case BonusType.GemStackSpecial:
			cost = 100;
			break;
		case BonusType.AbilityDurationBoost:
			cost = 250;
			break;
		case BonusType.GoldBoost:
			cost = SwrveManager.Instance.GetStoreParameter<int>("goldBoost2Xcost", 400);
			break;
		case BonusType.GoldBoost4:
			cost = SwrveManager.Instance.GetStoreParameter<int>("goldBoost4Xcost", 750);
			break;
		case BonusType.AutoTapBoost:	
			cost = 100;
			break;
		case BonusType.DamageBoost:
			cost = 1000;
			break;
		case BonusType.DamageBoost4x:
			cost = 2000;
			break;
		case BonusType.DamageBoost8x:
			cost = 4000;
			break;
		case BonusType.LifeBoost2x:
			cost = 1000;
			break;
		case BonusType.LifeBoost4x:
			cost = 2000;
			break;
		case BonusType.LifeBoost8x:
			cost = 4000;
			break;
		case BonusType.ResetAbilityTimers:
			cost = 50;
			break;
		case BonusType.Energy1:
			cost = 500;
			break;
		case BonusType.Energy2:
			cost = 1000;
			break;
		case BonusType.ShardsPack1:
			cost = 500;
			break;
		case BonusType.ShardsPack2:
			cost = 1000;
			break;
		case BonusType.Artefact:
			cost = 1000;
			break;
		case BonusType.Object:
			if (item != null) {				
				if (item.premium) {
					cost = pricesEquipmentArenaExclusive[item.tier - 1];
				} else {
					cost = pricesEquipment[item.tier - 1];
				}
			}
			break;
		default:
			break;
		}
		
		return cost;
	}		
}
