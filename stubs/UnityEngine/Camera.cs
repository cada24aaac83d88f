// Stand-in for UnityEngine.Camera (the Unity engine is not available here). The UI is in screen space:
// world coordinates are screen pixels.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		// The first enabled camera in the scene; the scene always has one, so it is made when missing.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.s_Objects)
				{
					foreach (Component c in go.m_Components)
					{
						Camera cam = c as Camera;
						if (cam != null && !cam.m_Destroyed && cam.isActiveAndEnabled)
						{
							return cam;
						}
					}
				}
				return new GameObject("Main Camera").AddComponent<Camera>();
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return position;
		}
	}
}
