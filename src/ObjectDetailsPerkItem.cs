/*
 * Displays one perk of an item. SetTargetObject binds an item and perk index, or hides the view
 * when the item has no perk at that index. RefreshItem redraws the name, value, locked or unlocked
 * state, icon and the equipped or global marker. A perk counts as unlocked once the item's
 * currentLevel reaches the perk's unlockLevel. The owning panel starts the show and level-up
 * animations.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

public class ObjectDetailsPerkItem : MonoBehaviour
{
    public UnityEngine.UI.Image checkMark;
    public UnityEngine.GameObject unlockLevel;
    public UnityEngine.UI.Image lockedBackground;
    public UnityEngine.UI.Image unlockedBackground;
    public UnityEngine.UI.Image icon;
    public UnityEngine.UI.Text perkDescriptionLabel;
    public UnityEngine.UI.Text perkValueLabel;
    public UnityEngine.UI.Text equippedLabel;
    public UnityEngine.UI.Text unlockLevelLabel;

    private UpgradableObject targetObject;
    private int perkIndex;

    private Animator _animator;
    private CanvasGroup _canvasGroup;

    void Awake ()
    {
        this._animator = GetComponent<Animator>();
        this._canvasGroup = GetComponent<CanvasGroup>();
    }

	//exported
    public void SetTargetObject(UpgradableObject target, int index)
    {
        // A hidden view clears targetObject, so RefreshItem and OnTouch return early for it.
        if (index >= target.perks.Count)
        {
            this.targetObject = null;
            this.gameObject.SetActive(false);
            return;
        }

        this.gameObject.SetActive(true);
        // Alpha starts at 0 and stays there until PlayShowAnimation sets it to 1.
        this._canvasGroup.alpha = 0;
        this.targetObject = target;
        this.perkIndex = index;
        this.RefreshItem();
    }

    public void RefreshItem()
    {
        if (targetObject == null)
            return;

        PerkInstance perkInstance = targetObject.perks[perkIndex];

		this.perkDescriptionLabel.text = perkInstance.PerkInstanceName();

        string perkValueLabelText = perkInstance.PerkInstanceValueAtEndOfNameString();
        // An empty value string hides the value label instead of showing a blank.
        if (!perkValueLabelText.Equals(String.Empty))
        {
            this.perkValueLabel.gameObject.SetActive(true);
            this.perkValueLabel.text = perkValueLabelText;
        }
        else
        {
            this.perkValueLabel.gameObject.SetActive(false);
        }

        // With unlockLevel 10, currentLevel 10 counts as unlocked, while 9 shows the unlock-level
        // label instead of the check mark.
        bool unlocked = perkInstance.unlockLevel <= targetObject.currentLevel;
        this.lockedBackground.enabled = !unlocked;
        this.unlockedBackground.enabled = unlocked;

        this.checkMark.gameObject.SetActive(true);
        this.checkMark.enabled = unlocked;

        this.unlockLevel.SetActive(!unlocked);
        if (!unlocked)
        {
            this.unlockLevelLabel.text = Locale.GetString("LEVEL_SHORT", perkInstance.unlockLevel);
        }

        // set icon
        this.icon.sprite = GraphicsManager.Instance.GetSkillSprite(perkInstance.skill.iconFileName, false);
        this.icon.SetNativeSize();

        // set equipped & global
		if (perkInstance.skill.isSkillLocal && !perkInstance.skill.ItemId.StartsWith("giftOf"))
		{
			this.equippedLabel.text = Locale.GetString("EQUIPPED_MARKER");
            this.equippedLabel.color = CommonUtils.ColorOrange;
		}
		else
		{
			this.equippedLabel.text = Locale.GetString("GLOBAL");
            this.equippedLabel.color = CommonUtils.ColorGreen;
		}
    }

    //exported
    public void OnTouch()
    {
        if (targetObject == null) 
            return;

        PerkInstance perkInstance = targetObject.perks[perkIndex];
        bool unlocked = perkInstance.unlockLevel <= targetObject.currentLevel;

        GameplayScene.Instance.perkDescription.showForPerkInstance(perkInstance, icon.transform.position, !unlocked);
    }

    /// <summary>
    /// Expects a bound target, because unlike RefreshItem this reads targetObject without a null
    /// check.
    /// </summary>
    public void PlayShowAnimation()
    {
        this._canvasGroup.alpha = 1f;
        PerkInstance perkInstance = targetObject.perks[perkIndex];
		bool unlocked = perkInstance.unlockLevel <= targetObject.currentLevel;
        if (unlocked)
        {
            this._animator.Play("perk_show_unlocked", -1, 0);
        }
        else
        {
            this._animator.Play("perk_show", -1, 0);
        }

        // force the perk to show the animation, even on a stationary object :)
        this._animator.Update(Time.deltaTime);
    }

    public void PlayLevelUpAnimation()
    {
        this._animator.Play("perk_level_up", -1, 0);
    }
}
