// Stand-in for UnityEngine.Behaviour (the Unity engine is not available here).

namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		// Enabling sends OnEnable (and Awake the first time) on an active object, disabling sends OnDisable.
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
				{
					return;
				}
				m_Enabled = value;
				if (m_GameObject != null)
				{
					Lifecycle.Sync(m_GameObject);
				}
			}
		}

		public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }
	}
}
