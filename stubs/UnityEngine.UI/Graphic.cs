// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic (the Unity engine is not available here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public Color color { get; set; } = Color.white;
		public virtual Material material { get; set; }
		public bool raycastTarget { get; set; } = true;

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		// Nothing is drawn, so the dirty marks have nothing to rebuild.
		public virtual void SetMaterialDirty()
		{
		}

		public virtual void SetVerticesDirty()
		{
		}

		// A plain graphic has no native size (as in Unity); Image gives the sprite's.
		public virtual void SetNativeSize()
		{
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}
}
