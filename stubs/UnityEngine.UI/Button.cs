// Stand-in for UnityEngine.UI.Button (the Unity engine is not available here).
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		// A click by the user (the host sends it): only a shown, enabled, interactable button
		// reacts. Returns whether the click was taken.
		public bool Press()
		{
			if (!IsInteractable())
			{
				return false;
			}
			onClick.Invoke();
			return true;
		}
	}
}
