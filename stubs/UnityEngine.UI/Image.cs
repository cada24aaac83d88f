// Stand-in for UnityEngine.UI.Image (the Unity engine is not available here).
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		private float m_FillAmount = 1f;

		// Sprites here are blank and have no size, so SetNativeSize (Graphic's) leaves the rect as it is.
		public Sprite sprite { get; set; }
		public bool preserveAspect { get; set; }

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}
	}
}
