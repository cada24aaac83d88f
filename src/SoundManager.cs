/*
 * Plain-object singleton that plays effects and looping music through two AudioSources made in
 * InitSound. InitSound must run before any Play call. Each effect is looked up by id in tables
 * loaded from a CSV file. Its final volume is the per-sound volume times the step from _volumes
 * that the player's volume setting selects.
 */
using System.Collections.Generic;
using UnityEngine;

//=================================================

public class SoundManager
{
	#region Singleton

	private static SoundManager _instance = null;

	private SoundManager()
	{
	}

	public static SoundManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new SoundManager();
			}
			
			return _instance;
		}
	}
	
	public static void ResetInstance()
	{
		_instance = null;
	}

	#endregion

	//=================================================
	
	private AudioSource _audioSourceSFX;
	private AudioSource _audioSourceMusic;

	private Dictionary<string, AudioClip> sounds; //SoundID, AudioClip
	private Dictionary<string, float> soundVolumes;
	private AudioClip backgroundMusic;
	
	//=================================================

	public void InitSound()
	{
		// Each source lives on its own new GameObject, so effects and music have separate volumes
		// and stopping one does not stop the other.
		GameObject audioSourceSFXGameObject = new GameObject("AudioSourceSFX");
		_audioSourceSFX = audioSourceSFXGameObject.AddComponent<AudioSource>();

		GameObject audioSourceMusicGameObject = new GameObject("AudioSourceMusic");
		_audioSourceMusic = audioSourceMusicGameObject.AddComponent<AudioSource>();

		List<CSVData> data = CSVLoader.LoadMultiple("GameDesign/Sounds/sounds");
		
		sounds = new Dictionary<string, AudioClip>(data.Count);
		soundVolumes = new Dictionary<string, float>(data.Count);

		// A repeated sound_id in the CSV overwrites the earlier row, because the dictionaries are
		// assigned by indexer.
		foreach (CSVData row in data) {
			string id = row["sound_id"];
			string file = row["sound_file"];
			double volume = row.DoubleValue("sound_volume");

			sounds[id] = Resources.Load<AudioClip>(string.Format("Sounds/" + file));
			soundVolumes[id] = (float) volume;
		}

		backgroundMusic = Resources.Load<AudioClip>("Music/leisure-game-music");
	}

	private void PlaySoundEffect(string soundId)
	{
		// Nothing plays during a test run, when the volume setting is 0, or when the id is empty.
		if (Cheats.Instance.testRun) { return; }

		if (GameManager.Instance.soundVolume == 0)
			return;

		if (string.IsNullOrEmpty(soundId))
			return;
		
		// For example, a sound_volume of 0.5 with setting 2 gives 0.5 × 0.6 = 0.3.
		_audioSourceSFX.volume = soundVolumes[soundId] * _volumes[GameManager.Instance.soundVolume];
		_audioSourceSFX.PlayOneShot(sounds[soundId]);
	}

	public void PlayMusic()
	{
		if (GameManager.Instance.musicVolume == 0)
			return;
		
		// The volume is updated before the isPlaying check, so changing the setting takes effect
		// on music that is already playing. At setting 3 the volume is 0.3.
		_audioSourceMusic.volume = 0.3f * _volumes[GameManager.Instance.musicVolume];

		if (_audioSourceMusic.isPlaying)
			return;

		_audioSourceMusic.loop = true;
		_audioSourceMusic.clip = backgroundMusic;
		_audioSourceMusic.Play();
	}

	public void StopMusic()
	{
		// Unity's null check lets this run safely before InitSound has created the sources.
		if (_audioSourceMusic) {
			_audioSourceMusic.Stop();
		}
	}

	public void StopAllSounds()
	{
		if (_audioSourceSFX) {
			_audioSourceSFX.Stop();
		}

		if (_audioSourceMusic) {
			_audioSourceMusic.Stop();
		}
	}

	public void PlayShootSound()
	{
		string element = InventoryManager.Instance.ElementStringFromElementType(InventoryManager.Instance.currentWeapon.itemElement).ToLower();
		// Random.Range with ints excludes the upper bound, so the variant is 0 to 2 and the ids
		// end in _1 to _3.
		int variant = UnityEngine.Random.Range(0, 3);
		string soundId = string.Format("gunshot_{0}_{1}", element, variant + 1);
		PlaySoundEffect(soundId);
	}

	public void PlayMinionShootSound()
	{
		string element = InventoryManager.Instance.ElementStringFromElementType(InventoryManager.Instance.currentWeapon.itemElement).ToLower();
		int variant = UnityEngine.Random.Range(0, 3);
		string soundId = string.Format("minion_{0}_{1}", element, variant + 1);
		PlaySoundEffect(soundId);
	}

	public void PlayMonsterAttackSound(bool bounty)
	{
		if (bounty) {
			PlaySoundEffect("bounty_attack");
		} else {
			int variant = UnityEngine.Random.Range(0, 3);
			string soundId = string.Format("monster_attack_{0}", variant + 1);
		
			PlaySoundEffect(soundId);
		}
	}

	public void PlayMonsterDeathSound(bool bounty)
	{
		if (!bounty)
			return;

		PlaySoundEffect("bounty_death");
	}

	public void PlayChestOpenSound(BonusType chestType)
	{
		if (chestType == BonusType.GoldChest) {
			PlaySoundEffect("open_gold_chest");
		} else {
			PlaySoundEffect("open_bounty_chest");
		}
	}

	public void PlayGoldDropSound()
	{
		PlaySoundEffect("gold_drop");
	}

	public void PlayHeroDieSound()
	{
		PlaySoundEffect("hero_death");
	}

	public void PlayLevelUpSound()
	{
		PlaySoundEffect("level_up");
	}

	public void PlaySkillPointAssignSound()
	{
		PlaySoundEffect("skill_point_assign");
	}

	public void PlayPerkUnlockedSound()
	{
		PlaySoundEffect("perk_unlocked");
	}

	public void PlayGemEquipSound()
	{
		PlaySoundEffect("gem_equip");
	}

	public void PlayGemFuseSound()
	{
		PlaySoundEffect("fuse");
	}

	public void PlayGemQuickFuseSound()
	{
		PlaySoundEffect("level_up");
	}

	public void PlayInterfaceTapSound()
	{
		PlaySoundEffect("interface_tap");
	}

	public void PlayInterfaceErrorSound()
	{
		PlaySoundEffect("interface_error");
	}

	public void PlayNicknameInputSound()
	{
		PlayLevelUpSound();
	}

	public void PlayAbilityActivateSound(string abilityId)
	{
		// No sfx for Nuke, just speech
		if (abilityId.Equals("Nuke")) return;

		// For any ability except Nuke, the id is the lower-cased ability id followed by
		// _activation.
		PlaySoundEffect(string.Format("{0}_activation", abilityId.ToLower()));
	}

	public void PlayNukeHitSound()
	{
		PlaySoundEffect("nuke_explosion");
	}

	public void PlayAbilityChargedSound()
	{
		PlaySoundEffect("ability_charged");
	}
	
	public void PlayAlienHitSound()
	{
		PlaySoundEffect("alien_hit");
	}

	public void PlayAlienKilledSound()
	{
		PlaySoundEffect("alien_killed");
	}

	public void PlayPurchaseWithCreditsSound()
	{
		PlaySoundEffect("purchase_with_credits");
	}

	/// <summary>
	/// Volume steps indexed by the setting value 0 to 3; a setting of 0 has already returned early
	/// in both play paths.
	/// </summary>
	private static float[] _volumes = new float[]{ 0f, 0.3f, 0.6f, 1f };

	//=================================================
}
