// Stand-in for the ad network's SDK (Unity Ads, namespace UnityEngine.Advertisements; not available here).
// Ads are ready once the SDK is initialized. An ad shown plays to its end at once: its callback hears
// that it finished on the next frame, as the real SDK answers when its ad closes.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		private static bool s_Initialized;

		public static void Initialize(string gameId)
		{
			s_Initialized = true;
		}

		public static bool IsReady(string placementId)
		{
			return s_Initialized;
		}

		public static void Show(string placementId, ShowOptions showOptions)
		{
			ShowResult result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
			Engine.Post(() =>
			{
				if (showOptions != null && showOptions.resultCallback != null)
				{
					showOptions.resultCallback(result);
				}
			});
		}
	}
}
