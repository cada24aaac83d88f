// Stand-in for UnityEngine.EventSystems.EventSystem (the Unity engine is not available here).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> m_EventSystems = new List<EventSystem>();

		private GameObject m_CurrentSelected;

		// The first enabled event system of the scene (the one on the "EventSystem" object).
		public static EventSystem current
		{
			get
			{
				m_EventSystems.RemoveAll(e => e == null);
				return m_EventSystems.Count > 0 ? m_EventSystems[0] : null;
			}
		}

		public GameObject currentSelectedGameObject
		{
			get { return m_CurrentSelected; }
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			m_CurrentSelected = selected;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (!m_EventSystems.Contains(this))
			{
				m_EventSystems.Add(this);
			}
		}

		protected override void OnDisable()
		{
			m_EventSystems.Remove(this);
			base.OnDisable();
		}
	}
}
