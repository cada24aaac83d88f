/*
 * Chooses which of the leaderboard view, the loading indicator and the "no arena finished" notice
 * to show, based on the event status and leaderboard state. If the events feature is locked, the
 * whole parent is hidden and nothing else changes. The more-info button is shown only for a closed
 * event whose leaderboard is final.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventViewTop : MonoBehaviour
{
	public GameObject				parent;
	public GameEventLeaderboardView	view;
	public GameObject				loading;

	public GameObject				noArenaFinished;

	public GameObject				showMoreBtn;
	public EventViewMoreInfo		moreInfoView;


	public void Populate(GameEvent gameEvent)
	{
		if (!GameManager.Instance.IsFeatureUnlocked("events"))
		{
			// Events disabled.
			parent.SetActive(false);
			return;
		}

		// A created event has no results yet, so everything is hidden and the view is cleared.
		if (gameEvent.status == GameEvent.Status.Created)
		{
			parent.SetActive(false);
			loading.SetActive(false);
			noArenaFinished.SetActive(false);
			view.Clear();
		}
		else if (gameEvent.status == GameEvent.Status.Active ||
			gameEvent.status == GameEvent.Status.Closed)
		{
			if (gameEvent.leaderboard != null)
			{
				parent.SetActive(true);
				// Available and Final show the values, NotAvailable shows the notice, and
				// Rebuilding or WaitingForLeaderboards show loading; any other state leaves the
				// children as they were.
				switch (gameEvent.leaderboard.state)
				{
					case GameEventLeaderboard.State.Available:
					case GameEventLeaderboard.State.Final:
						view.gameObject.SetActive(true);
						view.SetValues(gameEvent.leaderboard);
						noArenaFinished.SetActive(false);
						loading.SetActive(false);
						break;
					case GameEventLeaderboard.State.NotAvailable:
						view.gameObject.SetActive(false);
						noArenaFinished.SetActive(true);
						loading.SetActive(false);
						break;
					case GameEventLeaderboard.State.Rebuilding:
					case GameEventLeaderboard.State.WaitingForLeaderboards:
						view.gameObject.SetActive(false);
						noArenaFinished.SetActive(false);
						loading.SetActive(true);
						break;
				}
			}
			else
			{
				parent.SetActive(false);
			}
		}
		else if (gameEvent.status == GameEvent.Status.PendingResult)
		{
			// A pending result keeps the parent visible, shows only the loading indicator and
			// clears the view.
			parent.SetActive(true);
			loading.SetActive(true);
			noArenaFinished.SetActive(false);
			view.Clear();
		}

		if (gameEvent != null &&
			gameEvent.leaderboard != null)
		{
			// For example, Closed with Final shows the button, while Active with Final hides it.
			SetMoreInfo(gameEvent.status == GameEvent.Status.Closed &&
				gameEvent.leaderboard.state == GameEventLeaderboard.State.Final);
		}
		else
		{
			SetMoreInfo(false);
		}
	}


	private void SetMoreInfo(bool miEnabled)
	{
		showMoreBtn.SetActive(miEnabled);
	}


	public void OnMoreInfo()
	{
		moreInfoView.SetVisible(true);
	}
}
