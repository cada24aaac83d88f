using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using LitJson;

/// <summary>
/// Another player: a login of its own on the server stand-in, then its endpoints called as the game
/// calls them (tests make the second player of a guild this way).
/// </summary>
public class RemotePlayer
{
	static readonly HttpClient http = new HttpClient();
	readonly string token;
	public readonly string Nickname;

	public RemotePlayer(string nickname)
	{
		Nickname = nickname;
		token = (string)Call("POST", "/login", "device_id=" + Guid.NewGuid().ToString("N") + "&nickname=" + nickname)["token"];
	}

	public JsonData Call(string method, string path, string form = null)
	{
		HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), TestGame.Server.Url + path);
		if (form != null)
		{
			message.Content = new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded");
		}
		message.Headers.Authorization = token == null ? null : new AuthenticationHeaderValue("Bearer", token);
		return JsonMapper.ToObject(http.Send(message).Content.ReadAsStringAsync().Result);
	}
}
