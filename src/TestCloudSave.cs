/*
 * Stands in for the cloud provider with a local file next to the project's data folder, so no
 * network is needed. Login reports success while testSuccess is true, Fetch reads the file into
 * remoteData, and SaveFile writes the file with no login check.
 */
using System;
using System.IO;
using UnityEngine;

public class TestCloudSave : ICloudSaveProvider
{
	#region TestCloudSave interface

	private string RemoteFilePath {
		get {
			// Example: a data path of /proj/Assets gives /proj/test-cloud-data.bin.
			return Path.Combine (Directory.GetParent (Application.dataPath).FullName, "test-cloud-data.bin");
		}
	}

	public bool IsLoggedIn {
		get {
			return loggedIn;
		}
	}

	public void Fetch (Action onFetchComplete)
	{
		if (File.Exists (RemoteFilePath)) {
			remoteData = File.ReadAllBytes (RemoteFilePath);
		} else {
			// A missing file yields an empty array, as a failed download does in the Firebase
			// provider.
			remoteData = new byte[0];
		}
		onFetchComplete ();
	}

	public byte[] GetRemoteSave ()
	{
		return remoteData;
	}

	public void OverrideRemoteSave(byte[] data)
	{
		remoteData = data;
	}

	public bool Init ()
	{
		this.loggedIn = false;
		return true;
	}

	public void Login (Action onLoginComplete, Action onLoginCancelled)
	{
		// loggedIn is set to true even when the cancel callback runs.
		this.loggedIn = true;
		if(testSuccess)
			onLoginComplete ();
		else
			onLoginCancelled ();
	}

	public void Logout ()
	{
		this.loggedIn = false;
		remoteData = null;
	}

	public void SaveFile (byte[] data)
	{
		File.WriteAllBytes (RemoteFilePath, data);
	}

	#endregion

	private bool loggedIn;
	private byte[] remoteData;
	
	private bool testSuccess = true;
}
