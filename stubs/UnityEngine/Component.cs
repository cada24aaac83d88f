// Stand-in for UnityEngine.Component (the Unity engine is not available here).
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		internal override bool IsAlive { get { return !m_Destroyed && (object)m_GameObject != null; } }

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject == null ? null : m_GameObject.m_Transform; } }

		public override string name
		{
			get { return m_GameObject == null ? base.name : m_GameObject.name; }
			set
			{
				if (m_GameObject == null)
				{
					base.name = value;
				}
				else
				{
					m_GameObject.name = value;
				}
			}
		}

		public T GetComponent<T>()
		{
			return m_GameObject.GetComponent<T>();
		}
	}
}
