/*
 * Renders one mission as a list row whose layout follows the mission's state. Populate hides all
 * three sections, then the switch shows exactly one of them and sets the box sprite, icon tint and
 * texts. Locked shows only the requirement, Pending adds a progress bar, Completed offers a claim
 * button and Claimed shows a marker. SetDescriptionAndIcon rebuilds the reward icon, and OnClaim
 * claims the reward, rechecks missions and repopulates the row.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class MissionEntryView : MonoBehaviour
{
    public Image box;
    public Image iconPlaceholder;
    public Image iconPlaceholderLocked;
    
    public GameObject completedParent;
    public Text completedRewardDescription;
    public Text completedMissionDescription;
    public GameObject claimedMarker;
    public Button claimBtn;
    
    public GameObject progressParent;
    public Text progressRewardDescription;
    public Text progressMissionDescription;
    public Image progressFillBar;
    
    public GameObject lockedParent;
    public Text lockedMissionDescription;

    /// <summary>
    /// Kept so that OnClaim knows which mission to claim.
    /// </summary>
    private Mission mission;

    /// <summary>
    /// Tints for iconPlaceholder: locked for Locked, pending for Pending, and completed for both
    /// Completed and Claimed.
    /// </summary>
    private static Color locked = new Color(0.42745098f, 0.02745098f, 0.7411765f);
    private static Color pending = new Color(0.7921569f, 0.63529414f, 0f);
    private static Color completed = new Color(0.24705882f, 0.3764706f, 0.5176471f);

    public void Populate(Mission mission)
    {
        this.mission = mission;

        // Hiding every section first lets the same row be populated again, for example after a
        // claim, without two sections showing at once.
        completedParent.SetActive (false);
        progressParent.SetActive (false);
        lockedParent.SetActive (false);

        RectTransform boxTransform = box.GetComponent<RectTransform>();
        Vector2 boxSize = boxTransform.sizeDelta;
        // Pending rows keep a width offset of 0; rows in every other state shrink by 95.
        boxSize.x = (mission.state == Mission.State.Pending) ? 0.0f : -95.0f;
        boxTransform.sizeDelta = boxSize;

        // The lock overlay is visible only in the Locked state.
        iconPlaceholderLocked.enabled = (mission.state == Mission.State.Locked);

        switch (mission.state)
        {
            case Mission.State.Locked:
                box.sprite = MissionManager.Instance.sprites["box 3"];
                lockedParent.SetActive (true);
                
                lockedMissionDescription.text = mission.GetRequirement();

                iconPlaceholder.color = locked;
                break;
            case Mission.State.Pending:
                box.sprite = MissionManager.Instance.sprites["box 2"];
                progressParent.SetActive (true);

                SetDescriptionAndIcon(mission, progressRewardDescription);
                progressMissionDescription.text = mission.GetRequirement();

                iconPlaceholder.color = pending;
                // The fill comes from MissionManager.GetProgress, which is called without any
                // mission argument.
                progressFillBar.fillAmount = MissionManager.Instance.GetProgress();

                break;
            case Mission.State.Completed:
                box.sprite = MissionManager.Instance.sprites["box 1"];
                completedParent.SetActive (true);
                
                SetDescriptionAndIcon(mission, completedRewardDescription);
                completedMissionDescription.text = mission.GetRequirement();
                
                iconPlaceholder.color = completed;
                claimedMarker.SetActive(false);
                
                claimBtn.gameObject.SetActive(true);
                claimBtn.onClick.AddListener(OnClaim);

                break;
            case Mission.State.Claimed:
                box.sprite = MissionManager.Instance.sprites["box 1"];
                completedParent.SetActive (true);
                
                SetDescriptionAndIcon(mission, completedRewardDescription);
                completedMissionDescription.text = mission.GetRequirement();

                iconPlaceholder.color = completed;
                claimedMarker.SetActive(true);
                claimBtn.gameObject.SetActive(false);
                break;
        }

    }

    private void SetDescriptionAndIcon(Mission m, Text descField)
    {
        // Clears earlier reward icons but keeps the child named "Locked", so the lock overlay
        // survives repopulation.
        foreach (Transform icon in iconPlaceholder.transform)
        {
            if (icon.name != "Locked")
            {
                Destroy(icon.gameObject);
            }
        }

        descField.text = m.GetDescription();
        m.PlaceIcon(iconPlaceholder.GetComponent<RectTransform>());
    }

    private void OnClaim()
    {
        mission.ClaimReward();
        MissionManager.Instance.CheckMissions(false);
        // Populates again so the row shows the mission's state after the claim.
        Populate(mission);
    }
}
