/*
 * Modal window that lists news cards and plays its own show and hide animations. The
 * animInProgress flag ignores close presses until AnimationComplete reports that the current
 * animation has ended.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

//=================================================
public class NewsView : ModalWindow
{
	public enum Source {
		NotSet = 0,
		InGame,
		Settings,
	}

	public Source source = Source.NotSet;

	public GameObject thumbPrefab;

	public RectTransform container;
	public Text noNews;
	
	private bool animInProgress = false;
	private Animator _animator;

	//=================================================

	private void Awake()
	{
		_animator = GetComponent<Animator>();
	}

	public void Populate(NewsManager nm)
	{
		// track
		AnalyticsManager.Instance.SendNewsFeedEvent("news_opened");

		if (nm.news.Count == 0) {
			noNews.gameObject.SetActive(true);
			return;
		}

		noNews.gameObject.SetActive(false);

		// Only non-null items that pass ShouldDisplay get a card, each one parented under the
		// container.
		nm.news.ForEach(x => {
			if (x != null && x.ShouldDisplay()) {
				GameObject go = GameObject.Instantiate(thumbPrefab);
				go.transform.SetParent(container, false);
				NewsThumb newsThumb = go.GetComponent<NewsThumb>();
				newsThumb.Populate(x);
			}
		});

		// animator
		_animator.Play("show_animation", -1, 0f);
		animInProgress = true;
	}

	public void OnCloseButtonPressed()
	{
		// Ignores close presses during the show or hide animation, so the hide cannot start twice.
		if (animInProgress)
			return;

		// refresh the counter
		NewsManager.Instance.RefreshNewsButton();

		// notify about settings if we never did before
		if (!NewsManager.Instance.tipDisplayed) {
			// The settings tip is shown at most once. Only a window opened from the game shows the
			// dialog, but the flag is set for any source.
			if (source == Source.InGame) {
				string title = Locale.GetString("NEWS");
				string msg = Locale.GetString("NEWS_IN_SETTINGS");
				GameplayScene.Instance.confirmationWindow.ShowWithTitle(title, msg, true);
			}

			NewsManager.Instance.tipDisplayed = true;
		}

		// animator
		_animator.Play("hide_animation", -1, 0f);
		animInProgress = true;
	}

	public void AnimationComplete(string animName)
	{
		// only when hiding
		if (animName.Equals("hide_animation")) {
			// The window is destroyed only after the hide animation, so the exit animation always
			// plays in full.
			GameplayScene.Instance.DestroyModalWindow(this);
		}

		animInProgress = false;
	}
}
