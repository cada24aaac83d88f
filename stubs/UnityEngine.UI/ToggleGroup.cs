// Stand-in for UnityEngine.UI.ToggleGroup (the Unity engine is not available here).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ToggleGroup : UIBehaviour
	{
		private readonly List<Toggle> m_Toggles = new List<Toggle>();

		// The toggles of the group that are on and shown (a hidden toggle leaves its group, as in Unity).
		public IEnumerable<Toggle> ActiveToggles()
		{
			return m_Toggles.Where(t => t != null && t.isOn && t.IsActive()).ToList();
		}

		internal void RegisterToggle(Toggle toggle)
		{
			if (!m_Toggles.Contains(toggle))
			{
				m_Toggles.Add(toggle);
			}
		}

		internal void UnregisterToggle(Toggle toggle)
		{
			m_Toggles.Remove(toggle);
		}

		internal void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle other in m_Toggles.ToArray())
			{
				if (other != toggle && other != null)
				{
					other.isOn = false;
				}
			}
		}
	}
}
