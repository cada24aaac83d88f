// Stand-in for UnityEngine.UI.LayoutRebuilder (the Unity engine is not available here).
namespace UnityEngine.UI
{
	public static class LayoutRebuilder
	{
		// The only layout done here: under layoutRoot, an object with a ContentSizeFitter set to
		// PreferredSize vertically and a Text gets the text's preferred height.
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
			if (layoutRoot == null)
			{
				return;
			}
			ContentSizeFitter fitter = layoutRoot.GetComponent<ContentSizeFitter>();
			Text text = layoutRoot.GetComponent<Text>();
			if (fitter != null && text != null && fitter.verticalFit == ContentSizeFitter.FitMode.PreferredSize)
			{
				layoutRoot.sizeDelta = new Vector2(layoutRoot.sizeDelta.x, text.preferredHeight);
			}
			foreach (Transform child in layoutRoot)
			{
				ForceRebuildLayoutImmediate(child as RectTransform);
			}
		}
	}
}
