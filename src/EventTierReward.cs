/*
 * Shows one event reward tier: its bracket text, its badge and one slot view per reward. Set
 * matches the existing reward slots under rewardContainer to the tier's rewards. It colors this
 * object's Image yellow for the current tier and a fixed color otherwise. A badge of None hides
 * both badge images.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventTierReward : MonoBehaviour {
	public Image background;
	public Image badgeIcon;
    public Text badgeName;
	public RectTransform rewardContainer;

	public void Set(EventReward reward, bool isCurrent = false) {
		if (reward == null) {
			return;
		}
		
		// With 4 slots and 2 rewards, slots 0 and 1 are filled and slots 2 and 3 are hidden;
		// rewards beyond the number of slots are not shown.
		int numRewards = Mathf.Min(rewardContainer.childCount, reward.rewards.Count);
		for (int i = 0; i < rewardContainer.childCount; ++i) {
			if (i >= numRewards) {
				rewardContainer.GetChild(i).gameObject.SetActive(false);
			}
			else {
				rewardContainer.GetChild(i).gameObject.SetActive(true);
				var rewardView = rewardContainer.GetChild(i).GetComponent<EventRewardView>();
				rewardView.Set(reward.rewards[i]);
			}
		}

		// Set highlight
		var myImage = GetComponent<Image>();
		if (isCurrent) {
			myImage.color = Color.yellow;
		} else {
			myImage.color = new Color(39f/255f, 85f/255f, 131f/255f);
		}

        badgeName.text = reward.GetBracketString();

		SetBadgeItem(reward.badge);
	}

	private void SetBadgeItem(EventBadge badge) {
		if (badge != EventBadge.None) {
			background.gameObject.SetActive(true);
			badgeIcon.gameObject.SetActive(true);
			// The placeholder sprite fills the background, and the tier's own badge is drawn on
			// the icon above it.
			background.sprite = GraphicsManager.Instance.GetEventBadge(EventBadge.Placeholder);
			badgeIcon.sprite = GraphicsManager.Instance.GetEventBadge(badge);
		} else {
			background.gameObject.SetActive(false);
			badgeIcon.gameObject.SetActive(false);
		}
	}
}
