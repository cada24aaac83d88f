using System;

/// <summary>
/// A place the save file is kept remotely (FirebaseCloudSave, TestCloudSave).
/// </summary>
public interface ICloudSaveProvider
{
	bool Init();

	void Login(Action onLoginComplete, Action onLoginCancelled);

	void Logout();

	bool IsLoggedIn { get; }

	/// <summary>
	/// Downloads the remote save; GetRemoteSave returns it once onFetchComplete has run.
	/// </summary>
	void Fetch(Action onFetchComplete);

	byte[] GetRemoteSave();

	void OverrideRemoteSave(byte[] data);

	void SaveFile(byte[] data);
}
