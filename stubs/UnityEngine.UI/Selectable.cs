// Stand-in for UnityEngine.UI.Selectable (the Unity engine is not available here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;

		public virtual void Select()
		{
			if (EventSystem.current == null)
			{
				return;
			}
			EventSystem.current.SetSelectedGameObject(gameObject);
		}

		// Can the user act on it now: shown, enabled and interactable.
		public bool IsInteractable()
		{
			return interactable && IsActive();
		}
	}
}
