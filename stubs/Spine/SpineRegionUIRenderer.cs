// Stand-in for SpineRegionUIRenderer, the UI graphic that shows one Spine region attachment (from the Spine UI
// helpers the game shipped with; not available here). Global namespace, as GraphicsManager.cs uses it without
// a namespace of its own. Setting Region sizes the graphic to the region, as its native size.
using UnityEngine;
using UnityEngine.UI;

public class SpineRegionUIRenderer : MaskableGraphic
{
	private Spine.RegionAttachment region;

	public Spine.RegionAttachment Region
	{
		get { return region; }
		set
		{
			region = value;
			SetNativeSize();
		}
	}

	public override void SetNativeSize()
	{
		if (region != null && region.Width > 0f && region.Height > 0f && rectTransform != null)
		{
			rectTransform.sizeDelta = new Vector2(region.Width, region.Height);
		}
	}
}
