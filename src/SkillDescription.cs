/*
 * Shows a popup for one skill tree entry that toggles closed when the same entry is tapped again.
 * The popup either states why the skill is active or locked, or offers to spend enough free points
 * to reach it. OnUnlock assigns all but one of the missing points directly, then routes the last
 * point through the skills screen's add handler for that branch. The popup mirrors itself to stay
 * on screen when placed right of center.
 */
using UnityEngine;
using UnityEngine.UI;


public class SkillDescription : MonoBehaviour {
	public Text skillName;
	public Text skillDescription;
	public Text skillRequirement;
	public GameObject unlockForPoints;
	public Button unlockForPointsBtn;
	public Text unlockForPointsLabel;

	/// <summary>
	/// This is the entry currently shown, and it is compared by reference in showForSkill to detect
	/// a second tap on it.
	/// </summary>
	private SkillTreeEntry skillEntry;

	public void showForSkill(SkillTreeEntry entry, Vector3 point) {
		// A tap on the entry already shown hides the popup instead of redrawing it.
		if(gameObject.activeInHierarchy && entry == skillEntry) {
			Hide ();
			return;
		}
		skillEntry = entry;

		// With a null entry the texts from the previous entry stay, but the popup is still moved
		// and shown.
		if(skillEntry != null) {
			skillName.text = Locale.GetString(skillEntry.skill.skillName).ToUpper();
			skillDescription.text = CommonUtils.GetDescriptionForSkillTreeEntry(skillEntry);
			// Bonus value skills only get the arena notice and never offer an unlock button.
			if(skillEntry.skill.isSkillBonusValue) {
				skillRequirement.gameObject.SetActive(true);
				skillRequirement.text = Locale.GetString("DOES_NOT_APPLY_ARENA");
				unlockForPoints.SetActive(false);
			} else if(skillEntry.pointsToUnlock <= InventoryManager.Instance.skillPointsAssigned[(int)skillEntry.skillType]) {
				skillRequirement.gameObject.SetActive(true);
				skillRequirement.text = Locale.GetString("ACTIVE");
				unlockForPoints.SetActive(false);
			} else {
				string statName = Locale.GetString("TAP_DMG");
				if(skillEntry.skillType == SkillType.Defense) {
					statName = Locale.GetString("LIFE");
				} else if(skillEntry.skillType == SkillType.AutoAttack) {
					statName = Locale.GetString("MINION_DMG");
				}
				// pointsMissing is positive here. For example, 10 to unlock with 7 assigned gives
				// 3. If the free skillPoints fall below 3 the requirement text shows; otherwise
				// the unlock button does.
				int pointsMissing = skillEntry.pointsToUnlock - InventoryManager.Instance.skillPointsAssigned[(int)skillEntry.skillType];
				if(pointsMissing > InventoryManager.Instance.skillPoints) {
					skillRequirement.text = ((pointsMissing == 1)?Locale.GetString("SKILL_UNLOCK_CONDITION_1", pointsMissing, statName) : Locale.GetString("SKILL_UNLOCK_CONDITION", pointsMissing, statName));
					skillRequirement.gameObject.SetActive(true);
					unlockForPoints.SetActive(false);
				} else {
					skillRequirement.gameObject.SetActive(false);
					unlockForPoints.SetActive(true);

					if(pointsMissing == 1) {
						unlockForPointsLabel.text = Locale.GetString("ADD_POINT_SINGULAR").ToUpper();
					} else {
						unlockForPointsLabel.text = Locale.GetString("ADD_POINTS", pointsMissing).ToUpper();
					}
				}
			}
		}

		SetPosition(point);
		gameObject.SetActive(true);
	}

	public void OnTouch() {
		Hide();
	}

	public void OnUnlock() {
		if(GameManager.Instance.currentGameMode == GameMode.BossChallenge && GameManager.Instance.currentLevel != null) {
			string message = Locale.GetString("CANNOT_ASSIGN_SKILL_POINTS");
			GameplayScene.Instance.confirmationWindow.ShowWithTitle(Locale.GetString("CHALLENGE_RESTRICTION"), message, true);
			return;
		}
		// The point check is repeated because skill points may have changed since the popup
		// opened.
		int pointsMissing = skillEntry.pointsToUnlock - InventoryManager.Instance.skillPointsAssigned[(int)skillEntry.skillType];
		if(pointsMissing > InventoryManager.Instance.skillPoints) {
			Debug.LogWarning("[SkillDescription] Not enough skill points.");
			return;
		}
		// One point fewer than missing is assigned here. The branch add call below assigns the
		// last one and runs its checks, sound, animation label and tutorial notice. For example, 3
		// missing means 2 here plus 1 there.
		InventoryManager.Instance.skillPoints -= pointsMissing - 1;
		InventoryManager.Instance.skillPointsAssigned[(int)skillEntry.skillType] += pointsMissing - 1;
		if(skillEntry.skillType == SkillType.Attack) {
			InventoryScreen.Instance.skillsScreen.OnAddAttackPoint();
		} else if(skillEntry.skillType == SkillType.Defense) {
			InventoryScreen.Instance.skillsScreen.OnAddDefensePoint();
		} else if(skillEntry.skillType == SkillType.AutoAttack) {
			InventoryScreen.Instance.skillsScreen.OnAddAutoAttackPoint();
		}
		Hide ();
	}

	public void Hide() {
		gameObject.SetActive(false);
	}

	/// <summary>
	/// A position right of the world origin flips the popup horizontally. Each text child gets the
	/// same scale, so the child's -1 times the parent's -1 keeps its text readable.
	/// </summary>
	public void SetPosition(Vector3 position) {
		Vector3 newScale = Vector3.one;
		if(position.x > 0) {
			newScale.x = -1.0f;
		}
		transform.localScale = newScale;
		skillName.transform.localScale = newScale;
		skillDescription.transform.localScale = newScale;
		skillRequirement.transform.localScale = newScale;
		unlockForPoints.transform.localScale = newScale;

		transform.position = position;
	}
}
