/*
 * Lists the evolution reward tiers. The first Show builds one EvolutionRewardsPanel per tier from
 * a Resources prefab; later Shows only refresh the panels, and every Show plays the show
 * animation. The back key and the close button hide the window at once. AnimationComplete clears
 * animInProgress, which blocks Show while an animation runs.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class EvolveRewardsWindow : ModalWindow
{
	[System.NonSerialized]
	private Animator _animator;
	public bool animInProgress = false;

	public Button closeButton;
	public GameObject rewardsParent;
	public List<EvolutionRewardsPanel> rewardEntries;
	private bool rewardEntriesInitialized;
	public Text moreChests;

	private void Awake()
	{
		_animator = GetComponent<Animator>();
	}

	public bool Visible
	{
		get { return gameObject.activeInHierarchy; }
	}

	public void InitRewardEntries()
	{
		var panelPrefab = Resources.Load<EvolutionRewardsPanel>(@"Hud/EvolutionRewardsPanel");
		// Each new panel is moved to first sibling, so the highest tier ends up first: with 3
		// tiers the order is 3, 2, 1.
		for (int i = 0; i < GameManager.Instance.GetEvolutionRewardsTierNumber(); i++)
		{
			EvolutionRewardsPanel newRewardPanel = Instantiate(panelPrefab);
			rewardEntries.Add(newRewardPanel);
			newRewardPanel.tier = i + 1;
			newRewardPanel.transform.SetParent(rewardsParent.transform, false);
			newRewardPanel.transform.SetAsFirstSibling();
		}

		moreChests.text = Locale.GetString("EXTRA_CHEST", GameManager.Instance.GetEvolutionAdditionalChestLevels());
		rewardEntriesInitialized = true;
	}

	public void Show()
	{
		if (animInProgress)
			return;

		// The flag keeps later Shows from building a second set of panels.
		if (!rewardEntriesInitialized)
		{
			InitRewardEntries();
		}

		gameObject.SetActive(true);
		foreach (EvolutionRewardsPanel evolutionRewards in rewardEntries)
		{
			evolutionRewards.Refresh();
		}
		_animator.Play("show_animation", -1, 0f);
		animInProgress = true;
	}

	private void Update()
	{
		// Update only runs while the window is active, so the back key closes it only when it is
		// shown.
		if (CommonUtils.BackKeyPressed())
		{
			OnCloseButton();
		}
	}

	public void AnimationComplete(string animationName)
	{
		if (animationName.Equals("hide_animation"))
		{
			gameObject.SetActive(false);
		}
		animInProgress = false;
	}

	public void OnCloseButton()
	{
		SoundManager.Instance.PlayInterfaceTapSound();

		// Closing skips the hide animation, and ends a show animation that the close cut short.
		gameObject.SetActive(false);
		animInProgress = false;
	}
}
