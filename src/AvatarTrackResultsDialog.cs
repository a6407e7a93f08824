/*
 * Results dialog that passes Continue on to the current AvatarTrackResultsState and stops the
 * battle ambience cue when it exits.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class AvatarTrackResultsDialog : DialogController {
	public override void Enter() {
		base.Enter();
		Entered();
	}

	#region Handlers
	public void Continue() {
		((AvatarTrackResultsState)GameStateManager.Instance.GetCurrentState()).Continue();
	}
	#endregion

	public override void Exit(bool terminate) {
		base.Exit(terminate);
		AudioManager.Instance.StopCue("Audio/Cues/Battle_Ambience");
		Exited();
	}
}
