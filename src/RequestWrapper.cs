using System;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Builds the requests to the game server, signed with the session token of the logged-in
/// player, and reads the server's JSON answers.
/// </summary>
public static class RequestWrapper
{
	/// <summary>
	/// Server address without the trailing slash (callers append "/path"). Taken from the
	/// environment variable GAME_SERVER_URL, default http://127.0.0.1:8080/.
	/// </summary>
	public static string baseUrl
	{
		get
		{
			string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (string.IsNullOrEmpty(url))
			{
				url = "http://127.0.0.1:8080/";
			}
			return url.TrimEnd('/');
		}
	}

	/// <summary>
	/// Null when the player is not logged in.
	/// </summary>
	public static UnityWebRequest Get(string url)
	{
		if (!LoginManager.Instance.isAuthenticated)
		{
			return null;
		}

		UnityWebRequest request = UnityWebRequest.Get(url);
		Sign(request);
		return request;
	}

	/// <summary>
	/// Null when the player is not logged in.
	/// </summary>
	public static UnityWebRequest Post(string url, WWWForm form)
	{
		if (!LoginManager.Instance.isAuthenticated)
		{
			return null;
		}

		UnityWebRequest request = UnityWebRequest.Post(url, form);
		Sign(request);
		return request;
	}

	/// <summary>
	/// The parsed answer, or null when the text is empty or not JSON.
	/// </summary>
	public static JsonData GetResponse(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return null;
		}

		try
		{
			return JsonMapper.ToObject(text);
		}
		catch (JsonException e)
		{
			Debug.LogWarning("[RequestWrapper] Invalid response: " + e.Message);
			return null;
		}
	}

	private static void Sign(UnityWebRequest request)
	{
		request.SetRequestHeader("Authorization", "Bearer " + LoginManager.Instance.token);
	}
}
