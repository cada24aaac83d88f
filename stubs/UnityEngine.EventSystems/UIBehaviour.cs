// Stand-in for UnityEngine.EventSystems.UIBehaviour, the base of the UI components (the Unity engine is not available here).
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void OnEnable()
		{
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnDisable()
		{
		}

		// Active and enabled, as Unity's UIBehaviour.IsActive.
		public virtual bool IsActive()
		{
			return enabled && gameObject.activeInHierarchy;
		}
	}
}
