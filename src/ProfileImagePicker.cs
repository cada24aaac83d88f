/*
 * Lets the player pick a profile avatar and edit a nickname. Spawn loads the prefab under the UI
 * root, stores the current values and the callback, and then Populate builds one thumbnail per
 * avatar, marking the one that matches the current id. Choosing a thumbnail updates the preview.
 * Closing passes the nickname, avatar id and picture to the callback, plays the hide animation,
 * and destroys the window once AnimationComplete reports that the animation has ended.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class ProfileImagePicker : ModalWindow {
    public InputField nicknameField;


    public ProfileAvatarView currentAvatar;
    string currentNickname;

    public GameObject avatarPrefab;
    public RectTransform container;

    ProfileAvatarView selected;
    string selectedAvatarId;

    UnityEngine.Events.UnityAction<string, string, Sprite> onAvatarSelected;

    protected bool animInProgress;
    protected Animator _animator;

    public static ProfileImagePicker Spawn(string currentNickname, string currentArmorId, UnityEngine.Events.UnityAction<string, string, Sprite> onAvatarSelected) 
    {
        GameObject wPrefab = Resources.Load <GameObject> ("Hud/Profiles/ProfileImagePicker");
        GameObject wObj = Instantiate(wPrefab, GameplayScene.Instance.uiRoot);
        ProfileImagePicker w = wObj.GetComponent<ProfileImagePicker>();
        w.currentNickname = currentNickname;
        w.selectedAvatarId = currentArmorId;
        w.onAvatarSelected = onAvatarSelected;
        // Awake has already run inside Instantiate, so Populate is called only after the stored
        // fields are filled in.
        w.Populate();
        return w;
    }

    protected virtual void Awake() 
    {
        _animator = GetComponent<Animator>();
        _animator.Play("show_animation", -1, 0);
        GameplayScene.Instance.AddModalWindow(this);
    }

	void Populate()
	{
        nicknameField.text = currentNickname;
        currentAvatar.Populate(selectedAvatarId, false);

        //Fill with existing avatars
        List<ProfileAvatar> allAvatars = GraphicsManager.Instance.avatars.GetAllAvatars();
        for (int i = 0; i < allAvatars.Count; i++)
        {
            GameObject g = Instantiate(avatarPrefab, container);
            ProfileAvatarView thumb = g.GetComponent<ProfileAvatarView>();

            bool thumbSelected = allAvatars[i].id == selectedAvatarId;
            // The stored id is matched against both id and GetID(), so either form selects the
            // thumbnail.
            thumbSelected |= allAvatars[i].GetID() == selectedAvatarId;

            thumb.Populate(allAvatars[i], OnThumbSelected, thumbSelected, true);

            if (thumbSelected) 
            {
                selected = thumb;
            }
        }
	}

    /// <summary>
    /// A back key press counts as a close; the animInProgress guard stops repeated presses from
    /// calling the callback again.
    /// </summary>
    void Update() {
        if(CommonUtils.BackKeyPressed()) {
            OnCloseButtonPressed();
        }
    }

	public void OnThumbSelected(ProfileAvatarView newThumb)
	{
        if (selected != null) selected.SetSelected(false);

        selected = newThumb;
        
        if (newThumb != null) {
            currentAvatar.Populate(newThumb.item, null, false);
            selected.SetSelected(true);
            selectedAvatarId = newThumb.item.GetID();
        }
	}

	/// <summary>
	/// An empty nickname is rejected and the last accepted one is restored.
	/// </summary>
	public void OnNicknameEdited()
	{
        if (nicknameField.text.Length == 0) {
            nicknameField.text = currentNickname;
        } else {
            currentNickname = nicknameField.text;
        }
	}

	public virtual void OnCloseButtonPressed()
	{
        if (animInProgress) return;
        // If no thumbnail matched and none was picked, closing reports nothing.
        if (onAvatarSelected != null && selected != null) {
            onAvatarSelected(currentNickname, selected.item.GetID(), selected.item.picture);    
        }
        _animator.Play("hide_animation", -1, 0);  
        animInProgress = true;
	}

     public void AnimationComplete(string animName) {
        if (animName.Equals("hide_animation")) {
            GameplayScene.Instance.DestroyModalWindow(this);
        }
        // Cleared after any animation, so the window can be closed again once the show animation
        // has ended.
        animInProgress = false;
    }
}
