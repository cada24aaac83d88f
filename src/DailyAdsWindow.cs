/*
 * Runs the daily ads window, where each watched ad adds to a timed bonus. Show displays a locked
 * panel until the "dailyAds" feature unlocks; otherwise it refreshes the bonus icon, the
 * durations, the per-ad progress marks and the VIP parts. Each frame, Update picks one of three
 * states: a bonus is running, every ad has been watched, or nothing has started yet. OnWatchAd and
 * OnChangeBoost show an ad and set changeBoostInProgress. OnAdWatched reads that flag to decide
 * whether to switch the bonus or count the ad as progress.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DailyAdsWindow : ModalWindow
{
	public RectTransform iconParent;
	public Text bonusName;
	public Text timeLeft;
	public Text timeLeftUntilActivation;
	public GameObject activeState;
	public GameObject notStartedState;
	public GameObject finishedState;

	[NonSerialized]
	public bool animInProgress;

	private Animator _animator;

	public GameObject[] disabledMarks;
	public GameObject[] watchButtons;
	public GameObject[] vipButtons;
	public GameObject vipMessage;
	public GameObject nonVipMessage;
	public GameObject vipGraphics;
	
	public Text[] bonusDuration;

	public Text vipPointLabel;

	public GameObject lockedParent;
	public GameObject unlockedParent;
	public Text lockedText;

	public GameObject vipHintDailyAds;
	public GameObject changeBoostParent;

	void Awake()
	{
		_animator = GetComponent<Animator>();
	}

    public void Show()
	{
		gameObject.SetActive(true);

		if (!GameManager.Instance.IsFeatureUnlocked("dailyAds")) {
			int unlockLevel = GameManager.Instance.GetFeatureUnlockLevel("dailyAds");
			lockedText.text = Locale.GetString("UNLOCK_LEVEL", unlockLevel);
			unlockedParent.SetActive(false);
			lockedParent.SetActive(true);
		}
		else {

			// These three fill the unlocked panel, so they run only when the feature is open.
			UpdateBonus();
			UpdateWindowState();
			UpdateVipState();

			unlockedParent.SetActive(true);
			lockedParent.SetActive(false);
		}

		_animator.Play("show_animation", -1, 0);
	}
	
	public void OnCancelButton()
	{
		if (animInProgress)
			return;
		
		// Show does not set animInProgress, so only an ongoing hide blocks this.
		_animator.Play("hide_animation", -1, 0);
		animInProgress = true;
	}
	
	public void AnimationComplete(string animationName)
	{
		
		if (animationName.Equals("hide_animation"))
		{
			gameObject.SetActive(false);
		}
		
		animInProgress = false;
	}

	/// <summary>
	/// Also runs after a bonus switch, so the old icon is destroyed before GraphicsManager adds the
	/// new one.
	/// </summary>
	void UpdateBonus()
	{
		// Update graphics
		if (iconParent.transform.childCount > 0)
		{
			Destroy(iconParent.transform.GetChild(0).gameObject);
		}

        BonusObject currentBonus = DailyAdsManager.Instance.CurrentBonusObject();
        GraphicsManager.Instance.GetBonusSpriteForType(currentBonus.bonusType, currentBonus.inventoryItemId, iconParent, false);

        bonusName.text = CommonUtils.GetBonusObjectNameLocalized(currentBonus, true).ToUpper();

        // Indexes bonusObjects by slot, so it needs at least as many bonus objects as duration
        // labels. The first slot shows its duration as it is; every later slot gets a leading "+".
        for (int b = 0; b < bonusDuration.Length; b++)
		{
			string bonusText = Locale.GetString("DURATION_MIN", CommonUtils.FormatNumber(DailyAdsManager.Instance.bonusObjects[b].bonusDuration, true));

			if (b > 0)
			{
				bonusText = "+" + bonusText;
			}

			bonusDuration[b].text = bonusText;
		}
	}

	void UpdateWindowState()
	{
		// With adsWatched 1 and three slots: marks 0 and 2 are shown and mark 1 is hidden, while
		// watch buttons 1 and 2 are shown and button 0 is hidden. watchButtons must be at least as
		// long as disabledMarks.
		for (int b = 0; b < disabledMarks.Length; b++)
		{
			disabledMarks[b].SetActive(b != DailyAdsManager.Instance.adsWatched);
			watchButtons[b].SetActive(b >= DailyAdsManager.Instance.adsWatched);
		}
	}
	
	void UpdateVipState()
	{
		// When ads are skipped permanently, the VIP message, graphics and buttons replace the
		// non-VIP message, and the point label changes text.
		bool vipSkip = VipManager.Instance.SkipAdsPermanent();

		vipMessage.SetActive(vipSkip);
		vipGraphics.SetActive(vipSkip);
		foreach (var btn in vipButtons) {
			btn.SetActive(vipSkip);
		}
		nonVipMessage.SetActive(!vipSkip);

		if (vipSkip) {
			vipPointLabel.text = Locale.GetString("PLUS_VIP_POINT").ToUpper();
		} else {
			vipPointLabel.text = Locale.GetString("VIP_POINT_VIDEO").ToUpper();
		}

		// Vip hint
		if (VipManager.Instance.currentVipPoints > 0 && VipManager.Instance.GetCurrentVipLevel() < 1) {
			vipHintDailyAds.SetActive(true);
		} else {
			vipHintDailyAds.SetActive(false);
		}
	}

	// Update to show time left until something happens
	int _timeLeftSeconds = -1;
	int _timeLeftUntilActivationSeconds = -1;
	void Update()
	{
		// Make sure the feature is unlocked first
		if (!GameManager.Instance.IsFeatureUnlocked("dailyAds")) {
			return;
		}

		// Timed bonuses are updated before the expiry is read, so the state shown matches this
		// frame.
		BonusManager.Instance.UpdateTimedBonuses();

		var expiryTime = BonusManager.Instance.GetExpirationTime(DailyAdsManager.Instance.currentDailyBonus);
		if (expiryTime > DateTime.Now)
		{
			// There is an active bonus
			if (!activeState.activeInHierarchy) {
				UpdateWindowState();
				activeState.SetActive(true);
			}
			if (notStartedState.activeInHierarchy)
				notStartedState.SetActive(false);
			if (finishedState.activeInHierarchy)
				finishedState.SetActive(false);
			if (changeBoostParent.activeInHierarchy)
				changeBoostParent.SetActive(false);

			TimeSpan ts = expiryTime - DateTime.Now;
			// Compares only the seconds part of the interval, not the total, so the label is
			// rebuilt about once a second rather than every frame.
			if (ts.Seconds != _timeLeftSeconds) {
				_timeLeftSeconds = ts.Seconds;
				timeLeft.text = CommonUtils.StringFromTimeInterval(expiryTime - DateTime.Now);
			}
		}
		else if (DailyAdsManager.Instance.adsWatched >= DailyAdsManager.Instance.bonusObjects.Length)
		{
			// Finished watching all potential ads
			if (activeState.activeInHierarchy)
				activeState.SetActive(false);
			if (notStartedState.activeInHierarchy)
				notStartedState.SetActive(false);
			if (!finishedState.activeInHierarchy) {
				UpdateWindowState();
				finishedState.SetActive(true);
			}
			if (changeBoostParent.activeInHierarchy)
				changeBoostParent.SetActive(false);

			TimeSpan ts = DailyAdsManager.Instance.bonusActivateDate - DateTime.Now;
			if (ts.Seconds != _timeLeftUntilActivationSeconds) {
				_timeLeftUntilActivationSeconds = ts.Seconds;
				timeLeftUntilActivation.text = CommonUtils.StringFromTimeInterval(ts);
			}
		}
		else
		{
			// Nothing is happening yet
			if (activeState.activeInHierarchy)
				activeState.SetActive(false);
			if (!notStartedState.activeInHierarchy)
				notStartedState.SetActive(true);
			if (finishedState.activeInHierarchy) {
				UpdateWindowState();
				finishedState.SetActive(false);
			}
			if (!changeBoostParent.activeInHierarchy)
				changeBoostParent.SetActive(true);
		}
	}

	bool changeBoostInProgress = false;
	public void OnWatchAd()
	{
		// Both checks end with an information-only message and show no ad.
		if (!AdManager.Instance.IsAdAvailable)
		{
			GameplayScene.Instance.confirmationWindow.ShowWithTitle(string.Empty, Locale.GetString("NO_ADS_MESSAGE"), true, null);
			return;
		}
		
		if (NetworkWatcher.Instance.IsTimeTampered()) {
			GameplayScene.Instance.confirmationWindow.ShowWithTitle(Locale.GetString("TIME_ERROR").ToUpper(), Locale.GetString("FEATURE_LOCKED_TAMPERED"), true, null);
			return;
		}

		// Cleared so that OnAdWatched counts this ad as progress rather than a bonus switch.
		changeBoostInProgress = false;
		AdManager.Instance.ShowAd(DailyAdsManager.Instance.CurrentBonusObject(), "stackable");
		AnalyticsManager.Instance.SendAdShownEvent(DailyAdsManager.Instance.CurrentBonusObject(), "stackable", true);
	}
	
	public void OnCollect()
	{
		// The skip path grants one VIP point and then goes through the same completion path as a
		// watched ad.
		VipManager.Instance.currentVipPoints += 1;
		// Cleared as in OnWatchAd: a change of boost whose ad gave no reward must not turn this
		// collect into a switch.
		changeBoostInProgress = false;

		OnAdWatched();

		// Telemetry
		AnalyticsManager.Instance.SendAdSkippedEvent(DailyAdsManager.Instance.CurrentBonusObject(), "stackable");

	}

	public void OnAdWatched()
	{
		// The flag is set only by OnChangeBoost. A switch draws a new bonus and redraws the icon;
		// otherwise the ad counts toward adsWatched.
		if (changeBoostInProgress) {
			// Switch boost
			DailyAdsManager.Instance.RefreshBonus();
			UpdateBonus();
			UpdateWindowState();
		}
		else {
			// Progress
			DailyAdsManager.Instance.AdWatched();
			UpdateWindowState();
		}
		changeBoostInProgress = false;

	}

	public void OnResetBonus()
	{
		DailyAdsManager.Instance.RefreshBonus();
		UpdateBonus();
		UpdateWindowState();
	}

	public void OnResetTime()
	{
		// Removing the expiry entry ends the running bonus; the notification is posted only when
		// an entry was actually removed.
		if (BonusManager.Instance.timedBonusExpiryDates.ContainsKey(DailyAdsManager.Instance.currentDailyBonus))
		{
			BonusManager.Instance.timedBonusExpiryDates.Remove(DailyAdsManager.Instance.currentDailyBonus);
			NotificationCenter.PostNotification("timedBoostChanged", null);
		}
	}
	
	public void OnShowVIPHint()
	{
		GameplayScene.Instance.vipHintWindow.ShowForVipLevel(1);
	}

	public void OnChangeBoost()
	{
		if (!AdManager.Instance.IsAdAvailable)
		{
			GameplayScene.Instance.confirmationWindow.ShowWithTitle(string.Empty, Locale.GetString("NO_ADS_MESSAGE"), true, null);
			return;
		}
		
		if (NetworkWatcher.Instance.IsTimeTampered()) {
			GameplayScene.Instance.confirmationWindow.ShowWithTitle(Locale.GetString("TIME_ERROR").ToUpper(), Locale.GetString("FEATURE_LOCKED_TAMPERED"), true, null);
			return;
		}

		// Set before the ad is shown, so the OnAdWatched that follows switches the bonus instead
		// of counting progress.
		changeBoostInProgress = true;
		AdManager.Instance.ShowAd(DailyAdsManager.Instance.CurrentBonusObject(), "stackable_change");
		AnalyticsManager.Instance.SendAdShownEvent(DailyAdsManager.Instance.CurrentBonusObject(), "stackable_change", true);
	}
}
