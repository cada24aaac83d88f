// Stand-in for UnityEngine.EventSystems.PointerEventData (the Unity engine is not available here).
namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		// Screen position of the pointer.
		public Vector2 position { get; set; }

		public PointerEventData(EventSystem eventSystem)
		{
		}
	}
}
