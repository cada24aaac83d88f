/*
 * Renders one day of the fugitive schedule as a list row inside a RetentionScreen, and starts the
 * special event from that row. Awake scales the row to its parent's width and hooks up the button.
 * Populate then picks one of three looks by comparing the entry's day with FugitiveManager's
 * current day: future, today or past. For today's entry Populate may set isLocked; Update then
 * counts down to FugitiveManager.nextEventDate every frame and enables the button when that moment
 * arrives. Pressing the button closes the parent screen before asking GameManager to play the
 * special event.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
public class FugitiveEntryView : MonoBehaviour
{
    /// <summary>
    /// Parent width at which the content scale is exactly 1; a parent 638.688 wide gives a scale of
    /// 0.5.
    /// </summary>
    private const float referenceWidth = 1277.376f;
    
    public RectTransform scaler;
    public Image box;
    public Text dayLabel;
    public RawImage monsterPortrait;
    public Image monsterDieded;
    public Text monsterLabel;
    public Image rewardPlaceholder;
    public Text rewardLabel;
    public Button actionBtn;
    public Text actionLabel;
    public GameObject claimed;

    /// <summary>
    /// Set by Populate and used by OnAction, so Populate must have run before the button can act.
    /// </summary>
    private RetentionScreen parentScreen;

    /// <summary>
    /// True only while today's entry is waiting for nextEventDate; Update reads it every frame to
    /// drive the countdown.
    /// </summary>
    private bool isLocked = false;

    /// <summary>
    /// Static and shared by every row: weekEnd tints rows whose day is a multiple of 7, pending
    /// tints today's row, and theDefault is used for the remaining labels and reward tints.
    /// </summary>
    private static Color weekEnd = new Color (0.42745098f, 0.02745098f, 0.7411765f);
    private static Color pending = new Color (0.7921569f, 0.63529414f, 0);
    private static Color theDefault = new Color (0.24705882f, 0.3764706f, 0.5176471f);

    public void Awake()
    {
        // The scale is taken from the parent's rect only once, here in Awake, so later changes to
        // the parent's width are not followed.
        Rect parentRect = transform.parent.GetComponent<RectTransform>().rect;

        scaler.localScale = Vector3.one * parentRect.width / referenceWidth;

        RectTransform thisRect = GetComponent<RectTransform>();
        // Only the height is recomputed, as scale times the unscaled content height; content 200
        // tall at scale 0.5 gives a row 100 tall, and the width is left as it was.
        Vector2 size = thisRect.sizeDelta;
        size.y = scaler.localScale.y * scaler.rect.height;
        thisRect.sizeDelta = size;
        actionBtn.onClick.AddListener(OnAction);
    }

    public void Populate(Fugitive fugitive, RetentionScreen parent)
    {
        this.parentScreen = parent;

        int currentDay = FugitiveManager.Instance.currentDay;

        BonusObject rewardBonus = fugitive.GetReward();

        // Today's row gets a width offset of 10 and every other row gets -80, so the current day's
        // box is 90 units wider than the rest.
        int expandedAccordingToEntry = (fugitive.day == currentDay) ? 10 : -80;

        RectTransform boxTransform = box.GetComponent<RectTransform> ();
        Vector2 boxSize = boxTransform.sizeDelta;
        boxSize.x = expandedAccordingToEntry;
        boxTransform.sizeDelta = boxSize;

        // Shows the day number; for today's entry this text is replaced below by the TODAY string.
        dayLabel.text = Locale.GetString ("CURRENT_DAY", new object[]{ fugitive.day }).ToUpper();
        dayLabel.color = (fugitive.day == currentDay) ? pending : theDefault;
        Texture2D monsterPortraitTexture = GraphicsManager.Instance.GetMonsterPortrait(fugitive.monsterID);
        string monsterNameLocalized = Locale.GetString(fugitive.monsterName);
        string rewardLocalized = CommonUtils.GetBonusObjectNameLocalized(rewardBonus, true).ToUpper();

        // Removes icons left by an earlier Populate before a new reward icon is requested for
        // rewardPlaceholder, so repeated calls do not stack icons.
        foreach (Transform icon in rewardPlaceholder.transform)
        {
            Destroy(icon.gameObject);
        }

        GraphicsManager.Instance.GetBonusSpriteForType(rewardBonus.bonusType, rewardBonus.inventoryItemId, rewardPlaceholder.GetComponent<RectTransform>(), true);

        // Future day: the portrait is shown, but the button stays visible and disabled with the
        // FIGHT label.
        if (fugitive.day > currentDay)
        {   
            monsterPortrait.transform.parent.gameObject.SetActive (true);
            monsterPortrait.texture = monsterPortraitTexture;
            // Every seventh day uses the "box 3" sprite and headings coloured weekEnd; day 14
            // matches (14 % 7 == 0), while day 15 takes the plain branch.
            if (fugitive.day % 7 == 0)
            {
                box.sprite = MissionManager.Instance.sprites["box 3"];

                // Headings are coloured with rich-text tags; ToHtmlStringRGB returns six hex
                // digits with no alpha, which completes the "<color=#" prefix.
                string monsterColor = "<color=#" + ColorUtility.ToHtmlStringRGB(weekEnd) + ">";
                string monsterHeading = Locale.GetString("HP_FUGITIVE").ToUpper();
                monsterHeading += "</color>";
                string monsterNameFinal = "<color=white>" + monsterNameLocalized + "</color>";

                monsterLabel.text = monsterColor + monsterHeading + "\n" + monsterNameFinal;

                rewardPlaceholder.color = weekEnd;
                string rewardColor = "<color=#" + ColorUtility.ToHtmlStringRGB(weekEnd) + ">";
                string rewardHeading = Locale.GetString("GUILD_BATTLE_REWARD_SHORT_2").ToUpper();
                rewardHeading += "</color>";
                string rewardNameFinal = "<color=white>" + rewardLocalized + "</color>";
                rewardLabel.text = rewardColor + rewardHeading + "\n" + rewardNameFinal;
            }
            else
            {
                box.sprite = MissionManager.Instance.sprites["box 1"];

                monsterLabel.text = Locale.GetString("HP_FUGITIVE").ToUpper() + "\n<color=white>" + monsterNameLocalized + "</color>";
                rewardLabel.text = Locale.GetString("GUILD_BATTLE_REWARD_SHORT_2").ToUpper() + "\n<color=white>" + rewardLocalized + "</color>";

                rewardPlaceholder.color = theDefault;
            }
            actionBtn.gameObject.SetActive(true);
            actionBtn.interactable = false;
            actionLabel.text = Locale.GetString("FIGHT").ToUpper();
            claimed.SetActive(false);
        }
        else if (fugitive.day == currentDay)
        {
            box.sprite = MissionManager.Instance.sprites["box 2"];
            
            monsterPortrait.transform.parent.gameObject.SetActive(true);

            dayLabel.text = Locale.GetString("TODAY").ToUpper();
            monsterPortrait.texture = monsterPortraitTexture;

            string monsterColor = "<color=#" + ColorUtility.ToHtmlStringRGB(pending) + ">";
            string monsterHeading = Locale.GetString("HP_FUGITIVE").ToUpper();
            monsterHeading += "</color>";
            string monsterNameFinal = "<color=black>" + monsterNameLocalized + "</color>";

            monsterLabel.text = monsterColor + monsterHeading + "\n" + monsterNameFinal;

            rewardPlaceholder.color = pending;
            string rewardColor = "<color=#" + ColorUtility.ToHtmlStringRGB(pending) + ">";
            string rewardHeading = Locale.GetString("GUILD_BATTLE_REWARD_SHORT_2").ToUpper();
            rewardHeading += "</color>";
            string rewardNameFinal = "<color=black>" + rewardLocalized + "</color>";
            rewardLabel.text = rewardColor + rewardHeading + "\n" + rewardNameFinal;

            DateTime date = FugitiveManager.Instance.nextEventDate;
            // Before the event time the button is shown disabled and isLocked hands control to
            // Update, which writes the countdown into actionLabel; once that time has passed,
            // FIGHT is enabled straight away.
            if (date > DateTime.Now)
            {
                actionBtn.gameObject.SetActive(true);
                actionBtn.interactable = false;
                isLocked = true;
            }
            else
            {
                actionBtn.gameObject.SetActive(true);
                actionBtn.interactable = true;
                actionLabel.text = Locale.GetString("FIGHT").ToUpper();
                claimed.SetActive(false);
            }
        }
        else
        {
            // Past day: the portrait is hidden, the defeated marker and the claimed indicator are
            // shown, and the button is hidden.
            box.sprite = MissionManager.Instance.sprites["box 1"];

            monsterPortrait.transform.parent.gameObject.SetActive (false);
            monsterDieded.gameObject.SetActive(true);

            rewardPlaceholder.color = theDefault;

            actionBtn.gameObject.SetActive(false);
            claimed.SetActive(true);

            monsterLabel.text = Locale.GetString("HP_FUGITIVE").ToUpper() + "\n<color=white>" + monsterNameLocalized + "</color>";
            rewardLabel.text = Locale.GetString("GUILD_BATTLE_REWARD_SHORT_2").ToUpper() + "\n<color=white>" + rewardLocalized + "</color>";

            rewardPlaceholder.color = theDefault;
        }
    }

    private void Update()
    {
        // Runs every frame but does work only while the row is locked.
        if (isLocked)
        {
            DateTime eventDate = FugitiveManager.Instance.nextEventDate;
            TimeSpan remaining = eventDate - DateTime.Now;
            actionLabel.text = CommonUtils.StringFromTimeInterval(remaining);
            // When the remaining time reaches zero or less, the row unlocks itself without another
            // Populate call, and FIGHT replaces the countdown text written a moment earlier.
            if (remaining.TotalSeconds <= 0)
            {
                isLocked = false;
                actionBtn.interactable = true;
                actionLabel.text = Locale.GetString("FIGHT").ToUpper();
            }
        }
    }
    
    public void OnAction()
    {
        SoundManager.Instance.PlayInterfaceTapSound();

        // The parent screen is closed first, and only then is the event started.
        parentScreen.OnCloseButtonPressed();
        GameManager.Instance.PlaySpecialEvent();
    }
}
