using System;
using System.Collections;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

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
		if (isAuthenticating)
		{
			return;
		}
		isAuthenticating = true;
		GameplayScene.Instance.StartCoroutine(LoginRequest());
	}

	/// <summary>
	/// Logs in with the device id kept in the save; the server answers with the player's user id
	/// and the session token.
	/// </summary>
	private IEnumerator LoginRequest()
	{
		WWWForm form = new WWWForm();
		form.AddField("device_id", GameStateManager.Instance.deviceId);
		form.AddField("nickname", GameManager.Instance.nickname ?? "");
		form.AddField("avatar", GameManager.Instance.avatarId ?? "");
		form.AddField("max_level", MaxLevel());
		UnityWebRequest request = UnityWebRequest.Post(RequestWrapper.baseUrl + "/login", form);
		yield return request.Send();
		isAuthenticating = false;
		JsonData response = request.isError ? null : RequestWrapper.GetResponse(request.downloadHandler.text);
		if (response == null)
		{
			Debug.LogWarning("[LoginManager] Login failed: " + request.error);
			yield break;
		}
		token = (string)response["token"];
		isBanned = (bool)response["banned"];
		MultiplayerManager.Instance.userID = (string)response["userID"];
		NetworkWatcher.Instance.SetServerTime((string)response["serverTime"]);
		isAuthenticated = true;
	}

	/// <summary>
	/// Sends GameManager's nickname, avatarId and highest level to the server, then raises
	/// onPlayerProfileChanged.
	/// </summary>
	public void RequestUpdateProfile()
	{
		WWWForm form = new WWWForm();
		form.AddField("nickname", GameManager.Instance.nickname ?? "");
		form.AddField("avatar", GameManager.Instance.avatarId ?? "");
		form.AddField("max_level", MaxLevel());
		UnityWebRequest request = RequestWrapper.Post(RequestWrapper.baseUrl + "/profile/update", form);
		if (request != null)
		{
			GameplayScene.Instance.StartCoroutine(UpdateProfileRequest(request));
		}
	}

	/// <summary>
	/// The highest level the player reached, as other players see it in the guild's member list.
	/// </summary>
	private static int MaxLevel()
	{
		GameManager game = GameManager.Instance;
		return game.GetDisplayLevelForBountyLevel(game.maxBountyLevelReached);
	}

	private IEnumerator UpdateProfileRequest(UnityWebRequest request)
	{
		yield return request.Send();
		if (request.isError)
		{
			Debug.LogWarning("[LoginManager] Profile update failed: " + request.error);
		}
		else if (onPlayerProfileChanged != null)
		{
			onPlayerProfileChanged();
		}
	}
}
