/*
 * Empty dirty overrides stop this Graphic from ever rebuilding mesh or material.
 */
using UnityEngine;
using UnityEngine.UI;

public class TouchArea : Graphic
{
	public override void SetMaterialDirty() {}
	public override void SetVerticesDirty() {}
}
