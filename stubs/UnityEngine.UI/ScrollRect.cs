// Stand-in for UnityEngine.UI.ScrollRect (the Unity engine is not available here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		private RectTransform m_Content;
		private RectTransform m_Viewport;

		// A scroll view standing in for one of the unwritten scene (a placeholder) makes its
		// "Viewport" and "Viewport/Content" children on first use, as the scene would have had them.
		public RectTransform viewport
		{
			get
			{
				if (m_Viewport == null && gameObject != null && gameObject.m_Placeholder)
				{
					m_Viewport = (RectTransform)Placeholders.MakeChild(gameObject, "Viewport").transform;
				}
				return m_Viewport;
			}
		}

		public RectTransform content
		{
			get
			{
				if (m_Content == null && gameObject != null && gameObject.m_Placeholder)
				{
					m_Content = (RectTransform)Placeholders.MakeChild(viewport.gameObject, "Content").transform;
				}
				return m_Content;
			}
		}

		// No layout runs here, so the position is kept as set; 1 is the top.
		public float verticalNormalizedPosition { get; set; } = 1f;
	}
}
