/*
 * Shows a full-screen notice for a newly unlocked skill, with its name, description, icon and a
 * background chosen by branch. A tap or the back key closes it, but only after the show animation
 * reports its end through OnAnimEnded.
 */
using UnityEngine;
using UnityEngine.UI;


public class SkillUnlockWindow : MonoBehaviour {
	public Text skillName;
	public Text skillDescription;
	public GameObject[] skillBackgrounds;
	public Image skillIcon;

	private bool animEnded;

	public void ShowForSkillEntry(SkillTreeEntry skillEntry) {
		skillName.text = Locale.GetString(skillEntry.skill.skillName).ToUpper();
		skillDescription.text = CommonUtils.GetDescriptionForSkillTreeEntry(skillEntry);

		// Only the background whose index equals the skill type's integer value is active; the
		// loop covers exactly three backgrounds.
		for(int i = 0; i < 3; ++i) {
			if((int)skillEntry.skillType == i) {
				skillBackgrounds[i].SetActive(true);
			} else {
				skillBackgrounds[i].SetActive(false);
			}
		}
		skillIcon.sprite = GraphicsManager.Instance.GetSkillSprite(skillEntry.skill.iconFileName, true);
		if(skillIcon.sprite == null) {
			// If no icon sprite is found the window is not activated, so nothing is shown.
			return;
		}
		skillIcon.SetNativeSize();
		gameObject.SetActive(true);
		// animEnded is reset on each show so taps are ignored until the new animation ends.
		animEnded = false;
	}

	public void OnAnimEnded() {
		animEnded = true;
	}

	public void OnTap() {
		if(!animEnded) {
			return;
		}
		gameObject.SetActive(false);
	}

	public void Update() {
		if(CommonUtils.BackKeyPressed()) {
			OnTap();
		}
	}
}
