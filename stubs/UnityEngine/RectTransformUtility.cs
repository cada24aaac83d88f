// Stand-in for UnityEngine.RectTransformUtility (the Unity engine is not available here). Screen points are
// world points (screen-space UI, see Camera).
namespace UnityEngine
{
	public static class RectTransformUtility
	{
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector3 world = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(screenPoint);
			Vector3 local = rect.InverseTransformPoint(world);
			Rect r = rect.rect;
			return local.x >= r.xMin && local.x <= r.xMax && local.y >= r.yMin && local.y <= r.yMax;
		}
	}
}
