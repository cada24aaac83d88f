// Stand-in for the game's HTTP backend (the real servers are not available here).

/// <summary>
/// A player as the backend knows it: made by the first login from a device.
/// </summary>
public class ServerPlayer
{
	public string UserID;
	public string DeviceID;
	public string Token;
	public string Nickname;
	public string Avatar;
	public int MaxLevel;
	public bool Banned;
}
