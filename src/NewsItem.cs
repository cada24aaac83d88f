using System;
using LitJson;
using UnityEngine;

/// <summary>
/// One news feed entry: text, date, thumbnail and an optional action ("url:..." or "dlink:...").
/// Sorted newest first.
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

	public event Action onTextureChanged;

	/// <summary>
	/// Null when the entry cannot be read.
	/// </summary>
	public static NewsItem CreateFromJSON(JsonData data)
	{
		throw new NotImplementedException("news");
	}

	public string GetTitle()
	{
		throw new NotImplementedException("news");
	}

	public string GetContent()
	{
		throw new NotImplementedException("news");
	}

	public string GetActionLabel()
	{
		throw new NotImplementedException("news");
	}

	public bool ShouldDisplay()
	{
		throw new NotImplementedException("news");
	}

	/// <summary>
	/// Shown and not looked at yet.
	/// </summary>
	public bool IsUnviewed()
	{
		return ShouldDisplay() && !state.visualized;
	}

	public void LoadThumbnail()
	{
		throw new NotImplementedException("news");
	}

	public void ReplaceTexture(Texture2D newTexture)
	{
		throw new NotImplementedException("news");
	}

	public int CompareTo(NewsItem other)
	{
		return other.date.CompareTo(date);
	}
}
