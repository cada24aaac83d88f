using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Table of the arena rewards by rank: every reward tier.
/// </summary>
public class TournamentRewardsWindow : ModalWindow
{
	public Text title;
	public Button closeButton;

	private RewardsModule rewardsModule;

	public void Show()
	{
		gameObject.SetActive(true);
		transform.SetAsLastSibling();
		if (rewardsModule == null)
		{
			// The table: every tier in a big row, the sole winner's row first.
			rewardsModule = new GameObject("rewards", typeof(RectTransform)).AddComponent<RewardsModule>();
			rewardsModule.transform.SetParent(transform, false);
			title.text = Locale.GetString("ARENA_REWARDS");
			closeButton.onClick.AddListener(Hide);
			closeButton.transform.Find("label").GetComponent<Text>().text = Locale.GetString("CLOSE");
			rewardsModule.InitRewardEntries(MultiplayerManager.Instance.GetRewardTiersNumber(), true);
		}
		rewardsModule.RefreshRewards();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	void Update()
	{
		if (CommonUtils.BackKeyPressed())
		{
			Hide();
		}
	}
}
