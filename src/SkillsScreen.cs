/*
 * Builds the scrolling skill tree screen from InventoryManager's three skill trees. It places one
 * horizontal bar per tier and fills each bar with that tier's entry from the attack, defense and
 * minion branches. The add point handlers check game mode, free points and branch fullness before
 * assigning a point and informing the tutorial. ResetPosition scrolls so the highest tier
 * currently reached in any branch sits near eye level; it runs on enable and again on the first
 * LateUpdate, once layout has sizes. Resetting points goes through a paid confirmation and a
 * credits check.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SkillsScreen : MonoBehaviour {

	private const float maxAddPointY = 7.5f;
	private const float minAddPointY = -5.75f;

	public GameObject rullerPrefab;
	public GameObject rullerEmptyPrefab;
	public ScrollRect scrollRect;
	public Text skillPointsLabel;
	public GameObject skillPointsAvailableLabel;
	public GameObject resetSkillPointsButton;
	public GameObject topMask;
	public Animator animator;
	public GameObject addPointAnim;
	public Text animationCategory;

	/// <summary>
	/// skillItems holds every item created, for lookup by entry; bars holds the rows, with index 0
	/// created first.
	/// </summary>
	private List<SkillItem> skillItems;
	private Transform[] bars;
	private bool initialized = false;

	public GameObject attackButtonLabel;

	void Awake() {
		MoveScreenTopToSafeArea();

		LoadSkillItems();
		addPointAnim.SetActive(false);
	}

	private void MoveScreenTopToSafeArea()
	{
		GraphicsManager.Instance.CheckSafeAreaTop(skillPointsLabel.gameObject);
		GraphicsManager.Instance.CheckSafeAreaTop(skillPointsAvailableLabel);
		GraphicsManager.Instance.CheckSafeAreaTop(resetSkillPointsButton);
		GraphicsManager.Instance.CheckSafeAreaTop(topMask);
	}


	public void ResetPosition() {
		if(scrollRect != null) {
			// maxIndex is the highest current skill index across the three branches, from
			// GetMaxSkillIndex.
			int maxIndex = GetMaxSkillIndex();


			RectTransform viewPort = scrollRect.viewport.GetComponent<RectTransform>();
			RectTransform bar = bars[maxIndex].GetComponent<RectTransform>();
			// This is how many bars fit in the viewport. For example, a viewport 1000 high with
			// bars 200 high gives 5.0, and eyeLevelBars is then ceil(5.0) - 2 = 3.
			float viewPortBars = viewPort.rect.height / bar.sizeDelta.y;
			int eyeLevelBars = (int)(System.Math.Ceiling(viewPortBars)) - 2;


			// Tiers below eye level are already visible with the list at the bottom (0).
			// Otherwise, for example, maxIndex 6 with 10 bars gives (6 - 3 + 1) / (10 - 5) = 0.8,
			// clamped to the 0..1 range.
			if(maxIndex < eyeLevelBars) {
				scrollRect.verticalNormalizedPosition = 0;
			} else {
				maxIndex = maxIndex - eyeLevelBars + 1;
				scrollRect.verticalNormalizedPosition = Mathf.Clamp01(maxIndex / (bars.Length - viewPortBars));
			}
		}
	}

	private void LoadSkillItems() {
		skillItems = new List<SkillItem>();
		SkillItem prefab = Resources.Load<SkillItem>("Hud/SkillItem");
		Transform container = scrollRect.content;

		// The bar count comes from the first tree, so the other two trees must have no more
		// entries than it; a longer one would index below zero.
		int barsCount = InventoryManager.Instance.skillTree[0].Count;
		bars = new Transform[barsCount];
		GameObject paddingEmpty = Instantiate(rullerEmptyPrefab);
		paddingEmpty.transform.SetParent(container, false);
		HorizontalLayoutGroup layout = paddingEmpty.GetComponent<HorizontalLayoutGroup>();
		// A padded empty row goes before the bars and a plain one after them.
		layout.padding.top = 250;
		

		for(int i = 0; i < barsCount; ++i) {
			GameObject bar = Instantiate(rullerPrefab);
			bar.transform.SetParent(container, false);
			bars[i] = bar.transform;
		}

		paddingEmpty = Instantiate(rullerEmptyPrefab);
		paddingEmpty.transform.SetParent(container, false);

		for(int i = 0; i < 3; ++i) {
			List<SkillTreeEntry> skillArray = InventoryManager.Instance.skillTree[i];
			int count = 0;
			
			foreach(SkillTreeEntry entry in skillArray) {
				SkillItem instance = Instantiate(prefab);
				// Entries are placed from the last bar backwards, so a branch's first entry lands
				// in the final row and later entries stack toward the top.
				instance.transform.SetParent(bars[bars.Length - count - 1], false);
				instance.SetSkillTreeEntry(entry);
				// Update is called at once so each item shows its state before its first frame.
				instance.Update();
				skillItems.Add(instance);
				count++;
			}
		}
	}

	public void OnEnable() {
		ResetPosition();
		if(GameplayScene.Instance.skillDescriptionWindow != null) {
			GameplayScene.Instance.skillDescriptionWindow.Hide();
		}
	}

	public void OnDisable() {
		addPointAnim.SetActive(false);
		if(GameplayScene.Instance.skillDescriptionWindow != null) {
			GameplayScene.Instance.skillDescriptionWindow.Hide();
		}
	}

	/// <summary>
	/// The checks run in order: adding is blocked during an active boss challenge level, with no
	/// free points, and in a completed branch. A completed branch still takes points once every
	/// branch is full.
	/// </summary>
	public void OnAddAttackPoint() {
		GameplayScene.Instance.skillDescriptionWindow.Hide();
		if(GameManager.Instance.currentGameMode == GameMode.BossChallenge && GameManager.Instance.currentLevel != null) {
			string message = Locale.GetString("CANNOT_ASSIGN_SKILL_POINTS");
			GameplayScene.Instance.confirmationWindow.ShowWithTitle(Locale.GetString("CHALLENGE_RESTRICTION"), message, true);
			return;
		}
		if(InventoryManager.Instance.skillPoints <= 0) {
			string message = Locale.GetString("NO_SKILL_POINTS_MESSAGE");
			GameplayScene.Instance.confirmationWindow.ShowWithTitle(Locale.GetString("NO_SKILL_POINTS"), message, true);
			SoundManager.Instance.PlayInterfaceErrorSound();
			return;
		}

		if(InventoryManager.Instance.isSkillBranchComplete(SkillType.Attack) && !InventoryManager.Instance.AllSkillBranchesFull()) {
			string message = Locale.GetString("SKILL_BRANCH_FULL_MESSAGE");
			GameplayScene.Instance.confirmationWindow.ShowWithTitle(Locale.GetString("SKILL_BRANCH_FULL"), message, true);
			SoundManager.Instance.PlayInterfaceErrorSound();
			return;
		}

		InventoryManager.Instance.AssignSkillPointOnSkillType(SkillType.Attack);
		SkillItem activeSkillItem = GetActiveSkillItem(SkillType.Attack);
		if(activeSkillItem) {
			animationCategory.text = Locale.GetString("ALL_DAMAGE").ToUpper();
		}
		// The tutorial is only notified while the "skills" step is still pending.
		if (TutorialManager.Instance.TutorialPending("skills")) {
			NotificationCenter.PostNotification("skillPointAdded", null);
		}
	}

	public void OnAddDefensePoint() {
		GameplayScene.Instance.skillDescriptionWindow.Hide();
		if(GameManager.Instance.currentGameMode == GameMode.BossChallenge && GameManager.Instance.currentLevel != null) {
			string message = Locale.GetString("CANNOT_ASSIGN_SKILL_POINTS");
			GameplayScene.Instance.confirmationWindow.ShowWithTitle(Locale.GetString("CHALLENGE_RESTRICTION"), message, true);
			return;
		}
		if(InventoryManager.Instance.skillPoints <= 0) {
			string message = Locale.GetString("NO_SKILL_POINTS_MESSAGE");
			GameplayScene.Instance.confirmationWindow.ShowWithTitle(Locale.GetString("NO_SKILL_POINTS"), message, true);
			SoundManager.Instance.PlayInterfaceErrorSound();
			return;
		}

		if(InventoryManager.Instance.isSkillBranchComplete(SkillType.Defense) && !InventoryManager.Instance.AllSkillBranchesFull()) {
			string message = Locale.GetString("SKILL_BRANCH_FULL_MESSAGE");
			GameplayScene.Instance.confirmationWindow.ShowWithTitle(Locale.GetString("SKILL_BRANCH_FULL"), message, true);
			SoundManager.Instance.PlayInterfaceErrorSound();
			return;
		}
		// Same checks and order as the attack handler; only the skill type and the animation label
		// differ.
		InventoryManager.Instance.AssignSkillPointOnSkillType(SkillType.Defense);
		SkillItem activeSkillItem = GetActiveSkillItem(SkillType.Defense);
		if(activeSkillItem) {
			animationCategory.text = Locale.GetString("TOTAL_LIFE").ToUpper();
		}

		if (TutorialManager.Instance.TutorialPending("skills")) {
			NotificationCenter.PostNotification("skillPointAdded", null);
		}
	}

	public void OnAddAutoAttackPoint() {
		GameplayScene.Instance.skillDescriptionWindow.Hide();
		if(GameManager.Instance.currentGameMode == GameMode.BossChallenge && GameManager.Instance.currentLevel != null) {
			string message = Locale.GetString("CANNOT_ASSIGN_SKILL_POINTS");
			GameplayScene.Instance.confirmationWindow.ShowWithTitle(Locale.GetString("CHALLENGE_RESTRICTION"), message, true);
			return;
		}
		if(InventoryManager.Instance.skillPoints <= 0) {
			string message = Locale.GetString("NO_SKILL_POINTS_MESSAGE");
			GameplayScene.Instance.confirmationWindow.ShowWithTitle(Locale.GetString("NO_SKILL_POINTS"), message, true);
			SoundManager.Instance.PlayInterfaceErrorSound();
			return;
		}

		if(InventoryManager.Instance.isSkillBranchComplete(SkillType.AutoAttack) && !InventoryManager.Instance.AllSkillBranchesFull()) {
			string message = Locale.GetString("SKILL_BRANCH_FULL_MESSAGE");
			GameplayScene.Instance.confirmationWindow.ShowWithTitle(Locale.GetString("SKILL_BRANCH_FULL"), message, true);
			SoundManager.Instance.PlayInterfaceErrorSound();
			return;
		}
		// Same as the other two handlers; the minion branch shares the ALL_DAMAGE label with
		// attack.
		InventoryManager.Instance.AssignSkillPointOnSkillType(SkillType.AutoAttack);
		SkillItem activeSkillItem = GetActiveSkillItem(SkillType.AutoAttack);
		if(activeSkillItem) {
			animationCategory.text = Locale.GetString("ALL_DAMAGE").ToUpper();
		}
		if (TutorialManager.Instance.TutorialPending("skills")) {
			NotificationCenter.PostNotification("skillPointAdded", null);
		}
	}

	public void Update() {
		// The label is refreshed every frame, so points gained anywhere show without an event.
		skillPointsLabel.text = InventoryManager.Instance.skillPoints.ToString();
	}

	public void OnBackgroundTap() {
		if(GameplayScene.Instance.skillDescriptionWindow != null && GameplayScene.Instance.skillDescriptionWindow.gameObject.activeInHierarchy) {
			GameplayScene.Instance.skillDescriptionWindow.Hide();
			return;
		}
	}

	void LateUpdate() {
		// The flag makes this delayed ResetPosition run once per screen instance, not once per
		// enable.
		if(!initialized) {
			initialized = true;

			// Waiting for scroll rect to compute values
			ResetPosition();
		}
	}

	public void OnResetSkillPoints() {
		SoundManager.Instance.PlayInterfaceTapSound();
		GameplayScene.Instance.skillDescriptionWindow.Hide();
		GameplayScene.Instance.recoverSkillPointsConfirmation.Show(OnResetConfirmClosed);
	}

	private void OnResetConfirmClosed(bool optionYESChosen) {
		if(optionYESChosen) {
			// The reset is charged only if total credits cover recoverCost; otherwise the
			// not-enough-credits dialog offers the chest screen.
			if(InventoryManager.Instance.totalCredits < GameplayScene.Instance.recoverSkillPointsConfirmation.recoverCost) {
				GameplayScene.Instance.notEnoughCredits.ShowWithDelegate(OnNotEnoughCreditsClosed);
				SoundManager.Instance.PlayInterfaceErrorSound();
				return;
			} else {
				InventoryManager.Instance.ResetSkillPoints();
			}
		}
	}

	private void OnNotEnoughCreditsClosed(bool optionYESChosen) {
		if(optionYESChosen) {
			InventoryScreen.Instance.ShowChestScreen(false, true, "skillsScreen", false);
		}
	}

	/// <summary>
	/// Returns the first entry whose threshold is at or above the branch's assigned points, or the
	/// last entry once its threshold is reached. For thresholds 5, 10 and 15, 7 points give the 10
	/// entry, 5 give the 5 entry, and 20 give the 15 entry.
	/// </summary>
	private SkillTreeEntry GetActiveSkillTreeEntry(SkillType type) {
		int points = InventoryManager.Instance.skillPointsAssigned[(int)type];

		List<SkillTreeEntry> entries = InventoryManager.Instance.skillTree[(int)type];
		if(points >= entries[entries.Count - 1].pointsToUnlock) {
			return entries[entries.Count - 1];
		}
		foreach(SkillTreeEntry entry in entries) {
			if(points <= entry.pointsToUnlock) {
				return entry;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Items are matched to the active entry by reference, which gives null when there is no active
	/// entry.
	/// </summary>
	private SkillItem GetActiveSkillItem(SkillType type) {
		SkillTreeEntry entry = GetActiveSkillTreeEntry(type);
		if(entry != null) {
			foreach(SkillItem item in skillItems) {
				if(item._skillTreeEntry == entry) {
					return item;
				}
			}
		}
		return null;
	}

	public void OnScroll(Vector2 position) {
		GameplayScene.Instance.skillDescriptionWindow.Hide();
	}

	/// <summary>
	/// A branch with no active entry counts as the top bar, which scrolls the view to the end.
	/// </summary>
	private int GetMaxSkillIndex() {
		int maxIndex = 0;

		SkillTreeEntry attack = GetActiveSkillTreeEntry(SkillType.Attack);
		int attackIndex = attack == null? bars.Length - 1 : attack.skillIndex;
		SkillTreeEntry autoAttack = GetActiveSkillTreeEntry(SkillType.AutoAttack);
		int autoAttackIndex = autoAttack == null? bars.Length - 1 : autoAttack.skillIndex;
		SkillTreeEntry defense = GetActiveSkillTreeEntry(SkillType.Defense);
		int defenseIndex = defense == null? bars.Length - 1 : defense.skillIndex;

		maxIndex = Mathf.Max(attackIndex, autoAttackIndex);
		maxIndex = Mathf.Max(maxIndex, defenseIndex);
		return maxIndex;
	}
}
