/*
 * Drives the settings modal, where each toggle button flips a setting held by a game-wide
 * singleton and then calls UpdateButtons to redraw every button sprite and status label from those
 * singletons. Show and hide go through animator states, and the animInProgress flag drops taps
 * until AnimationComplete reports that a clip has finished. While the window is enabled it listens
 * for the "cloudLogin" notification so the cloud save row refreshes after a login. Update pauses
 * its checks while cloud save dialogs are pending, and otherwise watches the notification
 * permission and the back key. Other buttons open the news panel, a prefilled support email, store
 * and web pages, or the cloud save login and logout dialog.
 */
using UnityEngine;
using UnityEngine.UI;


using Firebase;
using Firebase.Auth;
using Firebase.Database;
using Firebase.Storage;
using Firebase.Unity.Editor;

/// <summary>
/// Every status label is driven through its textId (a locale key) rather than its text, so the
/// label follows language changes.
/// </summary>
public class SettingsWindow : ModalWindow {
	
	/// <summary>
	/// These two sprites are shared by every toggle: the On sprite for enabled or nonzero settings,
	/// the Off sprite otherwise.
	/// </summary>
	public Sprite buttonOnSprite;
	public Sprite buttonOffSprite;
	
	public Image soundButton;
	public LocalizedText soundStatus;
	public Image musicButton;
	public LocalizedText musicStatus;
	
	public Image notificationsButton;
	public LocalizedText notificationsStatus;
	
	public Image alienAdsButton;
	public LocalizedText alienAdsStatus;
	
	public GameObject cheatsButton;
	public GameObject languageButton;
	
	public GameObject restorePurchasesButton;

	public GameObject autoContinueContainer;
	public Image autoContinueButton;
	public LocalizedText autoContinueStatus;

	public Image cloudSaveButton;
	public LocalizedText cloudSaveStatus;
	
	/// <summary>
	/// Set when a show or hide clip starts and cleared only by AnimationComplete, so a second show
	/// or close during a clip is ignored.
	/// </summary>
	private bool animInProgress = false;
	
	private Animator _animator;
	public void Awake() {
		_animator = GetComponent<Animator>();
	}
	
	/// <summary>
	/// The observer is added here and removed in OnDisable, so a hidden window gets no login
	/// callbacks.
	/// </summary>
	public void OnEnable() {
		UpdateButtons();

		NotificationCenter.AddObserver(OnCloudLogin, "cloudLogin");
	}

	public void OnDisable() {
		NotificationCenter.RemoveObserver(OnCloudLogin, "cloudLogin");
	}

	/// <summary>
	/// After a login the buttons are redrawn, and the cloud data is fetched only if the login
	/// actually left the manager logged in.
	/// </summary>
	private void OnCloudLogin(Notification note) {
		UpdateButtons();
		if(CloudSaveManager.Instance.IsLoggedIn) {
			CloudSaveManager.Instance.Fetch();
		}
	}

	public void OnShow() {
		if(animInProgress) {
			return;
		}
		// The object is activated before the clip plays, because an inactive Animator cannot run
		// it.
		gameObject.SetActive(true);
		animInProgress = true;
		_animator.Play("show_animation", -1, 0);
	}
	
	public void OnCloseButton() {
		if(animInProgress) {
			return;
		}
		SoundManager.Instance.PlayInterfaceTapSound();
		animInProgress = true;
		_animator.Play("hide_animation", -1, 0);
	}
	
	public void Update() {
		// While the cloud save window or one of its prompts is up, the permission check and back
		// key handling below are skipped, so they cannot stack a second dialog over it.
		if(GameplayScene.Instance.cloudSaveWindow.gameObject.activeInHierarchy) {
			return;
		}
		if(GameplayScene.Instance.CheckForCloudSavePrompts()) {
			return;
		}
		//Hack since one cannot change permission state using the OSs settings
		//for iOS and Android
		if(!NotificationsManager.Instance.ApplicationNotificationsEnabled && notificationsButton.sprite == buttonOnSprite) {
			string message = Locale.GetString("NOTIFICATIONS_INFO");
			GameplayScene.Instance.confirmationWindow.ShowWithTitle(Locale.GetString("NOTIFICATIONS"), message, true);
			UpdateButtons();
		}

		if(CommonUtils.BackKeyPressed()) {
			OnCloseButton();
		}
	}
	
	private void UpdateButtons() {
		soundButton.sprite = GameManager.Instance.soundVolume == 0? buttonOffSprite : buttonOnSprite;
		
		// Volumes run from 0 to 3; any other value keeps the previous textId.
		switch(GameManager.Instance.soundVolume) {
		case 0:
			soundStatus.textId = "OFF";
			break;
		case 1:
			soundStatus.textId = "LOW";
			break;
		case 2:
			soundStatus.textId = "MEDIUM";
			break;
		case 3:
			soundStatus.textId = "HIGH";
			break;
		default:
			break;
		}
		
		musicButton.sprite = GameManager.Instance.musicVolume == 0? buttonOffSprite : buttonOnSprite;
		
		switch(GameManager.Instance.musicVolume) {
		case 0:
			musicStatus.textId = "OFF";
			break;
		case 1:
			musicStatus.textId = "LOW";
			break;
		case 2:
			musicStatus.textId = "MEDIUM";
			break;
		case 3:
			musicStatus.textId = "HIGH";
			break;
		default:
			break;
		}
		
		cheatsButton.SetActive(false);
		
		if(NotificationsManager.Instance.ApplicationNotificationsEnabled) {
			notificationsButton.sprite = buttonOnSprite;
			notificationsStatus.textId = "ON";
		} else {
			notificationsButton.sprite = buttonOffSprite;
			notificationsStatus.textId = "OFF";
		}

		if(GameManager.Instance.alienAdsEnabled) {
			alienAdsButton.sprite = buttonOnSprite;
			alienAdsStatus.textId = "ON";
		} else {
			alienAdsButton.sprite = buttonOffSprite;
			alienAdsStatus.textId = "OFF";
		}

		if(GameManager.Instance.autoContinue) {
			autoContinueButton.sprite = buttonOnSprite;
			autoContinueStatus.textId = "ON";
		} else {
			autoContinueButton.sprite = buttonOffSprite;
			autoContinueStatus.textId = "OFF";
		}

		if(CloudSaveManager.Instance.Enabled) {
			cloudSaveButton.sprite = buttonOnSprite;
			cloudSaveStatus.textId = "ON";
		} else {
			cloudSaveButton.sprite = buttonOffSprite;
			cloudSaveStatus.textId = "OFF";
		}

		// restorePurchasesButton and cheatsButton are hidden on every refresh, whatever state the
		// settings are in.
		restorePurchasesButton.gameObject.SetActive(false);
	}
	
	public void OnNewsButton() {
		SoundManager.Instance.PlayInterfaceTapSound();
		// The news panel is loaded from Resources and parented under the scene's UI root with
		// worldPositionStays false, so it takes the root's layout. Setting source before Populate
		// marks it as opened from settings.
		GameObject newsPanelPrefab = Resources.Load<GameObject>("Hud/News/NewsPanel");
		GameObject instance = GameObject.Instantiate(newsPanelPrefab);
		instance.transform.SetParent(GameplayScene.Instance.uiRoot, false);
		NewsView newsView = instance.GetComponent<NewsView>();
		newsView.source = NewsView.Source.Settings;
		newsView.Populate(NewsManager.Instance);
	}
	
	public void OnSoundButton() {
		SoundManager.Instance.PlayInterfaceTapSound();
		// The modulo cycles the volume 0→1→2→3→0, so a tap at HIGH turns sound off.
		GameManager.Instance.soundVolume = (GameManager.Instance.soundVolume + 1) % 4;
		UpdateButtons();
	}
	
	public void OnMusicButton() {
		SoundManager.Instance.PlayInterfaceTapSound();
		GameManager.Instance.musicVolume = (GameManager.Instance.musicVolume + 1) % 4;
		// PlayMusic does nothing at 0, so Off stops the music; the next setting starts it again.
		if(GameManager.Instance.musicVolume == 0) {
			SoundManager.Instance.StopMusic();
		}
		SoundManager.Instance.PlayMusic();
		UpdateButtons();
	}
	
	public void OnNotificationsButton() {
		SoundManager.Instance.PlayInterfaceTapSound();
		NotificationsManager.Instance.ApplicationNotificationsEnabled = !NotificationsManager.Instance.ApplicationNotificationsEnabled;
		UpdateButtons();
	}
	
	public void OnHelpButton() {
		SoundManager.Instance.PlayInterfaceTapSound();
	}
	
	public void OnAlienAdsButton() {
		SoundManager.Instance.PlayInterfaceTapSound();
		// Turning the alien ads on is always allowed, while turning them off needs at least one
		// purchase. Without a purchase, the tap only shows the info dialog and the setting stays
		// on.
		if(StoreManager.Instance.atLeastOnePurchaseMade || !GameManager.Instance.alienAdsEnabled) {
			GameManager.Instance.alienAdsEnabled = !GameManager.Instance.alienAdsEnabled;
			UpdateButtons();
		} else if(GameManager.Instance.alienAdsEnabled){
			//Show confirmation window that this requires a credit purchase
			string message = Locale.GetString("ADS_INFO");
			GameplayScene.Instance.confirmationWindow.ShowWithTitle(Locale.GetString("ALIEN_ADS"), message, true);
		}
	}
	
	public void OnRestorePurchasesButton() {
		// With no connection the error dialog appears and the tap sound is not played.
		if(!NetworkWatcher.Instance.hasInternet) {
			GameplayScene.Instance.confirmationWindow.ShowWithTitle(Locale.GetString("ERROR"), Locale.GetString("FEATURE_LOCKED_NETWORK"), true);
			return;
		}
		SoundManager.Instance.PlayInterfaceTapSound();

		// The purchase window opens with an empty product id while the store restore runs.
		GameplayScene.Instance.creditsPurchaseWindow.ShowForProduct(string.Empty);
		StoreManager.Instance.RestorePurchases();
	}
	
	public void OnSupportButton() {
		SoundManager.Instance.PlayInterfaceTapSound();
		TextAsset version = Resources.Load<TextAsset>("buildVersion");
		FirebaseUser user = FirebaseAuth.DefaultInstance.CurrentUser;
		// The user id falls back to "no_cloud_save" when nobody is signed in to Firebase Auth.
		string uid = user != null? user.UserId : "no_cloud_save";
		// The version reads "v{app version}_{build file text}", e.g. app 1.4 and file "212\n" give
		// "v1.4_212"; Trim drops the newline.
		string versionPlusMCBuild = string.Format("v{0}_{1}", Application.version, version.text.Trim());
		string contents = Locale.GetString("SUPPORT_CONTENTS", GameManager.Instance.nickname, MultiplayerManager.Instance.userID, uid, DravaRio.TPDeviceInfo.DeviceModel, SystemInfo.operatingSystem, versionPlusMCBuild);
		string url = "mailto:support@game-support.example?subject=" + WWW.EscapeURL(Locale.GetString("SUPPORT_SUBJECT", GameManager.Instance.nickname, MultiplayerManager.Instance.userID)).Replace("+", "%20") + "&body=" + WWW.EscapeURL(contents).Replace("+", "%20");
		Application.OpenURL(url);
		AnalyticsManager.Instance.SendCustomerCareEvent();
	}
	
	public void OnRateGameButton() {
		SoundManager.Instance.PlayInterfaceTapSound();
		Application.OpenURL(CommonUtils.GetRateGameURL());

	}
	
	public void OnLikeButton() {
		SoundManager.Instance.PlayInterfaceTapSound();
		Application.OpenURL("https://www.facebook.com/examplegame/");

	}
	
	public void OnAchievementsButton() {
	}
	
	public void OnLanguageButton() {
		SoundManager.Instance.PlayInterfaceTapSound();
		Locale.SetNextLocale();
	}

	public void OnMetagameButton() {
		SoundManager.Instance.PlayInterfaceTapSound();
		Application.OpenURL("http://www.studio.example");
	}
	
	public void OnCheatsButton() {
	}

	public void OnAutoContinueButton() {
		SoundManager.Instance.PlayInterfaceTapSound();
		GameManager.Instance.autoContinue = !GameManager.Instance.autoContinue;
		UpdateButtons();
	}

	public void OnCloudSaveButton() {
		SoundManager.Instance.PlayInterfaceTapSound();
		if(CloudSaveManager.Instance.Enabled) {
			// When cloud save is on, the window asks to turn it off: on confirm the manager logs
			// out, the flag is cleared, and the buttons and analytics are updated inside the
			// callback.
			GameplayScene.Instance.cloudSaveWindow.ShowWithDelegate(CloudSaveWindow.Mode.Enabled, (confirmed) => {
				if(confirmed) {
					CloudSaveManager.Instance.Logout(true);
					CloudSaveManager.Instance.Enabled = false;
					UpdateButtons();
					AnalyticsManager.Instance.SendCloudSaveEnableEvent(false);
				}
			});
		} else {
			// When it is off, confirming turns the flag on before Login starts, and the row shows
			// On at once.
			GameplayScene.Instance.cloudSaveWindow.ShowWithDelegate(CloudSaveWindow.Mode.Login, (confirmed) => {
				if(confirmed) {
					CloudSaveManager.Instance.Enabled = true;
					CloudSaveManager.Instance.Login();
					UpdateButtons();
					AnalyticsManager.Instance.SendCloudSaveEnableEvent(true);
				}
			});
		}
		// This redraw runs right after the dialog opens, before any answer. The callbacks redraw
		// again once the user confirms.
		UpdateButtons();
	}

	/// <summary>
	/// This is called with the clip name when a clip finishes. Only the hide clip deactivates the
	/// window, but either clip clears the animInProgress lock.
	/// </summary>
	public void AnimationComplete(string animName) {
		if(animName.Equals("hide_animation")) {
			gameObject.SetActive(false);
		}
		animInProgress = false;
	}
}
