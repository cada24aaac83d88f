/*
 * Shows the mission just finished and the one that follows it as a modal window, and claims the
 * finished mission's reward when the window is dismissed. Spawn loads the prefab under the UI
 * root. Awake runs during that instantiation, so it sets the static Instance, registers the window
 * with GameplayScene and fills both sections from MissionManager before Spawn returns. OnDestroy
 * clears Instance so that a later Spawn can succeed.
 */
using UnityEngine;
using UnityEngine.UI;


public class MissionCompleteScreen : ModalWindow
{
    public static MissionCompleteScreen Instance;
    
    public Text completedRequirement;
    public RectTransform rewardPlaceholder;
    public Text rewardDescription;
    public GameObject nextParent;
    public Text nextRequirement;
    public RectTransform nextPlaceholder;
    public Text nextDescription;
    
    public static MissionCompleteScreen Spawn (bool fugitiveOn = false)
    {
        // A second call while a window already exists logs a warning and returns null, so callers
        // must handle a null result.
        if (Instance != null)
        {
            Debug.LogWarning("[MissionCompleteScreen] Why spawn multiple of them ?");
            return null;
        }

        GameObject prefab = Resources.Load<GameObject>("Hud/Retention/MissionCompleteScreen");
        GameObject window = GameObject.Instantiate(prefab, GameplayScene.Instance.uiRoot);
        MissionCompleteScreen component = window.GetComponent<MissionCompleteScreen>();
        
        return component;
    }

    private void Awake()
    {
        Instance = this;

        GameplayScene.Instance.AddModalWindow(this);

        MissionManager missionManager = MissionManager.Instance;

        Mission mission = missionManager.previousMission;
        Mission nextMission = missionManager.currentMission;

        completedRequirement.text = "(" + mission.GetRequirement() + ")";
        mission.PlaceIcon(rewardPlaceholder);
        rewardDescription.text = mission.GetDescription();

        // With no current mission the whole next section is hidden.
        if (nextMission != null)
        {
            nextParent.SetActive(true);
            nextRequirement.text = "(" + nextMission.GetRequirement() + ")";
            nextMission.PlaceIcon(nextPlaceholder);
            nextDescription.text = nextMission.GetDescription();
        }
        else
        {
            nextParent.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public void OnCompleted()
    {
        MissionManager missionManager = MissionManager.Instance;

        // Claims and rechecks missions only when the previous mission is not already Claimed; the
        // window is destroyed in either case.
        if (missionManager.previousMission.state != Mission.State.Claimed)
        {
            missionManager.previousMission.ClaimReward();
            missionManager.CheckMissions(false);
        }
        
        GameplayScene.Instance.DestroyModalWindow (this);
    }
}
