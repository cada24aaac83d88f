/*
 * Fills the blessing area of a details panel. The item overload remembers the item and callback,
 * then shows one of three states: a locked state with the unlock level while the blessings feature
 * is off, the item's blessing, or an empty state. The blessing overload displays a given blessing
 * with caller-chosen button text. The button opens BlessingScreen for the remembered item, and the
 * close callback repopulates the panel and then invokes the stored callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ObjectDetailsBlessing : MonoBehaviour
{
    public GameObject activeParent;

    public Image skillIcon;
    public Image skillBackground;

    public Text rarity;
    public Text effect;
    public Text onEquipped;

    public GameObject inactiveParent;

    public Text buttonLabel;

    public GameObject blessingButton;

    public Text lockedMessage;

    private UpgradableObject item;
    private UnityAction blessingChangedCallback;

    public BlessingScreen blessingsScreen;

    /// <summary>
    /// lockedMessage, blessingButton, inactiveParent and buttonLabel are null-checked and may be
    /// left unassigned. activeParent, skillBackground and, when a blessing exists, the texts and
    /// skillIcon are used directly.
    /// </summary>
    public void Populate(UpgradableObject item, UnityAction blessingChangedCallback)
    {
        this.item = item;
        this.blessingChangedCallback = blessingChangedCallback;

        // check if blessings are available
        if (!GameManager.Instance.IsFeatureUnlocked("blessings"))
        {
            // locked, no button, no data
            if (lockedMessage != null)
            {
                lockedMessage.gameObject.SetActive(true);
                lockedMessage.text = Locale.GetString("UNLOCK_LEVEL", GameManager.Instance.GetFeatureUnlockLevel("blessings"));
            }

            if (blessingButton != null)
            {
                blessingButton.gameObject.SetActive(false);
            }

            activeParent.SetActive(false);
            if (inactiveParent != null)
            {
                inactiveParent.SetActive(true);
            }

            // The Invalid, non-permanent background is the empty look, also used when the item has
            // no blessing.
            skillBackground.sprite = Blessing.GetSprite(BlessingData.Type.Invalid, false);

            return;
        }

        if (blessingButton != null)
        {
            blessingButton.gameObject.SetActive(true);
        }

        if (lockedMessage != null)
        {
            lockedMessage.gameObject.SetActive(false);
        }

        // check if it has one
        Blessing blessing = item.blessing;

        if (blessing != null)
        {
            activeParent.SetActive(true);
            if (inactiveParent != null)
            {
                inactiveParent.SetActive(false);
            }

            rarity.text = Blessing.GetRarityString(blessing.type);
            effect.text = blessing.GetShortDescription();

            // Permanent blessings are marked GLOBAL in green, and all others EQUIPPED in orange.
            if (blessing.data.permanent)
            {
                onEquipped.text = Locale.GetString("GLOBAL");
                onEquipped.color = CommonUtils.ColorGreen;
            }
            else
            {
                onEquipped.text = Locale.GetString("EQUIPPED_MARKER");
                onEquipped.color = CommonUtils.ColorOrange;
            }

            string icon = blessing.data.skill.iconFileName;
            skillIcon.sprite = GraphicsManager.Instance.GetSkillSprite(icon, true);

            if (buttonLabel != null)
            {
                buttonLabel.text = Locale.GetString("BLESSING_ACTION_GET");
            }

            skillBackground.sprite = Blessing.GetSprite(blessing.type, blessing.data.permanent);
        }
        else
        {
            activeParent.SetActive(false);
            if (inactiveParent != null)
            {
                inactiveParent.SetActive(true);
            }

            if (buttonLabel != null)
            {
                buttonLabel.text = Locale.GetString("BLESSING_ACTION_UNLOCK");
            }

            skillBackground.sprite = Blessing.GetSprite(BlessingData.Type.Invalid, false);
        }
    }

    /// <summary>
    /// For skill previews or in the reward listing
    /// </summary>
    public void Populate(Blessing blessing, string action)
    {
        activeParent.SetActive(true);
        if (inactiveParent != null)
        {
            inactiveParent.SetActive(false);
        }

        rarity.text = Blessing.GetRarityString(blessing.type);
        effect.text = blessing.GetShortDescription();

        // Unlike the item overload, this sets no colour on onEquipped, so it keeps whatever colour
        // it had before.
        if (blessing.data.permanent)
        {
            onEquipped.text = Locale.GetString("GLOBAL");
        }
        else
        {
            onEquipped.text = Locale.GetString("EQUIPPED_MARKER");
        }

        string icon = blessing.data.skill.iconFileName;
        skillIcon.sprite = GraphicsManager.Instance.GetSkillSprite(icon, true);

        if (buttonLabel != null)
        {
            buttonLabel.text = action;
        }

        skillBackground.sprite = Blessing.GetSprite(blessing.type, blessing.data.permanent);
    }

    public void SetBlocked(bool blocked)
    {
        // Looks up the child named Button on every call.
        this.transform.Find("Button").GetComponent<Button>().interactable = !blocked;
    }

    public void OnButtonPressed()
    {
        // open a screen for choosing a skill
        SoundManager.Instance.PlayInterfaceTapSound();
        // The stored item from the last item Populate decides which item the screen works on.
        blessingsScreen = BlessingScreen.Spawn(item, OnBlessingScreenClosed);
    }

    private void OnBlessingScreenClosed()
    {
        blessingsScreen = null;

        // repopulate for changes
        if (blessingChangedCallback != null)
        {
            Populate(item, blessingChangedCallback);
            blessingChangedCallback();
        }
        else
        {
            Populate(item, null);
        }
    }
}
