/*
 * Runs one level: Load builds the monster queue from the location and the global monster
 * parameters, Start sets up life, ammo and start analytics, and Update is then called every frame
 * to advance timers, the bonus monster, bullets, projectiles and damage text. monsterCursor
 * indexes both monsters and monsterLevels, which GenerateMonsterList keeps the same length, with
 * any boss appended last. AdvanceToNextMonster moves the cursor, sometimes by two, and
 * LoadCurrentMonster spawns the monster at it. When the cursor runs past the list, UpdateMonster
 * calls FinishLevel, and Update calls GoToNextLevel once CanGoToNextLevel allows it. Update relies
 * on the object lists created by Load, and CleanupLevel releases them and clears
 * GameManager.currentLevel.
 */
using UnityEngine;
using System.Collections.Generic;
using MsgPack.Serialization;

public class Level
{
#region properties
	public Location location;
	public List<Damage> damageObjects;
	public List<Bullet> bulletObjects;
	public List<Bullet> monsterProjectileObjects;
	public bool levelInProgress = false;
	public bool levelFailed = false;
	public bool newLevel = false;
	public bool isMultiplayer = false;
	/// <summary>
	/// Counts the boss too. Load copies it from the location, and GenerateMonsterList cuts it to 1
	/// (boss only) or 0 when no regular monster is eligible.
	/// </summary>
	public int numberOfMonsters;
	public bool levelObjectiveFulfilled = false;
/// <summary>
/// Eligible regular monsters filled by LoadMonsters. The boss is never in this list.
/// </summary>
private	List<Monster> possibleMonsters;
private	List<Monster> monsters;
/// <summary>
/// Parallel to monsters: entry i is the level given to monsters[i] when it is loaded.
/// </summary>
private	List<int> monsterLevels;
	public int monsterCursor = 0;
	public Monster boss;
#endregion
	
#region constructor
	public Level ()
	{
	}
#endregion
	
	public void Load()
	{
		// Without a location nothing is reset, including the object lists that Update iterates.
		if (this.location == null){
			return;
		}
		// Copied before GenerateMonsterList, which may overwrite it when no candidates exist.
		numberOfMonsters = location.numberOfMonsters;

		// load monsters from level config
		LoadMonsters();
		// generate the list of monsters for the current level
		GenerateMonsterList();
		// initialize bonus objects for current level
		BonusManager.Instance.InitBonusObjectsForCurrentLevel();
		// reset collected objects
		InventoryManager.Instance.ResetCollectedObjects();
		//set the damageObjects list and then bullets
		damageObjects = new List<Damage>();
		bulletObjects = new List<Bullet>();
		monsterProjectileObjects = new List<Bullet>();
	}
	
	public void Start()
	{
		// Stays true only when no stored life ratio is restored for the current mode.
		newLevel = true;
		if (GameManager.Instance.currentGameMode == GameMode.SinglePlayer) {
			// A positive stored ratio means life is carried over and restored instead of reset.
			if (InventoryManager.Instance.lifeRatioSinglePlayerMode > 0) {
				newLevel = false;
				InventoryManager.Instance.RestoreLifeInSinglePlayer();
			} else {
				InventoryManager.Instance.ResetLife();
			}
		} else if (GameManager.Instance.currentGameMode == GameMode.Tournament) {
			if (InventoryManager.Instance.lifeRatioTournamentMode > 0) {
				newLevel = false;
				InventoryManager.Instance.RestoreLifeInTournament();
			} else {
				InventoryManager.Instance.ResetLife();
			}
		} else {
			InventoryManager.Instance.ResetLife();
		}
		
		if (ChallengeManager.Instance.IsChallengeRuleActive("limited_ammo")) {
			// The rule value is cast to int, so any fraction is dropped.
			InventoryManager.Instance.currentAmmo = (int)ChallengeManager.Instance.GetValueForRule("limited_ammo");
		}
		
		levelInProgress = true;
		levelObjectiveFulfilled = false;

		if (!GameManager.Instance.StartGameTutorialInProgress) {
			// do all analytics stuff
			if (GameManager.Instance.currentGameMode == GameMode.SinglePlayer) {
				AnalyticsManager.Instance.SendLevelStartEvent();
				AnalyticsManager.Instance.SendBountyStartEvent();
			} else if (GameManager.Instance.currentGameMode == GameMode.SpecialEvent) {
				AnalyticsManager.Instance.SendFugitiveStartEvent();
			}
		}
	}
	
	public void LoadMonsters()
	{
		monsterCursor = 0;
		possibleMonsters = new List<Monster>();
	
		foreach (CSVData monsterParams in GameManager.Instance.allMonsterParameters)
		{
			string monsterIndex = monsterParams["index"];
			
			// The boss row is loaded into boss and skipped, so it never joins the random pool. If
			// several rows match, the last one wins.
			if (monsterIndex.Equals(this.location.bossIndex)){
				this.boss = new Monster();
				this.boss.LoadMonster(monsterParams);
				this.boss.monsterID = monsterIndex;
				continue;
			}

			bool canAddMonster = true;
			
			//here validate if the monster can be added to the list, check for restrictions
			if(monsterParams.IntValue("unlock_rank") >= GameManager.Instance.BountyLevel && monsterParams.IntValue("unlock_rank") > 0){
				canAddMonster = false;
			}
		
			if (canAddMonster){
				Monster newMonster = new Monster();
				newMonster.LoadMonster(monsterParams);
				newMonster.monsterID = monsterIndex;
				possibleMonsters.Add(newMonster);
			}
		}
	}

	/// <summary>
	/// Weighted pick: each probability becomes an integer weight of probability × 100, truncated.
	/// The roll is in [0, total) and the first index whose running sum exceeds it wins. Example:
	/// [0.5, 0.25] gives weights 50 and 25, total 75. A roll of 60 passes 50 and stops at 75,
	/// returning 1.
	/// </summary>
	public int GenerateRandomNumberBasedOnProbabilities(List<float> probabilities)
	{
		List<int> probs = new List<int>(probabilities.Count);
		double total = 0;
		 
		foreach (float probability in probabilities)
		{
			double realProb = probability * 100;
			// The total sums the truncated weights, so the roll always lands in one of them.
			total += (int)realProb;
		 
			probs.Add((int)realProb);
		}
		 
		int rand = Random.Range(0, (int)total);
	 
		int index = 0, prev = 0;
		for (index = 0; index < probs.Count; ++index)
		{
			prev = prev + probs[index];
			if (rand < prev)
			{
				return index;
			}
		}
		// Reached when the list is empty or every weight truncates to zero.
		return -1;
	}
	
	/// <summary>
	/// Every slot gets the location's monster level, except in Tournament, where all are level 1.
	/// </summary>
	public int GenerateMonsterLevel(int monsterIndex){
		int monsterLevel = this.location.monsterLevel;
		if (GameManager.Instance.currentGameMode == GameMode.Tournament){
			monsterLevel = 1;
		}
		return monsterLevel;
	}
	
	//generates a list of monsters according to the restrictions
	public void GenerateMonsterList()
	{
		if (monsters == null){
			monsters = new List<Monster>();
			monsterLevels = new List<int>();
		}else{
			monsters.Clear();
			monsterLevels.Clear();
		}
		int previousIdx = -1;
		
		// One slot is held back so the boss ends up as the final entry.
		int loopLength = numberOfMonsters;
		if (this.boss != null){
			loopLength --;
		}
		
		if (possibleMonsters.Count > 0){
			
			for (int i = 0; i < loopLength; i++)
			{
				// The integer Random.Range excludes its upper bound, so index is always a valid
				// position.
				int index = Random.Range(0, possibleMonsters.Count);
				
				//ensure that we don't select the same monster consecutive
				if (possibleMonsters.Count > 1 && i > 0){		
					// The reroll only runs with two or more candidates, so another index is always
					// reachable.
					while(index == previousIdx){
						index = Random.Range(0, possibleMonsters.Count);
					}
				}
				monsters.Add(possibleMonsters[index]);
				// Adding a level for every monster keeps the two lists in step for
				// LoadCurrentMonster.
				monsterLevels.Add(GenerateMonsterLevel(i));
				previousIdx = index;
			}
		}else{
			// With no candidates the level holds only the boss, or nothing.
			numberOfMonsters = 0;
			if (this.boss != null){
				numberOfMonsters = 1;
			}
		}

		if (this.boss != null){
			// With candidates, the boss sits at index loopLength, which equals numberOfMonsters -
			// 1.
			monsters.Add(this.boss);
			monsterLevels.Add(GenerateMonsterLevel(loopLength));
		}
	}
	
	//returns the current monster
	public Monster GetCurrentMonster()
	{
		// Null once the cursor passes the end, which UpdateMonster treats as the level being done.
		if (monsterCursor < 0 || monsterCursor >= monsters.Count)
			return null;
		return monsters[monsterCursor];
	}
	
	public Monster GetMonsterAtIndex(int index)
	{
		// The bound checked is numberOfMonsters, not the list's count.
		if (index >= numberOfMonsters)
			return null;
		return monsters[index];
	}

	/// <summary>
	/// Checks in order: tutorial gives Minion, the last slot gives Boss, then every miniBossStep-th
	/// slot (1-based) gives Elite outside Tournament. Example: with miniBossStep 5 and 10 monsters,
	/// index 4 is Elite and index 9 is Boss, because the boss check comes first.
	/// </summary>
	private MonsterType GetMonsterTypeForIndex(int monsterIndex)
	{
		if (GameManager.Instance.StartGameTutorialInProgress) {
			return MonsterType.Minion;
		}

		if (monsterIndex + 1 == numberOfMonsters) {
			return MonsterType.Boss;
		}

		if (GameManager.Instance.currentGameMode != GameMode.Tournament && (monsterIndex + 1) % GameManager.Instance.miniBossStep == 0) {
			return MonsterType.Elite;
		}

		return MonsterType.Minion;
	}
	
	//loads the current monster (that is, loads its attributes and graphical object)
	public void LoadCurrentMonster()
	{
		Monster currentMonster = GetCurrentMonster();
		if (currentMonster == null){
			return;
		}
		
			// Test runs skip all model and scene work but still set stats and spawn.
			if (!Cheats.Instance.testRun)
			{
				currentMonster.GraphicalObject = GraphicsManager.Instance.GetMonsterModel(currentMonster.monsterID);
				currentMonster.GraphicalObject.InitGraphicalObject();
				currentMonster.GraphicalObject.gameObject.SetActive(true);
				currentMonster.GraphicalObject.Paused = false;
			}
			
			// Level and type are set before Spawn so the spawn uses them.
			currentMonster.monsterLevel = this.monsterLevels[this.monsterCursor];

			currentMonster.monsterType = GetMonsterTypeForIndex(this.monsterCursor);
			
			currentMonster.Spawn();
	
			if (!Cheats.Instance.testRun)
				GameplayScene.Instance.RefreshMonsterGraphicalObject();

		// if we are on the boss level, let GameManager know about it
		if (currentMonster.monsterType == MonsterType.Boss) {
			if (GameManager.Instance.currentGameMode == GameMode.SinglePlayer) {
				// AdvanceToNextMonster reads this flag to keep the cursor off the boss slot later.
				GameManager.Instance.bossReached = true;
			}
		}
	}

	public bool CanGoToNextLevel()
	{
		// Waits until the finished window is closed, no bonus objects remain active and the
		// tutorial is over.
		return !GameplayScene.Instance.LevelFinishedWindowInProgress && BonusManager.Instance.numberOfActiveBonusObjects == 0 && !GameManager.Instance.StartGameTutorialInProgress;
	}
	
	public void Update(float delta)
	{
		// A failed level stops everything, including stage timers and regeneration.
		if (levelFailed){
			return;
		}

		if (GameManager.Instance.currentGameMode == GameMode.SinglePlayer) {
			GameManager.Instance.StageTime += delta;
		} else if (GameManager.Instance.currentGameMode == GameMode.BossChallenge) {
			ChallengeManager.Instance.fightTime += delta;
		}

		if (ChallengeManager.Instance.IsChallengeRuleActive("boss_run")) {
			ChallengeManager.Instance.challengeCurrentTime = ChallengeManager.Instance.challengeCurrentTime + delta;
			// Running past the boss_run limit fails the level and restarts the challenge timer.
			if (ChallengeManager.Instance.challengeCurrentTime > ChallengeManager.Instance.GetValueForRule("boss_run")) {
				this.FailLevel();
				ChallengeManager.Instance.challengeCurrentTime = 0.0f;
			}
		}
		
		//check for the stats regeneration
		InventoryManager.Instance.Update(delta);
		
		//if something with the level objective has been fulfilled
		if (this.levelObjectiveFulfilled && CanGoToNextLevel())
			GameManager.Instance.GoToNextLevel();
		
		// Progression above still runs while the inventory is open. Only monsters, bullets and
		// damage text pause.
		if (InventoryScreen.Instance.Visible){
			return;
		}
		
		UpdateMonster();
		UpdateBonusMonster(delta);
		UpdateBulletObjects(delta);
		UpdateMonsterProjectileObjects(delta);
		UpdateDamageObjects();
	}
	
	//finishes the level once there is no monster left
	public void UpdateMonster()
	{
		//if the monster has been killed but no new monster spawned, so we wait until the spawn occurs before doing anything
		if (levelObjectiveFulfilled){
			return;
		}

		if (GameManager.Instance.StartGameTutorialInProgress) {
			string tutorialStep = GameManager.Instance.startGameTutorial.GetCurrentTutorialMessage();
			if (!tutorialStep.Equals("show_monster")) {
				return;
			}
		}
		
		Monster monster = GetCurrentMonster();
		// The level finishes only when the cursor has passed the last entry.
		if (monster == null && (monsterCursor >= monsters.Count)){
			this.FinishLevel();
			return;
		}
	}
	
	public void FinishLevel()
	{
		// Set first so UpdateMonster and UpdateBonusMonster stop doing further work.
		this.levelObjectiveFulfilled = true;
		
		SendAnalytics();
		// Resets the stored monster index to 0 for the next level.
		GameManager.Instance.UpdateMonsterIndexForCurrentGameType(0);		
		GameCenterManager.Instance.SendScores();
		GameplayScene.Instance.blockBLupdate = true;
	}
	
	public void AdvanceToNextMonster()
	{
		if (GameManager.Instance.StartGameTutorialInProgress) {
			this.FinishLevel();
			return;
		}

		// On the last slot the cursor stays put, so the current monster is loaded again.
		if (monsterCursor < numberOfMonsters - 1){
			monsterCursor++;

			//double kill treatment only in single player and tournament modes
			if (monsterCursor < numberOfMonsters - 1) {
				if (GameManager.Instance.currentGameMode == GameMode.SinglePlayer || GameManager.Instance.currentGameMode == GameMode.Tournament) {
					int index = monsterCursor + 1;
					int totalKillsToDisplay = numberOfMonsters;

					if (GameManager.Instance.currentGameMode == GameMode.SinglePlayer) {
						// In SinglePlayer the position counts within the current miniBossStep
						// group. Example: step 5 and cursor 7 give index 3 out of 5, so it
						// qualifies, while cursor 9 gives index 5 and does not.
						index = (monsterCursor % GameManager.Instance.miniBossStep) + 1;
						totalKillsToDisplay = GameManager.Instance.miniBossStep;
					}
					
					//don't display next for boss and last enemy
					if (index > 2 && index < totalKillsToDisplay) {
						
						// The skill value and the unlocked artefact value are added, then compared
						// against one GetRandomChance roll.
						double doubleKillProbability = 0;
						
						Skill doubleKill = InventoryManager.Instance.allSkills["doubleKill"];
						if (doubleKill != null){
							doubleKillProbability = doubleKillProbability + doubleKill.value;
						}
						
						//double kill probability from chests
						Artefact lessMonstersArtefact = InventoryManager.Instance.artefactsDictionary["less_monsters_artefact"];
						if (lessMonstersArtefact.IsUnlocked){
							doubleKillProbability = doubleKillProbability + lessMonstersArtefact.CurrentValue;
						}
						
						if (doubleKillProbability > CommonUtils.GetRandomChance()){
							//update the current monster index
							monsterCursor++;
						
							//display the floating text
							if (!Cheats.Instance.testRun)
							{
								GameObject textGO = ObjectPoolManager.Instance.Spawn(PoolId.DamageText);
								DamageText textScript = textGO.transform.GetChild(0).GetComponent<DamageText>();
							
								textGO.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
								textScript.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 0, 0);
								textScript.SetDamage(0, HitType.DoubleKill);
							}
						}
					}
				}
			}
		}
		
		//only during a single player mode the boss is the last monster fought
		if (!Cheats.Instance.testRun && GetMonsterTypeForIndex(this.monsterCursor) == MonsterType.Boss) {
			// After the boss was reached in SinglePlayer, stepping onto the boss slot moves the
			// cursor back, so the previous slot is fought again.
			if (GameManager.Instance.currentGameMode == GameMode.SinglePlayer && GameManager.Instance.bossReached) {
				monsterCursor--;
			}
		}

		// The index is stored before loading so GameManager matches the monster shown.
		GameManager.Instance.UpdateMonsterIndexForCurrentGameType(monsterCursor);	
		LoadCurrentMonster();
			
		if (GameManager.Instance.currentGameMode == GameMode.SinglePlayer) {
			GameManager.Instance.MinionsKilled++;
		}
	}
	
	public void SendAnalytics() {
		// Only multi-monster SinglePlayer levels outside the tutorial report completion. The stage
		// counters are reset after sending.
		if (!GameManager.Instance.StartGameTutorialInProgress && numberOfMonsters > 1 && GameManager.Instance.currentGameMode == GameMode.SinglePlayer) {
				AnalyticsManager.Instance.SendLevelCompletedEvent();
				string bossElement = null;
				// The element is sent only when it is neither None nor Normal, otherwise null.
				if (boss != null && boss.monsterElement != ElementType.None && boss.monsterElement != ElementType.Normal) {
					bossElement = InventoryManager.Instance.ElementStringFromElementType(boss.monsterElement);
				}
				
				AnalyticsManager.Instance.SendBountyCompletedEvent(GameManager.Instance.evolutionStage, GameManager.Instance.DisplayLevel, GameManager.Instance.StageTaps, GameManager.Instance.MinionsKilled, GameManager.Instance.StageTime, GameManager.Instance.LivesLostCount, GameManager.Instance.CreditsDroppedSinglePlayer, GameManager.Instance.AbilitiesUsed, bossElement);
				GameManager.Instance.StageTaps = 0;
				GameManager.Instance.MinionsKilled = 0;
				GameManager.Instance.StageTime = 0;
				GameManager.Instance.LivesLostCount = 0;
				GameManager.Instance.CreditsDroppedSinglePlayer = 0;
				GameManager.Instance.AbilitiesUsed = new Dictionary<string, int>();			
		} else if (GameManager.Instance.currentGameMode == GameMode.SpecialEvent) {
				int day = FugitiveManager.Instance.currentDay;
				Fugitive f = FugitiveManager.Instance.GetCurrent();
				BonusObject bo = f.GetReward();
				AnalyticsManager.Instance.SendFugitiveKilledEvent(GameManager.Instance.DisplayLevel,  GameManager.Instance.evolutionStage, bo, day);
		}
	}
	
	//update the bonus monster
	private void UpdateBonusMonster(float delta)
	{
		if (!GameManager.Instance.IsFeatureUnlocked("alienGold")) {
			return;
		}

		if (this.levelObjectiveFulfilled || this.levelFailed){
			return;
		}
		
		if (GameplayScene.Instance.LevelObjectiveWindowInProgress || GameplayScene.Instance.LevelFinishedWindowInProgress) {
			return;
		}

		if (GameManager.Instance.currentGameMode == GameMode.BossChallenge) {
			return;
		}
		
		// The countdown only runs while the bonus monster is dead. After a spawn it restarts at
		// bonusMonsterFrequency.
		if (!GameManager.Instance.bonusMonster.isAlive)
		{
			//count down the remaining time until the monster can spawn again
			GameManager.Instance.timeToNextBonusMonster -= delta;
			
			if (GameManager.Instance.timeToNextBonusMonster <= 0)
			{
				GameManager.Instance.bonusMonster.Spawn();
				GameManager.Instance.timeToNextBonusMonster = GameManager.Instance.bonusMonsterFrequency;
			}
		}
	}
	
	//update the current bullets positions
	private void UpdateBulletObjects(float delta)
	{
		// Iterating backwards lets RemoveAt drop finished bullets without skipping the next one.
		for (int i = bulletObjects.Count - 1; i >= 0; i--)
		{
			Bullet currentBullet = bulletObjects[i];

			//update the bullet current position
			currentBullet.Update(delta);

			if (currentBullet.ReachedTarget)
			{
				// The bonus monster takes the hit when its area contains the end point. Otherwise
				// the current monster is hit by the pet or the hero, depending on who fired.
				if (GameManager.Instance.bonusMonster.IsHit(currentBullet.endPosition))
					GameManager.Instance.bonusMonster.Hit(currentBullet.endPosition);
				else
				{
					Monster monster = GetCurrentMonster();
					if (monster != null)
					{
						GameplayScene.Instance.PlayHitEffect(currentBullet.endPosition);

						if (currentBullet.IsPetBullet) {
							GameManager.Instance.pet.HitMonster(currentBullet.endPosition);
						} else {
							GameManager.Instance.hero.HitMonster(currentBullet.endPosition);
						}
					}
				}

				currentBullet.Cleanup();
				bulletObjects.RemoveAt(i);
			}
		}
	}
	
	//cleans up all bullet objects from the bulletObjects list
	private void CleanupBulletObjects()
	{
		foreach (Bullet currentBullet in bulletObjects)
			currentBullet.Cleanup();
		
		bulletObjects.Clear();
	}

	//update the current monster projectiles fired from the monster to the hero 
	private void UpdateMonsterProjectileObjects(float delta)
	{
		// Each projectile that has arrived hits the hero once and is removed. Iterating backwards
		// keeps removals safe.
		for (int i = monsterProjectileObjects.Count - 1; i >= 0; i--)
		{
			Bullet currentBullet = monsterProjectileObjects[i];
			if (currentBullet.ReachedTarget)
			{
				GameManager.Instance.hero.Hit();

				currentBullet.Cleanup();
				monsterProjectileObjects.RemoveAt(i);
			}
		}
	}
	
	//cleans up all projectile objects from the monsterProjectileObjects list
	private void CleanupMonsterProjectileObjects()
	{
		foreach (Bullet currentBullet in monsterProjectileObjects)
			currentBullet.Cleanup();
		
		monsterProjectileObjects.Clear();
	}

	//update the current damage text objects on the active monsters
	private void UpdateDamageObjects()
	{
		for (int i = damageObjects.Count - 1; i >= 0; i--)
		{
			Damage cDamage = damageObjects[i];

			// Damage text is released only after its animation finishes.
			if (cDamage.animationFinished)
			{
				cDamage.Cleanup();
				damageObjects.RemoveAt(i);
			}
		}
	}
	
	//cleans up all damage objects from the damageObjects list
	private void CleanupDamageObjects()
	{
		foreach (Damage cDamage in damageObjects)
			cDamage.Cleanup();
		
		damageObjects.Clear();
	}

	//cleans up the level from any active monster, damages, bullets and bonus objects
	public void CleanupLevel() {
		// Only the monster at the cursor is cleaned up.
		Monster monster = GetCurrentMonster();
		if (monster != null) {
			monster.CleanupMonster();
		}

		this.CleanupDamageObjects();
		this.CleanupBulletObjects();
		this.CleanupMonsterProjectileObjects();
		BonusManager.Instance.CollectAllBonusObjects();
		this.levelInProgress = false;
		// Clearing GameManager's reference ends this level's use.
		GameManager.Instance.currentLevel = null;

		//no need to reset level text if we are only testing sth in the inspector
		if (!Cheats.Instance.testRun) {
			GameplayScene.Instance.levelText.StopAnimation();
		}
	}

	public void FailLevel()
	{
		this.levelFailed = true;

		if (GameManager.Instance.currentGameMode == GameMode.SinglePlayer)
		{
			AnalyticsManager.Instance.SendLevelFailedEvent(this.location.monsterLevel, this.monsterCursor + 1);	
		}
		else if(GameManager.Instance.currentGameMode == GameMode.BossChallenge)
		{
			AnalyticsManager.Instance.SendGuildFightResultEvent(false);
		}
		
		if (MultiplayerManager.Instance.IsRuleActive("death_rank") && MultiplayerManager.Instance.currentTournament != null)
		{
			// The death_rank rule costs 5 points, floored at 0. Example: a score of 3 becomes 0.
			MultiplayerManager.Instance.currentTournament.currentScore = MultiplayerManager.Instance.currentTournament.currentScore - 5;
			if (MultiplayerManager.Instance.currentTournament.currentScore < 0)
			{
				MultiplayerManager.Instance.currentTournament.currentScore = 0;
			}
		}
	}

	public void GoToBoss()
	{
		// Already on or past the boss slot, so there is nothing to skip.
		if (this.monsterCursor >= (this.numberOfMonsters - 1)) {
			return;
		}

		Monster currentMonster = GetCurrentMonster();
		// The jump happens only while a current monster exists. The cursor moves to the last slot,
		// where GenerateMonsterList placed the boss.
		if (currentMonster != null)
		{
			currentMonster.CleanupMonster();
			monsterCursor = numberOfMonsters - 1;
			GameManager.Instance.UpdateMonsterIndexForCurrentGameType(monsterCursor);
			LoadCurrentMonster();
		}
	}
}
