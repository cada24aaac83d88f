// Stand-in for the game's HTTP backend (the real servers are not available here).
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The news feed: GET /news/ gives the items held, {news: [item]}; POST /news/add (the stand-in's
/// own, for a try) adds an item or replaces the one with its id. Item keys as NewsItem reads them:
/// id, date ("yyyy_MM_dd_HH_mm_ss" UTC), title/content/label ({locale: text}), image (file name of
/// the thumbnail, which the game reads from the storage's news/images/), action ("url:..." or
/// "dlink:..."), action_type.
/// </summary>
public class NewsEndpoints : IServerArea
{
	private ServerState state;

	public void Register(ServerRouter router, ServerState state)
	{
		this.state = state;
		router.Get("/news", true, List);
		router.Post("/news/add", false, Add);
	}

	private ServerResponse List(ServerRequest request)
	{
		JsonData items = new JsonData();
		items.SetJsonType(JsonType.Array);
		foreach (JsonData item in state.Area<NewsState>().Items)
		{
			items.Add(item);
		}

		JsonData data = new JsonData();
		data["news"] = items;
		return ServerResponse.Json(data);
	}

	/// <summary>
	/// Form: id (default: the next number), date (default: now), title, content, label (texts in
	/// en_US; "title.es_ES" and the like for another language), image, action, action_type.
	/// </summary>
	private ServerResponse Add(ServerRequest request)
	{
		List<JsonData> items = state.Area<NewsState>().Items;
		JsonData item = new JsonData();
		item["id"] = request.FormField("id") ?? (items.Count + 1).ToString();
		item["date"] = request.FormField("date") ?? ServerState.FormatTime(state.UtcNow);
		foreach (KeyValuePair<string, string> field in request.Form)
		{
			string[] parts = field.Key.Split('.');
			if (parts[0] == "title" || parts[0] == "content" || parts[0] == "label")
			{
				if (!item.Keys.Contains(parts[0]))
				{
					item[parts[0]] = new JsonData();
				}
				item[parts[0]][parts.Length > 1 ? parts[1] : "en_US"] = field.Value;
			}
			else if (field.Key == "image" || field.Key == "action" || field.Key == "action_type")
			{
				item[field.Key] = field.Value;
			}
		}

		items.RemoveAll(x => (string)x["id"] == (string)item["id"]);
		items.Add(item);
		return ServerResponse.Json(item);
	}
}

/// <summary>
/// The news items the backend holds, in the order they were added.
/// </summary>
public class NewsState
{
	public readonly List<JsonData> Items = new List<JsonData>();
}
