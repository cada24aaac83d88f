using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Builds the scene's root objects as the scene file would: the online services, the static
/// resources, the event system and the game scene's owner. The host and the tests use it alike.
/// </summary>
public static class SceneSetup
{
	public static GameplayScene Build()
	{
		GameplayScene scene = null;
		Engine.Run(() =>
		{
			GameObject online = new GameObject("OnlineServices");
			online.AddComponent<GuildManager>();
			online.AddComponent<NewsManager>();
			online.AddComponent<DLCManager>();
			new GameObject("StaticResources").AddComponent<StaticResources>();
			new GameObject("EventSystem").AddComponent<EventSystem>();
			scene = new GameObject("GameplayScene", typeof(RectTransform)).AddComponent<GameplayScene>();
		});
		return scene;
	}
}
