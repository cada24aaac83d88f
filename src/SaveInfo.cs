using System;

/// <summary>
/// Details of the save stored in the cloud, shown before the player picks the remote or the local
/// save. level is the bounty level; stage is the evolution stage it belongs to.
/// </summary>
public class SaveInfo
{
	public int stage;
	public int level;
	public string deviceName;
	public string version;
	public DateTime timeStamp;
}
