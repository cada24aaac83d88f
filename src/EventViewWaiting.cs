/*
 * Shows the bubble container when enabled with a current event, and hides it again when disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventViewWaiting : MonoBehaviour
{
	public RectTransform	bubbleContainer;

	private GameEvent		gameEvent;


	public void OnEnable()
	{
		gameEvent = GameEventsManager.Instance.currentEvent;
		if (gameEvent == null)
		{
			return;
		}

		bubbleContainer.gameObject.SetActive(true);
	}


	public void OnDisable()
	{
		bubbleContainer.gameObject.SetActive(false);
	}
}
