/*
 * Drives a tutorial pointer with an optional localized message bubble. Setting tutorialName resets
 * tutorialStep to 0. The show methods activate the pointer, toggle the bubble by message id and
 * set the animator. The temporary variant ends in AnimationComplete, which posts
 * "tutorialCompleted" and hides. SetPosition mirrors the pointer toward the side it sits on.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pointer : MonoBehaviour
{
	public GameObject messageBubble;
	public Text messageText;

    private string _tutorialName;
    /// <summary>
    /// Runtime only and not serialized with the prefab; it is reset whenever tutorialName is
    /// assigned.
    /// </summary>
    [System.NonSerialized]
    public int tutorialStep;

	private Animator _animator;

    public string tutorialName {
        get {
            return _tutorialName;
        }
        // Assigning any name, even the current one, restarts the step count at 0.
        set {
            _tutorialName = value;
            tutorialStep = 0;
        }
    }

	void Awake ()
	{
		_animator = GetComponent<Animator> ();
	}

    public bool Visible {
        get {
            return gameObject.activeInHierarchy;
        }
    }

	public void ShowWithMessage (string messageId, bool stopAnimation = false)
	{
		gameObject.SetActive (true);
		// A null or empty id shows the pointer with no bubble.
		if (string.IsNullOrEmpty (messageId)) {
			messageBubble.SetActive (false);
		} else {
			messageBubble.SetActive (true);
			messageText.text = Locale.GetString (messageId);
		}

		// Speed 0 freezes the current frame without restarting the idle clip.
		if (stopAnimation) {
			_animator.speed = 0;
		} else {
            _animator.Play("idle", -1, 0);
            _animator.speed = 1;
		}

		// Stops any LeanTween tweens still running on this object.
		LeanTween.cancel (gameObject);
	}

    /// <summary>
    /// Same as the first overload, but param1 is passed to the localized string and the idle clip
    /// always plays.
    /// </summary>
    public void ShowWithMessage(string messageId, object param1)
    {
        gameObject.SetActive(true);
        if (string.IsNullOrEmpty(messageId))
        {
            messageBubble.SetActive(false);
        }
        else
        {
            messageBubble.SetActive(true);
            messageText.text = Locale.GetString(messageId, param1);
        }

        _animator.Play("idle", -1, 0);
        _animator.speed = 1;

        LeanTween.cancel(gameObject);
    }

	/// <summary>
	/// Unlike the other show methods, it leaves any LeanTween tweens running.
	/// </summary>
	public void ShowTemporaryWithMessage(string messageId)
    {
		gameObject.SetActive (true);
		if (string.IsNullOrEmpty (messageId)) {
			messageBubble.SetActive (false);
		} else {
			messageBubble.SetActive (true);
			messageText.text = Locale.GetString (messageId);
		}

		// The clip's completion event posts "tutorialCompleted" for the current tutorial and hides
		// the pointer; it runs even after a show that stopped the animation.
		_animator.Play("show_temporary", -1, 0);
		_animator.speed = 1;
	}

	public void Hide ()
	{
		// Tweens are cancelled before the object is deactivated.
		LeanTween.cancel (gameObject);
		gameObject.SetActive (false);
	}

	public void SetPosition (Vector2 position)
	{
		var scale = Vector3.one;
		// Each axis is flipped when its coordinate is positive; the message text gets the same
		// scale.
		if (position.x > 0) {
			scale.x = -1;
		}
		if (position.y > 0) {
			scale.y = -1;
		}
		transform.localScale = scale;
		messageText.transform.localScale = scale;

		transform.position = position;
	}

	public void AnimationComplete (string animName)
	{
		// The name is posted before Hide, while the pointer still holds it.
		if (animName.Equals ("show_temporary")) {
            NotificationCenter.PostNotification("tutorialCompleted", tutorialName);
			Hide ();
        }
	}
}
