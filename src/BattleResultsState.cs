/*
 * Closes a round. StartState orbits the camera around the remote blade if it is dying, otherwise
 * around the local one, unless an orbit camera is already active, and Update then waits out the
 * orbit time. If the match is over it fades out into FadeOutComplete, which resets the blades,
 * builds the match results scene, plays a summary cue and disconnects; otherwise it shows the
 * round results dialog. EndState hides each dialog this state may have opened and closes the scene
 * if one was built.
 */
using UnityEngine;

public class BattleResultsState : BaseState {

	private const float k_XOffset = .25f;
	private const float k_EnterPlayerDuration = .25f;	
	
	/// <summary>
	/// Counts up by .02 per update, not by dTime, so the default mOrbitTime of 2 is 100 updates.
	/// </summary>
	public float mETime;		
	public float mOrbitTime = 2f;
	
	private bool mDialogShown = false;
	
	private MatchResults scene = null;
	
	public BattleResultsState() {
	
	}
	
	public override void StartState (int parameter) {
		if(CameraManager.Instance.GetActiveCamera().GetCameraType() != BaseCamera.CameraType.ORBIT) {									

			if(BladeManager.Instance.GetRemoteBlade().IsDying) {
				CameraManager.Instance.SetCamera(
					BaseCamera.CameraType.ORBIT,
					BladeManager.Instance.GetRemoteBlade().transform, null,
					2f,
					new Vector3(0.0f, 3f, 1.0f),
					new Vector3(0.1f, 0, 0)
				);				

			} else {
				CameraManager.Instance.SetCamera(
					BaseCamera.CameraType.ORBIT,
					BladeManager.Instance.GetLocalBlade().transform, null,
					2f,
					new Vector3(0.0f, 3, 1.0f),
					new Vector3(0.1f, 0, 0)
				);				
			}

		}
		mETime = 0;
		mDialogShown = false;			
	}

	public override void EndState() {
		DialogManager.Instance.Hide("BattleDialog", null);
		DialogManager.Instance.Hide("BattleResultsDialog", null);
		DialogManager.Instance.Hide("MatchResultsDialog", null);		
		
		// scene is only built in FadeOutComplete, so it is null until a match has ended.
		if(scene != null) {
			scene.Close();
		}
	}

	public override void Update(float dTime) {
		// mDialogShown lets the branch below run only once per state entry; StartState clears it.
		if(!mDialogShown) {
			mETime += .02f;
			
			if(mETime >= mOrbitTime) {
				mDialogShown = true;
				
				if(MatchManager.Instance.MatchIsOver()) {
					UIManager.Instance.FadeOut(true, false, 1f, FadeOutComplete);
				} else {
					// so if there is a round rematch, play intro music
					MusicManager.Instance.Play("Theme_BattleRoundIntro", true);					
					DialogManager.Instance.Show("BattleResultsDialog", null);
				}
			}
		}
	}

	void FadeOutComplete() {
        BeyBlade remoteBlade = BladeManager.Instance.GetRemoteBlade();
        remoteBlade.SetState(BeyBlade.BeyBladeState.INACTIVE);
        remoteBlade.gameObject.SetActive(false);

        BeyBlade localBlade = BladeManager.Instance.GetLocalBlade();
        // Reset and identity tilts leave the local blade upright for display in the results scene,
        // while the remote blade is hidden.
        localBlade.Reset();
        localBlade.gameObject.SetActive(true);
        localBlade.SetState(BeyBlade.BeyBladeState.EXHIBIT);
		
        localBlade.TiltTransform.localRotation = Quaternion.identity;
        localBlade.WobbleTiltTransform.localRotation = Quaternion.identity;
		
		localBlade.Attributes.SetHitPoints(.05f);
		
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.LOOKAT, null, null, 0, 
			new Vector3(0, 0, 0),
			new Vector3(0, 0, 0)
		);	
		
        ArenaManager.Instance.ShowArena(false);        
        DialogManager.Instance.Hide("TutorialDialog", null);
		DialogManager.Instance.Hide("BattleDialog", null);										
		
        MatchResultModel.Instance.Init();		
        GameObject prefab = Resources.Load("Scenes/MatchResults") as GameObject;
        GameObject sceneObj = GameObject.Instantiate(prefab);	
		scene = sceneObj.GetComponent<MatchResults>();
		MatchResultModel.Instance.results = scene;
		scene.Init();
		scene.Open();

		// Any headline other than the defeat one gets the standard summary cue.
		if(MatchResultModel.Instance.Result.headlineID == "battle_results_defeat_headline") {
			MatchResultModel.Instance.summaryCueID = AudioManager.Instance.PlayCue("Audio/Cues/BattleSummary_Defeat", 0, false);			
		} else {
			MatchResultModel.Instance.summaryCueID = AudioManager.Instance.PlayCue("Audio/Cues/BattleSummary", 0, false);			
		}

		// start background general music
		MusicManager.Instance.Play("Theme_General", true);
		
		DialogManager.Instance.Show("MatchResultsDialog", null);
		// Ended after the results dialog opens, which offers no rematch after a multiplayer match.
		NetworkConnectionManager.Instance.Disconnect();
	}

}
