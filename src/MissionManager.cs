using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Lazily created singleton; ResetInstance drops it so the next access builds a fresh, empty
/// manager that needs Initialize again.
/// </summary>
public class MissionManager 
{
	private static MissionManager _instance;
	public static MissionManager Instance {
		get {
			if (_instance == null) {
				Debug.Log("new MissionManager()");
				_instance = new MissionManager();
			}

			return _instance;
		}
	}

	public List<Mission> missions { get; protected set; }
	public Mission previousMission { get; protected set; }
	public Mission currentMission { get; protected set; }

	public Dictionary<string, Sprite> sprites;

	public int unclaimedMissions { get; protected set; }

	public MissionManager ()
	{
		missions = new List<Mission>();
	}

	public static void ResetInstance() {
		_instance = null;
	}
		
	public void Initialize() 
	{
		// load sprites
		sprites = SpriteList.LoadSpriteDictionary("SpriteLists/retention_sprites");
			
		// load missions
		var csvFile = Resources.Load<TextAsset>("GameDesign/missions");
		var csvBytes = csvFile.bytes;
		var read = new CSVReadAction(csvBytes);
		// Missions keep table row order, and CheckMissions assumes that order is ascending by
		// unlockLevel, since it stops at the first mission above the player's level.
		for (var i = 0; i < read.data.Count; i++) {
			var row = read.data[i];
			var mission = new Mission(row);
			missions.Add(mission);
		}
	}

	public void ResetMissions() {
		missions.ForEach(x => {
			x.state = Mission.State.Locked;
		});
	}
	
	private static Action<Mission> mx;
	/// <summary>
	/// The display level is the higher of the current level and the level mapped from the highest
	/// bounty reached, so reached missions do not drop back.
	/// </summary>
	public void CheckMissions(bool duringRuntime = false)
	{
		// Use maxBountyLevel, so that if someone beats a bounty and goes down, missions won't jump around
		var myLevel = GameManager.Instance.maxBountyLevelReached;
		int levelFromBounty = GameManager.Instance.GetDisplayLevelForBountyLevel (myLevel);
		int displayLevel = (Mathf.Max (levelFromBounty, GameManager.Instance.DisplayLevel));
	 	
		unclaimedMissions = 0;

		Mission incomplete = null;
		for (var i = 0; i < missions.Count; i++) {
			// The first mission above the level becomes the pending target; every mission before
			// it is treated as reached.
			if (missions [i].unlockLevel > displayLevel) {
				incomplete = missions [i];
				incomplete.state = Mission.State.Pending;
				if (i > 0) {
					previousMission = missions [i - 1];
				}
				break;
			} else if (missions [i].state == Mission.State.Locked || missions[i].state == Mission.State.Pending) {
				// Feature-unlocking missions go straight to Claimed and never count toward
				// unclaimedMissions.
				if (missions [i].unlocksFeature) {
					missions [i].state = Mission.State.Claimed;
					AnalyticsManager.Instance.SendMissionRewardClaimed(missions[i]);
				} else
					missions [i].state = Mission.State.Completed;
			}

			if (missions [i].state == Mission.State.Completed) {
				unclaimedMissions++;
			}
		}

		// With every mission reached, the last one is the one finished before the (null) target.
		if (incomplete == null && missions.Count > 0) {
			previousMission = missions [missions.Count - 1];
		}

		// The completion screen shows only when the target changes during runtime, not on the
		// first check; with all missions reached the target becomes null.
		if (incomplete != currentMission) {
			currentMission = incomplete;
			if (duringRuntime) {
				MissionCompleteScreen.Spawn(false);
			}
		}

	
	}

	public void Update() 
	{
		// NOTE: if missions start depending on something other than level progression,
		// then we have to call CheckMissions() when that event happens
		if (currentMission == null)
			return;

		int level = GameManager.Instance.DisplayLevel;
		// Only the plain DisplayLevel is compared here; CheckMissions then applies the
		// bounty-based level.
		if (level >= currentMission.unlockLevel) {
			CheckMissions (true);
		}
	}

	public float GetProgress() {
		if (currentMission == null)
			return 1f;
		
		// Use maxBountyLevel, so that if someone beats a bounty and goes down, missions won't jump around
		var myLevel = GameManager.Instance.maxBountyLevelReached;
		int levelFromBounty = GameManager.Instance.GetDisplayLevelForBountyLevel (myLevel);
		int displayLevel = (Mathf.Max (levelFromBounty, GameManager.Instance.DisplayLevel));
		// With no earlier mission, progress runs from level 0, e.g. level 3 toward unlock 10 gives
		// 0.3.
		if (previousMission == null) {
			return (float)displayLevel / (float)currentMission.unlockLevel;
		}
		// Progress covers only the span between the two unlock levels, e.g. previous 10, next 20,
		// level 15 gives 0.5.
		float progress = displayLevel - previousMission.unlockLevel;
		float total = currentMission.unlockLevel - previousMission.unlockLevel;
		return progress / total;
	}




}
