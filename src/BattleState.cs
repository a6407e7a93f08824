/*
 * Drives a live battle round. Update waits briefly before switching the camera to the battle
 * default, checks for a dying blade on each update and records the round, then waits for any burst
 * to play out before moving on to results, the scan unlock state or, after the tutorial, blade
 * selection. SimulateUpdate runs the same checks without the camera step or the burst wait and
 * switches to RESULTS at once.
 */
using UnityEngine;

public class BattleState : BaseState {
	
	private const float k_TimeUntilFollow = .3f;
	private const float k_ExplodeTime = 3.5f;
	
	private float mTime;
	
	/// <summary>
	/// 0 waits before the camera follows, 1 is battling, 2 waits after the round ends, and 3 is
	/// done and idle.
	/// </summary>
	private int mState = 0;

	private TimingManager.Token mSlowMotionToken;

    private bool scanUnlock = false;
    private bool tutorial = false;
    
	public BattleState() {
		
	}	
	
	public override void Update(float dTime)
	{		
		mTime += dTime;
		
		switch(mState) {
			case 0: {    
				if(mTime > k_TimeUntilFollow) {
					mState = 1;
					
					CameraManager.Instance.SetToBattleDefault();
				}
				
				UpdateBlades(dTime);
				
				break;
			}
			case 1: {
				UpdateBlades(dTime);
				break;
			}
			case 2: {
				if(mTime > k_ExplodeTime) {					
					mState = 3;										
                    if (tutorial) {
                        PlayerSaveDataManager.Instance.CompletedTutorialPart(TutorialFlags.FirstBattle);
                        PlayerSaveDataManager.Instance.SavePlayerData();
                        DialogManager.Instance.Hide("BattleDialog", null);
						DialogManager.Instance.Hide("TutorialDialog", null);
                        // Back to the blade the tutorial was played with.
                        GameStateManager.Instance.SwitchToState(BaseState.StateType.CHOOSEBLADE, -1);
                    } else if (scanUnlock) {
                        DialogManager.Instance.Hide("ScanTutorialDialog", null);                        
                        GameStateManager.Instance.SwitchToState(BaseState.StateType.SCAN_UNLOCK, 0);
                    }
                    else {
                        GameStateManager.Instance.SwitchToState(BaseState.StateType.RESULTS, 0);
                    }
                }
				break;				
			}
			case 3: {
				break;
			}
		}
	}

    public bool IsInTutorial() {
        return tutorial;
    }
		
	public override void StartState (int parameter) {
		// start background battle music
		MusicManager.Instance.Play("Theme_Battle", false);

        // Parameter 1 marks a scan unlock battle and 2 the tutorial; any other value gives a
        // normal battle.
        scanUnlock = parameter == 1;
        tutorial = parameter == 2;

        if (scanUnlock) {
            DialogManager.Instance.Show("ScanTutorialDialog", null);
        }

		mTime = 0;
		mState= 0;		
	}

	public override void EndState () {		
	}
	
	private Vector3 GetLaunchVector(Vector3 camPos, Vector3 camAt) {
		
		// Projects the view direction onto the ground plane as a unit vector; camPos does not
		// affect the result.
		camAt.y=0;
		camAt.Normalize();
	
		return camAt;
	}
	
	public override void SimulateStartState(int parameter) {
		mTime = 0;
	}
	
	public override void SimulateUpdate(float dTime) {
		
		BeyBlade local = BladeManager.Instance.GetLocalBlade();
		BeyBlade remote = BladeManager.Instance.GetRemoteBlade();
		
		// While both blades live, only the match advances; once either is dying, the wins are
		// recorded and RESULTS is entered at once.
		if(!local.IsDying && !remote.IsDying) {
			MatchManager.Instance.Update(dTime);
		} else {
			if(local.IsDying) {
				MatchManager.Instance.RecordPlayer2Win(local.IsExploding);
			}
			
			if(remote.IsDying) {
				MatchManager.Instance.RecordPlayer1Win(remote.IsExploding);
			}

            GameStateManager.Instance.SwitchToState(BaseState.StateType.RESULTS, 0);
		}
	}
		
	void UpdateBlades(float dTime) {
		bool roundOver = false;
		BeyBlade local = BladeManager.Instance.GetLocalBlade();
		BeyBlade remote = BladeManager.Instance.GetRemoteBlade();
		
		// Both checks run, so if both blades are dying in the same update, each side gets a win
		// recorded.
		if(local.IsDying) {
			MatchManager.Instance.RecordPlayer2Win(local.IsExploding);
			roundOver = true;
		}
		
		if(remote.IsDying) {
			MatchManager.Instance.RecordPlayer1Win(remote.IsExploding);			
			// In the tutorial a remote loss is recorded twice for player 1.
			if(tutorial) {
				MatchManager.Instance.RecordPlayer1Win(remote.IsExploding);
			}
			roundOver = true;
		}		
		
		if(roundOver) {			
			PowerUpManager.Instance.Clear();
			if(MatchManager.Instance.MatchIsOver()) {
				// Match results are recorded only once MatchManager reports the match over.
				MatchManager.Instance.RecordMatchResults();
			}
			
			// With a burst, mTime restarts at 0, and the switch comes once 3.5 of dTime has passed
			// in state 2.
			if(local.IsExploding || remote.IsExploding) {				
				mState = 2;
				mTime = 0;			
			} else {
				// With no burst to wait out, the next update moves on as it does after one.
				mState = 2;
				mTime = k_ExplodeTime;
			}
			AIBrain.Instance.PlayEndRoundScenario();
		} else {
			MatchManager.Instance.Update(dTime);	
		}
	}
}
