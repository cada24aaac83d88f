// Stand-in for UnityEngine.RectTransform (the Unity engine is not available here): the transform of UI
// objects. Anchors and pivot sit at the centre, so anchoredPosition is the local x/y and the rect is
// sizeDelta centred on the pivot.
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		internal Vector2 m_SizeDelta = new Vector2(100f, 100f);

		public Vector2 sizeDelta
		{
			get { return m_SizeDelta; }
			set { m_SizeDelta = value; }
		}

		public Vector2 anchoredPosition
		{
			get { return new Vector2(m_LocalPosition.x, m_LocalPosition.y); }
			set { m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z); }
		}

		public Rect rect
		{
			get { return new Rect(-m_SizeDelta.x / 2f, -m_SizeDelta.y / 2f, m_SizeDelta.x, m_SizeDelta.y); }
		}
	}
}
