/*
 * Shows a speech bubble with a localized message, whose "{0}" is replaced by the player's
 * nickname. During the start-game tutorial, the end of the hide animation moves the tutorial
 * forward. The bubble then reopens with the next message, or the monster loads when that message
 * is "show_monster". The "tutorialAdvanced" notification also reopens the bubble. Outside the
 * tutorial, ManualUpdate counts the caller's frame deltas and hides the bubble once
 * minionMessageDuration is passed.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogBubble : MonoBehaviour
{
	public Text bubbleText;

	private Animator _animator;

	private bool animationInProgress;

	private float timer;

	void Awake()
	{
		_animator = GetComponent<Animator>();

		NotificationCenter.AddObserver(TutorialAdvancedHandler, "tutorialAdvanced");
	}

	public void SetBubbleText(string text)
	{
		// The argument is a locale key and is replaced by its text before the check.
		text = Locale.GetString(text);
		if (text.Contains("{0}"))
		{

			text = string.Format(text, GameManager.Instance.nickname);
		}

		bubbleText.text = text;
	}

	public void AnimationComplete(string animName)
	{
		Tutorial tut = GameManager.Instance.startGameTutorial;
		// In the tutorial the bubble is never deactivated after hiding; it either reopens or
		// leaves the monster to appear.
		if (tut!=null && tut.TutorialInProgress) {
			if (animName.Equals("hide_animation")) {
				tut.AdvanceTutorial();
				if (tut.TutorialInProgress) {
					string message = tut.GetCurrentTutorialMessage();
					if (!message.Equals("show_monster")) {
						ShowBubble();
					} else {
						GameManager.Instance.currentLevel.LoadCurrentMonster();
					}
				}
			}
		} else {
			if (animName.Equals("hide_animation"))
			{
				gameObject.SetActive(false);
			}
		}

		animationInProgress = false;
	}

	public void ManualUpdate(float delta)
	{
		if (!gameObject.activeInHierarchy)
			return;

		// During the tutorial the timer is frozen, so the bubble stays until the tutorial hides
		// it.
		if (!GameManager.Instance.StartGameTutorialInProgress)
		{
			timer += delta;

			if (timer > GameManager.Instance.minionMessageDuration)
			{
				HideBubble();

				timer = 0;
			}
		}
	}

	public void TutorialAdvancedHandler(Notification note)
	{
		Tutorial tut = GameManager.Instance.startGameTutorial;

		if (tut.TutorialInProgress) {
			string message = tut.GetCurrentTutorialMessage();
			if (!message.Equals("show_monster")) {
				ShowBubble();
			}
		}
	}

	public void ShowBubble(bool animate = true)
	{
		gameObject.SetActive(true);
		if (animate)
			_animator.Play("show_animation", -1, 0);
		else
			_animator.Play("show_animation", -1, 1f);
		animationInProgress = true;

		// Reset so a bubble shown again gets its full display time.
		timer = 0;
	}

	public void HideBubble()
	{
		// A hide requested during any animation is dropped.
		if (animationInProgress)
			return;
		
		_animator.Play("hide_animation", -1, 0);
		animationInProgress = true;
	}
}
