// Stand-in for the game's HTTP backend (the real servers are not available here).
using System.Collections.Generic;
using System.Net;

/// <summary>
/// What a handler gets: the query fields, the form fields of a POST body
/// (application/x-www-form-urlencoded, as WWWForm sends them) and the caller's player, if its
/// bearer token is known.
/// </summary>
public class ServerRequest
{
	public string Method;
	public string Path;
	public Dictionary<string, string> Query;
	public Dictionary<string, string> Form;
	public string Token;
	public ServerPlayer Player;

	/// <summary>
	/// The form field, or null when it was not sent.
	/// </summary>
	public string FormField(string name)
	{
		string value;
		return Form.TryGetValue(name, out value) ? value : null;
	}

	/// <summary>
	/// The query field, or null when it was not sent.
	/// </summary>
	public string QueryField(string name)
	{
		string value;
		return Query.TryGetValue(name, out value) ? value : null;
	}

	/// <summary>
	/// "a=1&amp;b=x%20y" → {a: "1", b: "x y"}.
	/// </summary>
	public static Dictionary<string, string> ParseFields(string text)
	{
		Dictionary<string, string> fields = new Dictionary<string, string>();
		if (string.IsNullOrEmpty(text))
		{
			return fields;
		}

		foreach (string pair in text.Split('&'))
		{
			if (pair.Length == 0)
			{
				continue;
			}

			int equals = pair.IndexOf('=');
			string name = equals < 0 ? pair : pair.Substring(0, equals);
			string value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
			fields[WebUtility.UrlDecode(name)] = WebUtility.UrlDecode(value);
		}

		return fields;
	}
}
