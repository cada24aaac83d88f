/*
 * Shows a modal popup saying the player was removed from a guild, with close and auto-join
 * actions. Spawn instantiates the prefab under the UI root and fills in the message, and Awake
 * registers the window. Every close path plays the hide animation, and its completion callback
 * then destroys the window.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


public class GuildKickedPopup : ModalWindow
{
    public Text textContents;
	private Animator _animator;
	/// <summary>
	/// Set while the hide animation plays, so repeated close requests are ignored.
	/// </summary>
	protected bool _animInProgress;
	
	public static GuildKickedPopup Spawn(string oldGuild) 
	{
		GameObject prefab = Resources.Load<GameObject>("Hud/Guilds/Misc/GuildKickedPopup");
        GameObject popup = Instantiate<GameObject>(prefab, GameplayScene.Instance.uiRoot);

        GuildKickedPopup kickedPopup = popup.GetComponent<GuildKickedPopup>();
        kickedPopup.textContents.text = Locale.GetString("GUILD_MESSAGE_KICKED_CONTENT", new object[] { oldGuild });
		return kickedPopup;
	}
	
	private void Awake()
    {
        _animator = GetComponent<Animator>();
		_animInProgress = false;

        GameplayScene.Instance.AddModalWindow(this);
    }

	public virtual void Update()
	{
		if (CommonUtils.BackKeyPressed())
		{
			OnCloseButton ();
		}
	}
		
	public void OnBackgroundTouch() 
	{
		if (_animInProgress)
			return;
			
		OnCloseButton();
	}

    public void OnAutoJoin()
    {
        GuildManager manager = GuildManager.Instance;
        // Run on the manager rather than this popup, so the coroutine outlives the popup's
        // destruction.
        manager.StartCoroutine(manager.AutoJoinGuild(false));

        OnCloseButton();
    }
		
	public void OnCloseButton()
	{
		if (_animInProgress)
			return;
			
		_animator.Play ("hide_animation", -1, 0f);
		_animInProgress = true;
		
		SoundManager.Instance.PlayInterfaceTapSound ();
	}
	
	public void AnimationComplete(string animName)
	{
		// Only the hide animation removes the window; other animations just clear the busy flag.
		if (animName.Equals("hide_animation"))
		{
			GameplayScene.Instance.DestroyModalWindow (this);
		}
		
		_animInProgress = false;
	}
}
