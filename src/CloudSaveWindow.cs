/*
 * Runs the cloud-save dialog in one of three modes: sign in, cloud saving turned on, or a conflict
 * between the local and remote saves. ShowWithDelegate stores the mode and a callback, fills the
 * panels through UpdateState and plays the show animation. Button presses, background taps and the
 * back key all go through OnButtonClick. In conflict mode, OnButtonClick first asks for
 * confirmation in the shared confirmation window and only calls the callback after the player
 * agrees. AnimationComplete clears the busy flag that blocks input while an animation plays, and
 * deactivates the window after the hide animation.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CloudSaveWindow : ModalWindow
{
	/// <summary>
	/// Picks which parent panel UpdateState shows and whether OnButtonClick asks for confirmation
	/// first; only Conflict asks.
	/// </summary>
	public enum Mode {
		Login,
		Enabled,
		Conflict,
	};

	public Text textTitle;

	public Text textContents;

	public Button buttonLogin;
	public Button buttonLogout;
	public Button buttonKeepLocal;
	public Button buttonUseRemote;

	public Button buttonConfirmYes;
	public Button buttonConfirmNo;

	public GameObject loginParent;
	public GameObject enabledParent;
	public GameObject conflictParent;

	public Text timestamp;

	public Text remoteSaveDevice;
	public Text remoteSaveTime;
	public Text remoteSaveStage;
	public Text remoteSaveLevel;

	public Text localSaveDevice;
	public Text localSaveTime;
	public Text localSaveStage;
	public Text localSaveLevel;

	public Button closeButton;


	private Mode mode;
	/// <summary>
	/// Set by ShowWithDelegate and called with the clicked button's flag; in conflict mode true
	/// means the remote save and false the local one.
	/// </summary>
	private Action<bool> handler=null;

	private Animator _animator;
	/// <summary>
	/// True from the start of a show or hide animation until AnimationComplete runs; while it is
	/// set, OnButtonClick ignores input.
	/// </summary>
	protected bool _animInProgress;

	private void Awake()
	{
		_animator = GetComponent<Animator>();
		_animInProgress = false;
		buttonLogin.onClick.AddListener(()=>{
		});
	}

	/// <summary>
	/// A background tap counts as the false button, so in conflict mode it asks whether to keep the
	/// local save instead of closing.
	/// </summary>
	public void OnBackgroundTouch()
	{
		OnButtonClick(false);
	}

	public void OnButtonClick(bool confirm)
	{
		if (_animInProgress)
			return;

		// The confirmation text shows the stage, level and device of the save the player is about
		// to keep, so the remote save's details are used when confirm is true and the running
		// game's when it is false.
		if (mode == Mode.Conflict) {
			// Show a confirmation
			int stage;
			int level;
			string device;
			if (confirm) {
				SaveInfo info = CloudSaveManager.Instance.GetRemoteSaveDetails();
				stage = info.stage;
				level = GameManager.Instance.GetDisplayLevelForBountyLevel(info.level, info.stage);
				device = info.deviceName;

				// A remote save written by a newer build is refused. The player is logged out,
				// cloud saving is turned off, the update popup opens, both pending flags are
				// cleared and the exception stops this click before any confirmation or callback.
				var cmp = CommonUtils.CompareVersions(info.version);
				if (cmp == CommonUtils.VersionCompareResult.Newer) {
					// Logout
					CloudSaveManager.Instance.Logout(true);
					CloudSaveManager.Instance.Enabled = false;

					// Show a popup asking to update from the store
					var window = OldVersionPopup.Spawn(GameplayScene.Instance.uiRoot.transform);
					window.closeButton.gameObject.SetActive(true);

					// Hide this window
					_animator.Play("hide_animation", -1, 0);
					_animInProgress = true;

					GameplayScene.Instance.cloudSaveUseLocalPending = false;
					GameplayScene.Instance.cloudSaveUseRemotePending = false;
					throw new Exception("Newer save in older version");
				}
			} else {
				stage = GameManager.Instance.evolutionStage;
				level = GameManager.Instance.DisplayLevel;
				device = DravaRio.TPDeviceInfo.DeviceModel;
			}

			string confirmationText = Locale.GetString("CLOUD_SAVE_CONFIRMATION", stage, level, device);
			// If the player declines, nothing happens and this window stays open on the conflict.
			GameplayScene.Instance.confirmationWindow.ShowWithTitle(Locale.GetString("CLOUD_SAVE_TITLE"), confirmationText, false, (bool action_confirmed) => {
				if (action_confirmed)
				{
					handler(confirm);

					_animator.Play("hide_animation", -1, 0);
					_animInProgress = true;
					SoundManager.Instance.PlayInterfaceTapSound();
				}
			});

		}
		else {
			// Outside conflict mode the callback may be null, and the window hides either way.
			if (handler != null) {
				handler(confirm);
			}
			
			_animator.Play("hide_animation", -1, 0);
			_animInProgress = true;
			SoundManager.Instance.PlayInterfaceTapSound();
		}
	}

	/// <summary>
	/// Sets the mode before UpdateState so the matching panel is filled; the show animation then
	/// blocks input until AnimationComplete runs.
	/// </summary>
	public void ShowWithDelegate(Mode mode, Action<bool> handler)
	{
		this.mode = mode;
		this.handler = handler;
		UpdateState();

		gameObject.SetActive(true);
		_animator.Play("show_animation", -1, 0);
		_animInProgress = true;
	}

	void UpdateState()
	{
		switch (mode) {
			case Mode.Login: 
				loginParent.SetActive(true);
				enabledParent.SetActive(false);
				conflictParent.SetActive(false);
				closeButton.gameObject.SetActive(true);
				break;

			case Mode.Enabled:
				loginParent.SetActive(false);
				enabledParent.SetActive(true);
				conflictParent.SetActive(false);
				// The timestamp comes from the remote save's details each time the window opens in
				// this mode.
				SaveInfo info = CloudSaveManager.Instance.GetRemoteSaveDetails();
				timestamp.text = Locale.GetString("CLOUD_SAVE_TIMESTAMP", info.timeStamp.ToString("MM/dd/yyyy - HH:mm"));
				closeButton.gameObject.SetActive(true);
				break;

			case Mode.Conflict:
				loginParent.SetActive(false);
				enabledParent.SetActive(false);
				conflictParent.SetActive(true);
				SaveInfo remote = CloudSaveManager.Instance.GetRemoteSaveDetails();
				remoteSaveDevice.text = Locale.GetString("CLOUD_SAVE_DEVICE", remote.deviceName);
				remoteSaveTime.text = Locale.GetString("CLOUD_SAVE_TIME", remote.timeStamp.ToString("MM/dd/yyyy - HH:mm"));
				remoteSaveStage.text = Locale.GetString("STAGE_NB", remote.stage);
				remoteSaveLevel.text = Locale.GetString("LEVEL_LABEL", GameManager.Instance.GetDisplayLevelForBountyLevel(remote.level, remote.stage));

				localSaveDevice.text = Locale.GetString("CLOUD_SAVE_DEVICE", DravaRio.TPDeviceInfo.DeviceModel);
				// The local column has no stored save time, so it shows the device's current clock
				// in the same format.
				localSaveTime.text = Locale.GetString("CLOUD_SAVE_TIME", System.DateTime.Now.ToString("MM/dd/yyyy - HH:mm"));
				localSaveStage.text = Locale.GetString("STAGE_NB", GameManager.Instance.evolutionStage);
				localSaveLevel.text = Locale.GetString("LEVEL_LABEL", GameManager.Instance.DisplayLevel);
				// Hiding the close button leaves a choice between the two saves as the only way
				// out, apart from the background tap and back key, which take the local path.
				closeButton.gameObject.SetActive(false);
				break;
		}
	}

	/// <summary>
	/// Presumably called by an animation event; any animation name clears the busy flag, but only
	/// the hide animation deactivates the window.
	/// </summary>
	public void AnimationComplete(string animName)
	{
		if (animName.Equals("hide_animation"))
		{
			gameObject.SetActive(false);
		}

		_animInProgress = false;
	}

	public virtual void Update()
	{
		// The back key acts like the false button, so in conflict mode it starts the keep-local
		// confirmation.
		if (CommonUtils.BackKeyPressed()) {
			OnButtonClick(false);
		}
	}

}
