using System;

/// <summary>
/// The player's session with the game server: login, ban state and the profile (nickname and
/// avatar) the server shows to other players.
/// </summary>
public class LoginManager
{
	private static LoginManager _instance;
	public static LoginManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new LoginManager();
			}

			return _instance;
		}
	}

	public bool isAuthenticated;
	public bool isAuthenticating;
	public bool isBanned;

	/// <summary>
	/// Session token sent with every request (RequestWrapper).
	/// </summary>
	public string token;

	/// <summary>
	/// Raised once the server has the player's new nickname and avatar.
	/// </summary>
	public Action onPlayerProfileChanged;

	/// <summary>
	/// Starts logging in: isAuthenticating stays true until the server answers.
	/// </summary>
	public void Login()
	{
		throw new NotImplementedException("start");
	}

	/// <summary>
	/// Sends GameManager's nickname and avatarId to the server, then raises onPlayerProfileChanged.
	/// </summary>
	public void RequestUpdateProfile()
	{
		throw new NotImplementedException("start");
	}
}
