/*
 * Shows a perk tooltip at a given point. The tooltip holds the perk's description, a red
 * equipped-only or green global label, and a level requirement when locked. A second call for the
 * same perk while the tooltip is visible hides it instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class PerkDescription : MonoBehaviour
{
    public Text perkDescriptionText;
    public Text perkLevelText;
    public Text equippedText;

    private PerkInstance perk;

    public void showForPerkInstance(PerkInstance perkInstance, Vector3 point, bool locked)
    {
        // The toggle compares references, so passing null twice while visible also hides the
        // tooltip.
        if (gameObject.activeInHierarchy && perkInstance == perk)
        {
            Hide();
            return;
        }

        perk = perkInstance;

        // With a null perk the previous texts stay, but the tooltip is still moved and shown.
        if (perk != null)
        {
            perkDescriptionText.text = perk.PerkInstanceDescription();

            // Local skills whose item id does not start with "giftOf" are marked equipped-only;
            // all others count as global.
            if (perk.skill.isSkillLocal && !perk.skill.ItemId.StartsWith("giftOf"))
            {
                equippedText.text = Locale.GetString("EQUIPPED_DESCRIPTION");
                equippedText.color = CommonUtils.ColorRed;
            }
            else
            {
                equippedText.text = Locale.GetString("GLOBAL");
                equippedText.color = CommonUtils.ColorGreen;
            }

            if (locked)
            {
                perkLevelText.gameObject.SetActive(true);
                perkLevelText.text = Locale.GetString("LVL_REQUIRED", perk.unlockLevel);
            }
            else
            {
                perkLevelText.gameObject.SetActive(false);
            }
        }

        SetPosition(point);

        gameObject.SetActive(true);
    }

    public void OnTouch()
    {
        Hide();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void SetPosition(Vector3 position)
    {
        Vector3 scale = Vector3.one;
        // A positive x mirrors the tooltip horizontally; the texts get the same scale, so when
        // they are children the two flips cancel and they read normally.
        if (position.x > 0f)
        {
            scale.x = -1.0f;
        }
        transform.localScale = scale;
        perkDescriptionText.transform.localScale = scale;
        perkLevelText.transform.localScale = scale;
        equippedText.transform.localScale = scale;

        transform.position = position;
    }
}
