using UnityEngine;
using System.IO;
using System.Text;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using System;
using UnityEngine.UI;
using LitJson;
using System.Collections.Generic;
using UnityEngine.Networking;

//=================================================
public class NewsManager : MonoBehaviour
{
	/// <summary>
	/// Resolved lazily from the "OnlineServices" object. ResetInstance clears it, so the next
	/// access looks the object up again.
	/// </summary>
	private static NewsManager _instance = null;
	
	/// <summary>
	/// 5 * 1024 * 1024 = 5,242,880 bytes.
	/// </summary>
	public const long maxDownloadSize = 5 * 1024 * 1024; // 5 MB
	public const string newsFolder = "news/";
	public const string newsImgFolder = "images/";
	public const string newsFileKey = "news.csv";
	/// <summary>
	/// 3600 * 2 = 7200 seconds between server syncs.
	/// </summary>
	private const float syncPeriod = 3600 * 2; // in seconds (2 hours)

	private DateTime lastSync;
	private bool syncing;
	public bool tipDisplayed = false;
	private bool initialized = false;

	//=================================================
	// PROPERTIES
	//=================================================

	public static NewsManager Instance
	{
		get {
			
			if (_instance == null) {
				_instance = GameObject.Find ("OnlineServices").GetComponent<NewsManager>();
			}

			// The component is re-enabled on every access so that its Update, which drives
			// periodic syncing, keeps running.
			if (!_instance.enabled) {
				_instance.enabled = true;	
			}

			return _instance;
		}
	}

	public static void ResetInstance() {
		_instance = null;
	}

	private static string LocalNewsFile
	{
		get {
			return Path.Combine(Application.persistentDataPath, "alien_observer.dat");
		}
	}

	public static string LocalImagePath
	{
		get {
			return Path.Combine(Application.persistentDataPath, "newsCache/");
		}
	}

	public List<NewsItem> news { get; protected set; }
	public List<NewsItemState> states { get; protected set; }

	//=================================================
	// LIFE CYCLE
	//=================================================

	public void Awake()
	{
		news = new List<NewsItem> ();
		states = new List<NewsItemState> ();

		if (!Directory.Exists(LocalImagePath))
            Directory.CreateDirectory(LocalImagePath);
	}

	public void Update()
	{
		// No syncing happens until Initialize has loaded the local cache without throwing.
		if (!initialized)
			return;
		
		GameManager gameManager = GameManager.Instance;
		if (!gameManager.IsFeatureUnlocked ("news") || syncing)
			return;

		// lastSync starts at DateTime.MinValue, so the first eligible frame syncs at once. The
		// syncing flag keeps a second coroutine from starting while one is pending.
		if ((DateTime.Now - lastSync).TotalSeconds > syncPeriod && !syncing && NetworkWatcher.Instance.hasInternet) {
			syncing = true;
			StartCoroutine(GetNewsFeed());
		}
	}

	//=================================================
	// COMMANDS
	//=================================================

	public void Initialize() {
		try {
			LoadLocalNewsCache();
			// LoadLocalNewsCache handles its own parse errors, but an exception from
			// RefreshNewsButton escapes it. In that case initialized stays false and periodic sync
			// never starts.
			initialized = true;
		} catch (Exception ex) {
			GameAnalyticsSDK.Events.GA_Debug.HandleLog ("Cannot initialize news feed", ex.StackTrace.ToString(), LogType.Error);
		}
	}

	/// <summary>
	/// Parses and load the ToC of news from the local cache file.
	/// </summary>
	public void LoadLocalNewsCache()
	{
		news.Clear ();

		if (!File.Exists (LocalNewsFile)) {
			syncing = false;
			return;
		}

		try {
			byte[] data = File.ReadAllBytes(LocalNewsFile);
			// GetNewsFeed writes the cache file through EncodeData, so the bytes go through the
			// same call before being read as UTF-8 JSON.
			byte[] decrypted = GameStateManager.EncodeData(data);
			string result = Encoding.UTF8.GetString(decrypted);

			JsonData jsonData = JsonMapper.ToObject(result);

			JsonData newsData = jsonData["news"];
			for (int i = 0; i < newsData.Count; ++i) {
				NewsItem newsItem = NewsItem.CreateFromJSON(newsData[i]);
				
				if (newsItem != null) {
					news.Add(newsItem);
				}
			}

			// apply states
			news.ForEach(x => {

				// find the state
				NewsItemState existingState = states.Find(y => y.id == x.id);
				// Items keep any state already held in states. Other items get a new state for
				// their id.
				if (existingState != null) {
					x.state = existingState;
				} else {
					x.state = new NewsItemState(x.id);
				}

				// cache the texture obj
				x.LoadThumbnail();
			});


			news.Sort();
		} catch (Exception e) {
			// A partly parsed cache is discarded rather than shown.
			news.Clear ();
			GameAnalyticsSDK.Events.GA_Debug.HandleLog ("Failed to parse news ToC: " + e.ToString(), e.StackTrace.ToString(), LogType.Error);
		}

		// cleanup
		syncing = false;
		RefreshNewsButton (false);
	}

	/// <summary>
	/// Request the ToC of news from the server. Compares the result with the local Toc (news).
	/// If there are news that weren't seen before, the icon should be displayed.
	/// </summary>
	/// <returns>The news feed.</returns>
	private IEnumerator GetNewsFeed()
	{
		// user must be authenticated before requesting
		while (!LoginManager.Instance.isAuthenticated) {
			yield return null;
		}

		string url = string.Format("{0}/news/", RequestWrapper.baseUrl);
		UnityWebRequest request = RequestWrapper.Get(url);
		if (request != null) {
			yield return request.Send();

			// Only errors with status 400 or below, or 500 and above, are logged as failures. An
			// error from 401 to 499 falls through and its body is handed to GetResponse.
			if (request.isError && (request.responseCode <= 400 || request.responseCode >= 500))
			{
				Debug.LogWarning("[NewsManager] Failed to get news.");
			}
			else {
				JsonData jsonData = RequestWrapper.GetResponse(request.downloadHandler.text);

				if (jsonData != null) {
					JsonData newsData = jsonData["news"];
					
					List<NewsItem> incomingList = new List<NewsItem> ();

					for (int i = 0; i < newsData.Count; ++i) {
						NewsItem newsItem = NewsItem.CreateFromJSON(newsData[i]);
						
						if (newsItem != null) {
							incomingList.Add(newsItem);
						}
					}


					// add to the local list or update
					for (int i = 0; i < incomingList.Count; ++i) {
						var newItem = incomingList[i];
						NewsItem existingItem = news.Find(x => x.id == newItem.id);

						// The item is replaced in place, so its list position and its claimed or
						// viewed state carry over to the fresh item.
						if (existingItem != null) {							
							int index = news.IndexOf(existingItem);
							news[index] = newItem; // update with fresh data from the server

							// reassign the old state
							newItem.state = existingItem.state;

							// mark existing textures that need update
							if (existingItem.textureAddress != newItem.textureAddress) {
								// This runs on the old item after it has left the list, and only
								// when the texture address changed.
								existingItem.ReplaceTexture(null);
							}

							newItem.LoadThumbnail();
						} else {
							newItem.state = new NewsItemState(newItem.id);
							news.Add(newItem);

							// cache the texture obj
							newItem.LoadThumbnail();
						}
					}

					// if local items aren't part of the current ToC on the server, then they most likely will be applicable anymore - remove it locally
					List<NewsItem> localToRemove = new List<NewsItem>();
					// Stale items are collected first and removed afterward, since removing inside
					// this index loop would skip the next entry.
					for (int i = 0; i < news.Count; ++i) {
						NewsItem incomingItem = incomingList.Find(x => x.id == news[i].id);

						if (incomingItem == null) {
							localToRemove.Add(news[i]);
						}
					}

					// remove the previously marked objects
					localToRemove.ForEach(x => {
						// Each dropped item's cached image, if it has one, is deleted before the
						// item leaves the list.
						if (!string.IsNullOrEmpty(x.textureAddress))
							GraphicsManager.Instance.SaveLocalNewsfeedImage(x.textureAddress, null);
						news.Remove(x);
					});

					// cache the response
					byte[] data = request.downloadHandler.data;
					byte[] encrypted = GameStateManager.EncodeData(data);
					File.WriteAllBytes(LocalNewsFile, encrypted);

					news.Sort ();
				} else {
					Debug.LogWarning("[NewsManager] Unexpected response.");
				}
			}
		} else {
			Debug.LogWarning("[NewsManager] User not authenticated.");
		}

		RefreshNewsButton(false);

		// done, save time and reset the flag
		lastSync = DateTime.Now;
		// lastSync is stamped on failure too, so a failed sync waits the full two hours unless
		// InvalidateToCStamp is called.
		syncing = false;
	}

	/// <summary>
	/// Refresh the button on the scene.
	/// </summary>
	public void RefreshNewsButton(bool forceInvisible = false)
	{
		GameObject button = GameplayScene.Instance.newsButton;

		// The button stays hidden while news is locked, during SpecialEvent or BossChallenge mode,
		// when nothing is unviewed, or when forced.
		if (!GameManager.Instance.IsFeatureUnlocked ("news"))
		{
			button.SetActive(false);
			return;
		}

		if ((GameManager.Instance.currentGameMode == GameMode.SpecialEvent) || (GameManager.Instance.currentGameMode == GameMode.BossChallenge)) {
			button.SetActive(false);
			return;
		}

		// check if there are new things to look at
		int unviewedItems = CountUnviewedItems();

		if ((unviewedItems == 0) || forceInvisible) {
			button.SetActive(false);
		}
		else {

			button.SetActive(true);

			Transform notifications = GameplayScene.Instance.newsButton.transform.Find("Notifications");
			notifications.gameObject.SetActive(true);
			Text notifText = notifications.Find("Text").GetComponent<Text>();
			notifText.text = "" + unviewedItems;
		}
	}

	public int CountUnviewedItems()
	{
		int totalItems = news.Count;
		int unviewedItems = 0;

		try {
			news.ForEach(x => {
				if (x.IsUnviewed()) {
					++unviewedItems;
				}
			});
		} catch (Exception ex) {
			GameAnalyticsSDK.Events.GA_Debug.HandleLog ("Failed to count news items: " + ex.ToString(), ex.StackTrace.ToString(), LogType.Error);	
			// A failed count reads as zero, which hides the button.
			unviewedItems = 0;
		}

		return unviewedItems;
	}

	/// <summary>
	/// Forces a refresh of the news manager next game time resume.
	/// </summary>
	public void InvalidateToCStamp()
	{
		// new DateTime() is DateTime.MinValue, so the elapsed time exceeds syncPeriod on the next
		// Update.
		lastSync = new DateTime ();
	}

	//=================================================
}
