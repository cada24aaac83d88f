using System;

/// <summary>
/// Keeps the save file in the cloud through a provider (FirebaseCloudSave, or TestCloudSave) and
/// posts "cloudLogin" when the player has logged in.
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

	private ICloudSaveProvider provider;

	public bool IsLoggedIn
	{
		get { return provider != null && provider.IsLoggedIn; }
	}

	public void Login()
	{
		throw new NotImplementedException("cloud");
	}

	/// <summary>
	/// Logs out of the provider; with forgetRemoteSave the fetched remote save is dropped too.
	/// </summary>
	public void Logout(bool forgetRemoteSave)
	{
		throw new NotImplementedException("cloud");
	}

	/// <summary>
	/// Downloads the remote save and compares it with the local one.
	/// </summary>
	public void Fetch()
	{
		throw new NotImplementedException("cloud");
	}

	/// <summary>
	/// Stage, level, device, version and time of the fetched remote save.
	/// </summary>
	public SaveInfo GetRemoteSaveDetails()
	{
		throw new NotImplementedException("cloud");
	}
}
