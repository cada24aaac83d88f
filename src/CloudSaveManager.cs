using System;
using System.Text;
using LitJson;
using UnityEngine;

/// <summary>
/// Keeps the save file in the cloud through a provider (FirebaseCloudSave on a device,
/// TestCloudSave in the editor) and posts "cloudLogin" when a login has ended. After each login
/// the remote save is fetched: none, or the one this device last sent or took, is replaced by the
/// local save; one written since by another device opens the conflict window, and the player's
/// choice is applied by GameplayScene.CheckForCloudSavePrompts through ResolveConflict. Saves are
/// sent only once that comparison is done.
/// </summary>
public class CloudSaveManager
{
	private static CloudSaveManager _instance;
	public static CloudSaveManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new CloudSaveManager();
			}

			return _instance;
		}
	}

	/// <summary>
	/// The player turned the cloud save on in the settings.
	/// </summary>
	public bool Enabled { get; set; }

	/// <summary>
	/// Save time (UTC) of the save this device last sent to the cloud or took from it; kept in the
	/// save. A remote save written later comes from another device.
	/// </summary>
	public DateTime SyncedSaveTime { get; set; }

	private ICloudSaveProvider provider;
	private bool fetching;
	// The remote save has been compared with the local one since the login, so saves may be sent.
	private bool synced;

	private CloudSaveManager()
	{
		if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
		{
			provider = new TestCloudSave();
		}
		else
		{
			provider = new FirebaseCloudSave();
		}
		provider.Init();
	}

	public bool IsLoggedIn
	{
		get { return provider != null && provider.IsLoggedIn; }
	}

	public void Login()
	{
		provider.Login(OnLoginComplete, OnLoginCancelled);
	}

	private void OnLoginComplete()
	{
		NotificationCenter.PostNotification("cloudLogin");
		Fetch();
	}

	private void OnLoginCancelled()
	{
		Enabled = false;
		NotificationCenter.PostNotification("cloudLogin");
	}

	/// <summary>
	/// Logs out of the provider; with forgetRemoteSave the fetched remote save is dropped too.
	/// </summary>
	public void Logout(bool forgetRemoteSave)
	{
		provider.Logout();
		synced = false;
		if (forgetRemoteSave)
		{
			provider.OverrideRemoteSave(null);
		}
	}

	/// <summary>
	/// Downloads the remote save and compares it with the local one.
	/// </summary>
	public void Fetch()
	{
		if (!IsLoggedIn || fetching)
		{
			return;
		}
		fetching = true;
		provider.Fetch(OnFetchComplete);
	}

	private void OnFetchComplete()
	{
		fetching = false;
		if (!Enabled || !IsLoggedIn)
		{
			return;
		}
		JsonData remote = ReadSave(provider.GetRemoteSave());
		if (remote == null || SavedAt(remote) <= SyncedSaveTime)
		{
			synced = true;
			GameStateManager.Instance.SaveToFile();
			return;
		}
		if (GameplayScene.Instance.cloudSaveUseLocalPending || GameplayScene.Instance.cloudSaveUseRemotePending)
		{
			return;
		}
		GameplayScene.Instance.cloudSaveWindow.ShowWithDelegate(CloudSaveWindow.Mode.Conflict, (bool useRemote) =>
		{
			GameplayScene.Instance.cloudSaveUseRemotePending = useRemote;
			GameplayScene.Instance.cloudSaveUseLocalPending = !useRemote;
		});
	}

	/// <summary>
	/// Applies the player's choice in the conflict window: the remote save replaces the game, or
	/// the local one replaces the remote save.
	/// </summary>
	public void ResolveConflict(bool useRemote)
	{
		JsonData remote = ReadSave(provider.GetRemoteSave());
		if (remote == null || !IsLoggedIn)
		{
			return;
		}
		synced = true;
		if (useRemote)
		{
			// The file is written again once the taken save counts as synced.
			GameStateManager.Instance.OverrideAndLoadGameData(provider.GetRemoteSave());
			Enabled = true;
			SyncedSaveTime = SavedAt(remote);
			GameStateManager.Instance.SaveToFile(false);
		}
		else
		{
			GameStateManager.Instance.SaveToFile();
		}
	}

	/// <summary>
	/// Sends the current save to the cloud when cloud save is on and the remote save has been
	/// compared with it (GameStateManager.SaveToFile calls this before writing the file, so the
	/// file records the sent save as synced).
	/// </summary>
	public void Upload()
	{
		if (!Enabled || !IsLoggedIn || !synced)
		{
			return;
		}
		byte[] data = GameStateManager.Instance.GetSaveData();
		SyncedSaveTime = SavedAt(ReadSave(data));
		provider.SaveFile(data);
	}

	/// <summary>
	/// Stage, level, device, version and time of the fetched remote save (all empty when there is
	/// none).
	/// </summary>
	public SaveInfo GetRemoteSaveDetails()
	{
		SaveInfo info = new SaveInfo();
		JsonData remote = ReadSave(provider.GetRemoteSave());
		if (remote == null)
		{
			return info;
		}
		info.stage = Read(remote, "evolutionStage", 1);
		info.level = Read(remote, "bountyLevel", 1);
		info.deviceName = Read(remote, "deviceName", "");
		info.version = Read(remote, "version", "");
		info.timeStamp = SavedAt(remote).ToLocalTime();
		return info;
	}

	// The save file's JSON (GameStateManager's format), or null for no or unreadable data.
	private static JsonData ReadSave(byte[] data)
	{
		if (data == null || data.Length == 0)
		{
			return null;
		}
		try
		{
			JsonData save = JsonMapper.ToObject(Encoding.UTF8.GetString(GameStateManager.EncodeData(data)));
			return save.IsObject ? save : null;
		}
		catch (JsonException)
		{
			return null;
		}
	}

	private static DateTime SavedAt(JsonData save)
	{
		long stamp;
		if (!long.TryParse(Read(save, "savedAt", ""), out stamp))
		{
			return DateTime.MinValue;
		}
		return DateTime.SpecifyKind(DateTime.FromBinary(stamp), DateTimeKind.Utc);
	}

	private static T Read<T>(JsonData save, string key, T fallback)
	{
		if (!save.Keys.Contains(key))
		{
			return fallback;
		}
		JsonData value = save[key];
		if (typeof(T) == typeof(int) && value.IsInt)
		{
			return (T)(object)(int)value;
		}
		if (typeof(T) == typeof(string) && value.IsString)
		{
			return (T)(object)(string)value;
		}
		return fallback;
	}
}
