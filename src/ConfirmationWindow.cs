/*
 * Shows a shared modal window for a message alone or for a yes/no question, and reports the answer
 * through an optional callback. ShowWithTitle sets the text, picks the OK button or the YES/NO
 * pair, and passes the callback to ShowWithDelegate. ShowWithDelegate ignores the request while
 * the window is already active. Every button handler is ignored while an animation plays. Each one
 * calls the callback (NO, close, background tap and back key with false; OK and YES with true) and
 * then starts the hide animation. The callback stays stored until the next show.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmationWindow : ModalWindow
{
	public Text textTitle;

	public Text textContents;

	public Button buttonOK;
	public Button buttonYES;
	public Button buttonNO;

	private System.Action<bool> handler=null;

	private Animator _animator;
	protected bool _animInProgress;
	
	private void Awake()
	{
		_animator = GetComponent<Animator>();
		_animInProgress = false;
	}
	
	public void OnBackgroundTouch()
	{
		if (_animInProgress)
			return;
		
		OnCloseButton();
	}
	
	public void OnCloseButton()
	{
		if (_animInProgress)
			return;
		
		if (handler!=null) {
			handler(false);
		}
		
		// The handler runs before the hide starts, so it can open another window at once.
		_animator.Play("hide_animation", -1, 0);
		_animInProgress = true;
		SoundManager.Instance.PlayInterfaceTapSound();
	}
	
	public void OnOKButton()
	{
		if (_animInProgress)
			return;
		
		// The tap sound plays only when there is no handler.
		if (handler!=null) {
			handler(true);
		}else{
            SoundManager.Instance.PlayInterfaceTapSound();
        }
		
		_animator.Play("hide_animation", -1, 0);
		_animInProgress = true;
		
	}
	
	public void OnYESButton()
	{
		if (_animInProgress)
			return;
		
		if (handler!=null) {
			handler(true);
		}
		
		_animator.Play("hide_animation", -1, 0);
		_animInProgress = true;
		SoundManager.Instance.PlayInterfaceTapSound();
	}
	
	public void OnNOButton()
	{
		if (_animInProgress)
			return;
		
		OnCloseButton();
	}
	
	public virtual void ShowWithDelegate(System.Action<bool> handler)
	{
		// If window is already displaying, ignore the Show request
		if (gameObject.activeInHierarchy)
			return;
		
		this.handler = handler;
		
		gameObject.SetActive(true);
		// Moving the window to the end of its parent's children makes it draw above its siblings.
		gameObject.transform.SetAsLastSibling();
		_animator.Play("show_animation", -1, 0);
		_animInProgress = true;

	}

	public void ShowWithTitle(string title, string message, bool infoOnly = true, System.Action<bool> handler = null)
	{
		textTitle.text = title;
		textContents.text = message;
		// With infoOnly only OK is visible; otherwise only YES and NO are.
		buttonOK.gameObject.SetActive(infoOnly);
		buttonNO.gameObject.SetActive(!infoOnly);
		buttonYES.gameObject.SetActive(!infoOnly);
		ShowWithDelegate(handler);
	}
	
	public void AnimationComplete(string animName)
	{
		if (animName.Equals("hide_animation"))
		{
			gameObject.SetActive(false);
		}
		
		_animInProgress = false;
	}
	
	public virtual void Update()
	{
		if (CommonUtils.BackKeyPressed()) {
			OnNOButton();
		}
	}
}
