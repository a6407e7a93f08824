/*
 * Shows the results screen after an avatar track. StartState readies the local blade for display,
 * points a look-at camera at the origin, builds the results scene, starts the summary cue and
 * opens the dialog. Continue fades the UI out, and its callback hides the dialog and returns to
 * blade selection; EndState closes the scene.
 */
using UnityEngine;

public class AvatarTrackResultsState : BaseState {

	private AvatarTrackResults scene;

	public AvatarTrackResultsState() {
	
	}

	
	public override void StartState(int parameter) {	

        BeyBlade blade = BladeManager.Instance.GetLocalBlade();
        blade.Reset();
        blade.gameObject.SetActive(true);
        blade.SetState(BeyBlade.BeyBladeState.EXHIBIT);

        blade.TiltTransform.localRotation = Quaternion.identity;
        blade.WobbleTiltTransform.localRotation = Quaternion.identity;

        blade.Attributes.SetHitPoints(0.05f);	
		
	    CameraManager.Instance.SetCamera(BaseCamera.CameraType.LOOKAT, null, null, 0, new Vector3(0, 0, 0), new Vector3(0, 0, 0));	

        GameObject prefab = Resources.Load("Scenes/AvatarTrackResults") as GameObject;
        GameObject sceneObj = GameObject.Instantiate(prefab);	
		scene = sceneObj.GetComponent<AvatarTrackResults>();
		scene.Init(blade);
		scene.Open();

		MatchResultModel.Instance.summaryCueID = AudioManager.Instance.PlayCue("Audio/Cues/BattleSummary", 0, false);		

        DialogManager.Instance.Show("AvatarTrackResultsDialog", null);
	}
	public override void EndState() {		
		// scene is only assigned in StartState, so this relies on StartState having run first.
		scene.Close();
	}

	public override void Update(float dTime) {}

	public void Continue() {
		UIManager.Instance.FadeOut(true, true, .25f, (UIManager.FadeCompleteDelegate)FadeOutForContinue);		
	}

	public void FadeOutForContinue() {
        DialogManager.Instance.Hide("AvatarTrackResultsDialog", null);		
		GameStateManager.Instance.SwitchToState(BaseState.StateType.CHOOSEBLADE, -1);
	}

}
