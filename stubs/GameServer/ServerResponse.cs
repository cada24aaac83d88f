// Stand-in for the game's HTTP backend (the real servers are not available here).
using LitJson;

/// <summary>
/// A status code and a JSON body.
/// </summary>
public class ServerResponse
{
	public int Status;
	public string Body;

	public static ServerResponse Json(JsonData data)
	{
		return Json(200, data);
	}

	public static ServerResponse Json(int status, JsonData data)
	{
		ServerResponse response = new ServerResponse();
		response.Status = status;
		response.Body = data.ToJson();
		return response;
	}

	/// <summary>
	/// {"error": message} with the given status.
	/// </summary>
	public static ServerResponse Error(int status, string message)
	{
		JsonData data = new JsonData();
		data["error"] = message;
		return Json(status, data);
	}
}
