using UnityEngine;

/// <summary>
/// Extra details of a finished league event, shown on request.
/// </summary>
public class EventViewMoreInfo : MonoBehaviour
{
	public void SetVisible(bool visible)
	{
		gameObject.SetActive(visible);
	}
}
