/*
 * Window shown after an evolution. Show fills the stage and boost texts and plays the show
 * animation, and the chest button hands nbChests to the arena gold chest screen. Update waits for
 * that screen to close, then offers the blessings unlocked between startStage and endStage and
 * reveals the continue button. animInProgress, cleared by AnimationComplete, blocks Show and the
 * buttons during an animation, and chestOpeningInProgress blocks the buttons while chests open.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class EvolveCompleteWindow : ModalWindow
{
	/// <summary>
	/// Set from outside before the window closes its chest screen; Update reads them to find the
	/// blessings unlocked across the evolution.
	/// </summary>
	public static int startStage;
	public static int endStage;

	[System.NonSerialized]
	private Animator _animator;
	public bool animInProgress = false;

	public GameObject continueButton;
	public Text stageText;
	public Text titleText;
	public Text damageBoost;
	public Text lifeBoost;
	public Text chests;
	public GameObject continueParent;

	private int nbChests;

	private bool chestOpeningInProgress;

	private void Awake()
	{
		_animator = GetComponent<Animator>();
	}

	public bool Visible
	{
		get { return gameObject.activeInHierarchy; }
	}

	public void OnBackButton()
	{
		if (animInProgress)
			return;

		// The window is only deactivated when AnimationComplete reports the hide animation.
		_animator.Play("hide_animation", -1, 0f);

		animInProgress = true;
	}

	public void OnContinueButton()
	{
		if (animInProgress ||
			chestOpeningInProgress)
			return;

		gameObject.SetActive(false);
		GameManager.Instance.PlaySinglePlayer();

		SoundManager.Instance.PlayInterfaceTapSound();
	}

	private void OpenChests()
	{
		OpenChestScreen screen = GameplayScene.Instance.openArenaGoldChestScreen;
		screen.chestsToOpen = nbChests;
		screen.OpenChest(BonusType.ArenaGoldChest, "evolve", false);
		chestOpeningInProgress = true;
	}

	public void OnOpenChestsButton()
	{
		if (animInProgress ||
			chestOpeningInProgress)
			return;

		SoundManager.Instance.PlayInterfaceTapSound();
		OpenChests();
	}


	public void Show(int doublePowerCount, int numberOfChests)
	{
		if (animInProgress)
			return;

		nbChests = numberOfChests;

		gameObject.SetActive(true);
		
		_animator.Play("show_animation", -1, 0f);
		animInProgress = true;
		chestOpeningInProgress = false;

		titleText.text = Locale.GetString("EVOLUTION_STAGE_NB", GameManager.Instance.evolutionStage).ToUpper();
		stageText.text = Locale.GetString("STAGE_NB", GameManager.Instance.evolutionStage).ToUpper();
		// Each doubling doubles the boost, so a count of 2 shows "4X".
		damageBoost.text = (1 << doublePowerCount).ToString() + "X";
		lifeBoost.text = damageBoost.text;
		chests.text = nbChests.ToString();
		// Continue stays hidden until the chest screen closes, so the chests are opened before
		// play resumes.
		continueButton.SetActive(false);
	}

	private void Update()
	{
		GameplayScene scene = GameplayScene.Instance;
		// The flag is cleared in the same branch, so the popup appears once per opening.
		if (chestOpeningInProgress &&
			!scene.openArenaGoldChestScreen.gameObject.activeInHierarchy)
		{
			List<BlessingData> datas = InventoryManager.Instance.blessings.GetUnlockedOnMultipleEvolve(startStage, endStage);
			if (datas.Count > 0)
			{
				AllBlessingsPopup.Spawn(datas);
			}

			continueButton.SetActive(true);
			chestOpeningInProgress = false;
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
}
