/*
 * Represents a timed store bundle. Activate stamps the start time unless the bundle was already
 * bought, and expirationDate is derived as activationDate plus duration. IsActive, IsExpired and
 * TimeLeft read those times against the clock. Purchase collects every item and marks the bundle
 * purchased. A default DateTime means never activated.
 */
using System;
using UnityEngine;

public class SpecialOffer {
	public string storeProductId = null;		
	public BonusObject[] items;
	
	public DateTime activationDate = new DateTime();	
	/// <summary>
	/// For example, activation at 10:00 with a two-hour duration expires at 12:00.
	/// </summary>
	public DateTime expirationDate {
		get {
			if (activationDate == new DateTime()) {
				return new DateTime();
			}
			return activationDate + duration;
		}
	}	
	public DateTime purchaseDate = new DateTime();
	public TimeSpan duration;

	public bool purchased = false;
	public bool promptShown = false;
	
	public void Activate() {
		if (!purchased) {
			activationDate = DateTime.Now;
		}
	}		
	
	/// <summary>
	/// Returns true when any item failed to collect; null items are skipped. The bundle is marked
	/// purchased either way.
	/// </summary>
	public bool Purchase() {				
		bool failed = false;
		foreach (BonusObject offerBonusObject in items) {
			if (offerBonusObject == null) continue;
			if (BonusManager.Instance.Collect(offerBonusObject, true, true) == false) {
				failed = true;
			}
		}
		
		purchased = true;
		
		// post notification
		NotificationCenter.PostNotification("onPurchase", this);
		
		return failed;
	}
	
	public bool IsActive() {
		if (purchased) {
			return false;
		}
		
		if (activationDate == new DateTime()) {
			return false;
		}				
		
		DateTime now = DateTime.Now;
		
		if (activationDate < now && expirationDate > now) {
			return true;
		}
		
		return false;
	}
	
	public bool IsExpired() {
		if (purchased) {
			return true;
		}
		
		if (activationDate == new DateTime()) {
			return false;
		}
		
		DateTime now = DateTime.Now;
		
		if (expirationDate < now) {
			return true;
		}
		
		return false;
	}
	
	public TimeSpan TimeLeft() {
		if (!IsActive()) {
			return TimeSpan.Zero;
		}
		
		return expirationDate - DateTime.Now;
	}
}
