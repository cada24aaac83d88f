using System;
using System.Globalization;
using Firebase.Storage;
using LitJson;
using UnityEngine;

/// <summary>
/// One news feed entry: text, date, thumbnail and an optional action ("url:..." or "dlink:...").
/// Sorted newest first.
/// JSON (as GET /news/ and the cache give it): {"id", "date": "yyyy_MM_dd_HH_mm_ss" UTC, "title",
/// "content", "label": {"&lt;locale&gt;": text, ...}, "image": file name of the thumbnail,
/// "action", "action_type"}; all but id and date may be left out.
/// </summary>
public class NewsItem : IComparable<NewsItem>
{
	public string id;
	public NewsItemState state;
	public DateTime date;
	public string textureAddress;
	public Texture2D texture;
	public string action;
	public string actionType;

	// Texts by locale.
	private JsonData title;
	private JsonData content;
	private JsonData actionLabel;

	public event Action onTextureChanged;

	/// <summary>
	/// Null when the entry cannot be read.
	/// </summary>
	public static NewsItem CreateFromJSON(JsonData data)
	{
		try
		{
			NewsItem item = new NewsItem();
			item.id = data["id"].ToString();
			item.date = DateTime.ParseExact((string)data["date"], "yyyy_MM_dd_HH_mm_ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
			item.title = Optional(data, "title");
			item.content = Optional(data, "content");
			item.actionLabel = Optional(data, "label");
			item.textureAddress = OptionalString(data, "image");
			item.action = OptionalString(data, "action");
			item.actionType = OptionalString(data, "action_type");
			return item;
		}
		catch (Exception e)
		{
			Debug.LogWarning("[NewsItem] Cannot read a news item: " + e.Message);
			return null;
		}
	}

	private static JsonData Optional(JsonData data, string key)
	{
		return data.Keys.Contains(key) ? data[key] : null;
	}

	private static string OptionalString(JsonData data, string key)
	{
		JsonData value = Optional(data, key);
		return value != null && value.IsString ? (string)value : null;
	}

	/// <summary>
	/// The text in the current language, else in the first one given.
	/// </summary>
	private static string Localized(JsonData texts)
	{
		if (texts == null || !texts.IsObject)
		{
			return string.Empty;
		}

		string locale = Locale.GetCurrentLocale();
		if (texts.Keys.Contains(locale))
		{
			return (string)texts[locale];
		}
		foreach (string language in texts.Keys)
		{
			return (string)texts[language];
		}
		return string.Empty;
	}

	public string GetTitle()
	{
		return Localized(title);
	}

	public string GetContent()
	{
		return Localized(content);
	}

	public string GetActionLabel()
	{
		return Localized(actionLabel);
	}

	/// <summary>
	/// Shown from its date on.
	/// </summary>
	public bool ShouldDisplay()
	{
		return date <= DateTime.Now;
	}

	/// <summary>
	/// Shown and not looked at yet.
	/// </summary>
	public bool IsUnviewed()
	{
		return ShouldDisplay() && !state.visualized;
	}

	/// <summary>
	/// Takes the thumbnail from the newsfeed image cache, else downloads it from the storage
	/// (&lt;storage root&gt;/news/images/&lt;image&gt;) into the cache; the texture changes when it arrives.
	/// </summary>
	public void LoadThumbnail()
	{
		if (string.IsNullOrEmpty(textureAddress))
		{
			return;
		}

		Texture2D cached = GraphicsManager.Instance.GetLocalNewsfeedImage(textureAddress);
		if (cached != null)
		{
			ReplaceTexture(cached);
			return;
		}

		if (!NetworkWatcher.Instance.hasInternet)
		{
			return;
		}

		string root = CommonUtils.GetString(CommonUtils.BetaBuild ? "frbbeta" : "frb");
		string url = root + "/" + NewsManager.newsFolder + NewsManager.newsImgFolder + textureAddress;
		FirebaseStorage.DefaultInstance.GetReferenceFromUrl(url).GetBytesAsync(NewsManager.maxDownloadSize).ContinueWith(task => {
			if (task.IsFaulted || task.IsCanceled)
			{
				Debug.LogWarning("[NewsItem] Cannot download the thumbnail " + textureAddress);
				return;
			}
			ReplaceTexture(GraphicsManager.Instance.SaveLocalNewsfeedImage(textureAddress, task.Result));
		});
	}

	public void ReplaceTexture(Texture2D newTexture)
	{
		texture = newTexture;
		if (onTextureChanged != null)
		{
			onTextureChanged();
		}
	}

	public int CompareTo(NewsItem other)
	{
		return other.date.CompareTo(date);
	}
}
