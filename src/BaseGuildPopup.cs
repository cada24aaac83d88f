using UnityEngine;

/// <summary>
/// Base of the guild popups: each one goes on the guild HUD stack when it wakes and leaves it when
/// closed, so the back key closes the top one first.
/// </summary>
public class BaseGuildPopup : ModalWindow
{
	protected virtual void Awake()
	{
		GuildHudStack.AddWindow(this);
	}

	public void OnCloseButtonPressed()
	{
		GuildHudStack.RemoveWindow(this);
	}
}
