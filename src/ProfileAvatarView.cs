/*
 * Shows one profile avatar inside a prefab instance: its picture, legendary frame, lock overlay,
 * selection highlight and a "new" marker. Spawn creates the view, then a Populate overload fills
 * it from a ProfileAvatar or from an id looked up through GraphicsManager. Locked avatars are
 * drawn with the grayscale color and material, and no click callback is added for them.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfileAvatarView : MonoBehaviour
{
    public RawImage		selected;
	public Image		avatar;
	public Image		legendary;
	public Image		locked;
	public Button		button;
	public GameObject	newMarker;

	public ProfileAvatar item
	{
		get;
		protected set;
	}

	/// <summary>
	/// Loads the prefab from Resources on each call and sets its sizeDelta to the parent's, so the
	/// avatar is the same size as its parent.
	/// </summary>
	public static ProfileAvatarView Spawn(RectTransform parent)
	{
		GameObject template = Resources.Load<GameObject>("Hud/Profiles/ProfileAvatar");

		GameObject go = Instantiate(template, parent);
		RectTransform rt = go.GetComponent<RectTransform>();
		rt.sizeDelta = parent.sizeDelta;

		return go.GetComponent<ProfileAvatarView>();
	}

	public void Populate(ProfileAvatar item, UnityEngine.Events.UnityAction<ProfileAvatarView> callback, bool isSelected, bool displayNew = false)
	{
		this.item = item;

		avatar.sprite = item.picture;
		selected.enabled = isSelected;
		legendary.enabled = item.hasLegendaryFrame;
		if(item.hasLegendaryFrame)
		{
			// The highlight is 2.5% larger only when the legendary frame shows, and it is set back
			// to 1 otherwise.
			selected.transform.localScale = 1.025f * Vector3.one;
		}
		else
		{
			selected.transform.localScale = Vector3.one;
		}

		HandleViewedStatus(displayNew);

		if(!item.unlocked)
		{
			avatar.color = GraphicsManager.Instance.GetGrayscaleColor();
			avatar.material = GraphicsManager.Instance.GetGrayscaleMaterial();

			locked.enabled = true;
			// Returning here means a locked avatar gets no click listener.
			return;
		}

		locked.enabled = false;

		if(callback != null)
		{
			button.onClick.AddListener(() => callback(this));
		}
	}

	public void Populate(string avatarId, UnityEngine.Events.UnityAction<ProfileAvatarView> callback, bool isSelected, bool displayNew = false)
	{
		item = GraphicsManager.Instance.avatars.GetAvatar(avatarId, true);

		avatar.sprite = item.picture;
		legendary.enabled = item.hasLegendaryFrame;

		locked.enabled = false;
		selected.enabled = false;
		// This overload turns the button component off, which the ProfileAvatar overload does not.
		button.enabled = false;

		selected.enabled = isSelected;

		HandleViewedStatus(displayNew);

		if(!item.unlocked)
		{
			avatar.color = GraphicsManager.Instance.GetGrayscaleColor();
			avatar.material  = GraphicsManager.Instance.GetGrayscaleMaterial();

			locked.enabled = true;
			return;
		}

		if(callback != null)
		{
			button.onClick.AddListener(() => callback(this));
		}
	}

	/// <summary>
	/// Display-only overload: it takes no callback and always clears the selection highlight.
	/// </summary>
	public void Populate(string avatarId, bool displayNew = false)
	{
		item = GraphicsManager.Instance.avatars.GetAvatar(avatarId, true);

		avatar.sprite = item.picture;
		legendary.enabled = item.hasLegendaryFrame;

		locked.enabled = !item.unlocked;
		selected.enabled = false;
		button.enabled = false;

		HandleViewedStatus(displayNew);
	}

	public void SetSelected(bool isSelected)
	{
		selected.enabled = isSelected;
	}

	void HandleViewedStatus(bool shouldDisplay)
	{
		if(newMarker != null)
		{
			if(shouldDisplay)
			{
				// The marker appears only for unlocked, unviewed avatars, and SetViewed is called
				// at the same moment.
				if(!item.viewed && item.unlocked)
				{
					GraphicsManager.Instance.avatars.SetViewed(item);

					newMarker.SetActive(true);
				}
				else
				{
					newMarker.SetActive(false);
				}
			}
			else
			{
				newMarker.SetActive(false);
			}
		}
	}
}
