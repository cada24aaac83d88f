// Stand-in for UnityEngine.UI.Toggle (the Unity engine is not available here).

namespace UnityEngine.UI
{
	public class Toggle : Selectable
	{
		private bool m_IsOn;
		private ToggleGroup m_Group;

		// Setting the group registers the toggle in it, as the scene's wiring does in Unity.
		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				if (m_Group != null)
				{
					m_Group.UnregisterToggle(this);
				}
				m_Group = value;
				if (m_Group != null)
				{
					m_Group.RegisterToggle(this);
					if (m_IsOn)
					{
						m_Group.NotifyToggleOn(this);
					}
				}
			}
		}

		// Switching on turns the others of its group off.
		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value)
				{
					return;
				}
				m_IsOn = value;
				if (m_IsOn && m_Group != null)
				{
					m_Group.NotifyToggleOn(this);
				}
			}
		}

		// Joins its group when shown, as in Unity (a copy made by Instantiate joins this way).
		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_Group != null)
			{
				m_Group.RegisterToggle(this);
			}
		}

		// A click by the user (the host sends it): flips the toggle, except that a toggle of a
		// group stays on when clicked again. Returns whether the click was taken.
		public bool Press()
		{
			if (!IsInteractable())
			{
				return false;
			}
			if (m_Group == null || !m_IsOn)
			{
				isOn = !m_IsOn;
			}
			return true;
		}
	}
}
