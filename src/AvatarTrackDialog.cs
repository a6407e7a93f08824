/*
 * Shows one of three panels for the blade slot picked in the current choose-blades state. A slot
 * that was not scanned shows as unavailable. A scanned slot with no active track starts a new
 * track, and a slot whose track is active shows as in progress. The State setter switches the
 * panels and starts the matching timer at the slot's track end. Each frame, Update checks both
 * timers; when one completes, it finishes the track, saves, makes the local blade from the current
 * description, hides this dialog and asks the game state to show the results. Exit closes both
 * timers and the overlay.
 */
using System;

using GameConnectLib;

using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

public class AvatarTrackDialog : DialogController {
	#region const variables
	private const string STATE_UNAVAILABLE = "unavailable";
	private const string STATE_NEW_TRACK = "newTrack";
	private const string STATE_IN_PROGRESS = "inProgress";
	#endregion
	#region Editor Variables
	[SerializeField]
	private OverlayPanelController overlay;
	[SerializeField]
	private GameObject unavailablePanel;
	[SerializeField]
	private GameObject newTrackPanel;
	[SerializeField]
	private GameObject inProgressPanel;
	[SerializeField]
	private TimerDisplay newTrackTimer;
	[SerializeField]
	private TimerDisplay inProgressTimer;
	#endregion
	#region private variables
	private string _state = string.Empty;
	PlayerSaveDataManager.BladeSlot currentSlot;
	#endregion

	public override void Enter() {
		base.Enter();
		_state = string.Empty;
		DateTime now = DateTime.Now;
		currentSlot = null;
		// Enter only works while the current game state is a ChooseBladesState; any other state
		// makes this cast throw InvalidCastException.
		int bladeSlot = ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetCurrentBladeSlotIndex();
		currentSlot = PlayerSaveDataManager.Instance.GetBladeSlot(bladeSlot);
		// When no slot comes back, State is never assigned, so the panels keep their previous
		// active flags and no timer is started.
		if(currentSlot != null) {
			if (currentSlot.mWasScanned) {
				if(currentSlot.mTrackActive) {
					// A finished track shows in progress too, and Update completes it through the
					// timer, which has already reached the end.
					State = AvatarTrackDialog.STATE_IN_PROGRESS;
				}else {
					State = AvatarTrackDialog.STATE_NEW_TRACK;
				}
			}else {
				State = AvatarTrackDialog.STATE_UNAVAILABLE;
			}
		}
		overlay.Open();
		Entered();
	}

	public override void Exit(bool terminate) {
		base.Exit(terminate);
		inProgressTimer.Close();
		newTrackTimer.Close();
		overlay.Close();
		Exited();
	}

	public void Update() {
		// Only one timer is started by the setter, so checking both covers either state. The track
		// is completed and saved before the blade is rebuilt, and the dialog is hidden before the
		// results are shown.
		if(inProgressTimer.Complete || newTrackTimer.Complete) {
			currentSlot.CompleteAvatarTrack();
			PlayerSaveDataManager.Instance.SavePlayerData();
			BladeDescription bladeDescription = ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().CurrentBlade();
			BeyBlade blade = BladeManager.Instance.CreateBeyBlade(0,true,bladeDescription);
			BladeManager.Instance.SetLocalBlade(blade);
			DialogManager.Instance.Hide("AvatarTrackDialog", null);
			((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).ShowAvatarTrackResults();
		}
	}

	#region Handlers
	#region Properties
	private string State {
		get { return _state; }
		set {
			// All three panels are hidden first, so at most one is visible afterwards; an unknown
			// value leaves them all hidden.
			unavailablePanel.SetActive(false);
			newTrackPanel.SetActive(false);
			inProgressPanel.SetActive(false);
			switch(value) {
			case STATE_UNAVAILABLE:
				unavailablePanel.SetActive(true);
				break;
			case STATE_NEW_TRACK:
				// The track is begun and saved before the timer reads mTrackEnd, so the timer
				// counts toward the end of the newly begun track.
				currentSlot.BeginAvatarTrack();
				PlayerSaveDataManager.Instance.SavePlayerData();
				newTrackTimer.Init(currentSlot.mTrackEnd);
				newTrackPanel.SetActive(true);
				break;
			case STATE_IN_PROGRESS:
				inProgressTimer.Init(currentSlot.mTrackEnd);
				inProgressPanel.SetActive(true);
				break;
			}
		}
	}
	#endregion

	public void OnBackPressed() {
		DialogManager.Instance.Hide("AvatarTrackDialog", null);
	}

	public void OnCheckClick() {
		DialogManager.Instance.Hide("AvatarTrackDialog", null);
	}
	#endregion
}
