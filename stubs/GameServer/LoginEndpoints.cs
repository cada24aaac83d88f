// Stand-in for the game's HTTP backend (the real servers are not available here).
using LitJson;

/// <summary>
/// Login, profile and server time: POST /login, POST /profile/update, GET /time.
/// </summary>
public class LoginEndpoints : IServerArea
{
	private ServerState state;

	public void Register(ServerRouter router, ServerState state)
	{
		this.state = state;
		router.Post("/login", false, Login);
		router.Post("/profile/update", true, UpdateProfile);
		router.Get("/time", false, Time);
	}

	/// <summary>
	/// Form device_id (nickname, avatar, max_level optional): the device's player, made on its
	/// first login; a nickname, avatar or level sent is stored.
	/// </summary>
	private ServerResponse Login(ServerRequest request)
	{
		string deviceID = request.FormField("device_id");
		if (string.IsNullOrEmpty(deviceID))
		{
			return ServerResponse.Error(400, "missing device_id");
		}

		ServerPlayer player = state.FindByDevice(deviceID) ?? state.AddPlayer(deviceID);
		string nickname = request.FormField("nickname");
		if (!string.IsNullOrEmpty(nickname))
		{
			player.Nickname = nickname;
		}

		string avatar = request.FormField("avatar");
		if (!string.IsNullOrEmpty(avatar))
		{
			player.Avatar = avatar;
		}

		ReadMaxLevel(request, player);
		JsonData data = Profile(player);
		data["token"] = player.Token;
		data["banned"] = player.Banned;
		data["serverTime"] = ServerState.FormatTime(state.UtcNow);
		return ServerResponse.Json(data);
	}

	/// <summary>
	/// Form nickname, avatar (max_level optional): stored on the caller's player.
	/// </summary>
	private ServerResponse UpdateProfile(ServerRequest request)
	{
		string nickname = request.FormField("nickname");
		if (string.IsNullOrEmpty(nickname))
		{
			return ServerResponse.Error(400, "empty nickname");
		}

		request.Player.Nickname = nickname;
		request.Player.Avatar = request.FormField("avatar") ?? request.Player.Avatar;
		ReadMaxLevel(request, request.Player);
		return ServerResponse.Json(Profile(request.Player));
	}

	/// <summary>
	/// Form max_level (optional): the player's highest level, shown to guild members.
	/// </summary>
	private static void ReadMaxLevel(ServerRequest request, ServerPlayer player)
	{
		int level;
		if (int.TryParse(request.FormField("max_level"), out level))
		{
			player.MaxLevel = level;
		}
	}

	private ServerResponse Time(ServerRequest request)
	{
		JsonData data = new JsonData();
		data["serverTime"] = ServerState.FormatTime(state.UtcNow);
		return ServerResponse.Json(data);
	}

	private static JsonData Profile(ServerPlayer player)
	{
		JsonData data = new JsonData();
		data["userID"] = player.UserID;
		data["nickname"] = player.Nickname;
		data["avatar"] = player.Avatar;
		return data;
	}
}
