// Stand-in for UnityEngine.UI.ContentSizeFitter (the Unity engine is not available here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode
		{
			Unconstrained,
			MinSize,
			PreferredSize
		}

		public FitMode verticalFit { get; set; }
	}
}
