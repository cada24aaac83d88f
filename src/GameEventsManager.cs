using System;
using LitJson;
using UnityEngine.Networking;

/// <summary>
/// League events: the current event and the requests to the events server.
/// </summary>
public class GameEventsManager
{
	private static GameEventsManager _instance;

	public static GameEventsManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameEventsManager();
			}
			return _instance;
		}
	}

	public static void ResetInstance()
	{
		_instance = null;
	}

	public GameEvent currentEvent;
	public bool forceRefresh;
	public string serverBaseURL;

	public UnityWebRequest MakeRequest(string url)
	{
		throw new NotImplementedException("arena");
	}

	/// <summary>
	/// The parsed answer, or null when it is not JSON.
	/// </summary>
	public JsonData GetResponse(string text)
	{
		try
		{
			return JsonMapper.ToObject(text);
		}
		catch (JsonException)
		{
			return null;
		}
	}
}
