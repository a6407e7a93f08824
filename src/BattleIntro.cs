/*
 * Plays the versus sequence before a battle. StartState shows the intro dialog, music, stadium
 * lights and both spirit cards, places the blades off to each side and fades in; FadeInComplete
 * then starts Enter, in which Update eases both blades to the centre and plays clash effects on
 * arrival. Wait zooms the camera out and, after its time, fades out to FadeOutComplete, which
 * restores the blades and switches to LAUNCH. EndState kills the effects and, if the sequence is
 * still running, runs that completion itself.
 */
using UnityEngine;

public class BattleIntro : BaseState {

	private const float k_XOffset = .235f;
	private const float k_EnterDuration = .65f;

	private const float k_ZoomWait = .5f;
	private const float k_ZoomTime = .2f;
	private const float k_WaitTime = 4.0f;

	private bool zoomed = false;

	private float mRemotePos = 2.0f;
	private float mRemoteSpeed = 3.0f;
	
	private float mPlayerZPos = 5f;
	
	private Vector3 mEnterPlayerStart;
	private Vector3 mEnterPlayerEnd;
	
	private Vector3 mEnterOpponentStart;
	private Vector3 mEnterOpponentEnd;

    SpiritVs spiritLeft;
    SpiritVs spiritRight;

    private Effect stadiumLights;
	
	private BeyBlade mLocalBlade;
	private BeyBlade mRemoteBlade;
	
	private TimingManager.Token mSlowMotionToken;

    private const float HIT_SFX_DELAY = 0.5f;

    private float hitSFXDelay;
    private bool hitSFXPlayed = false;
	
	/// <summary>
	/// Counter shared by Enter and Wait; each Update adds a fixed .02 rather than dTime, and it is
	/// reset to 0 at each phase change.
	/// </summary>
	private float mTime;
	
	IntroState mState;
	
	private enum IntroState {
		Enter,
		ShowVersus,
		Bounce,
		Wait,
		Finsihed,
	};	

	public override void Update(float dTime) {

        if (mState == IntroState.Enter) {
            // hitSFXDelay counts down by real frame time from HIT_SFX_DELAY; the first update
            // after it drops below zero plays the versus cue, and hitSFXPlayed keeps it from
            // playing again.
            if (hitSFXDelay < 0 && !hitSFXPlayed) {
                hitSFXPlayed = true;
                AudioManager.Instance.PlayCue("Audio/Cues/VS_Full", 0, true);
            }
            else {
                hitSFXDelay -= Time.deltaTime;
            }

			mTime += .02f;			
			// At .02 per update, Enter lasts about 33 updates (.65 / .02) before both blades are
			// snapped to their end points and the state moves to Wait.
			if (mTime >= k_EnterDuration) {
				mTime = k_EnterDuration;	
				
				mLocalBlade.SetPosition(mEnterPlayerEnd);
				
				mTime = 0;		
				
				EffectManager.Instance.PlayEffect(
					"VFX/Emitters/ClashSystem",
					new Vector3(0, 0.25f, 0),
					Quaternion.identity);

				EffectManager.Instance.PlayEffect(
					"VFX/Emitters/ClashSystem",
					new Vector3(0, 0.25f, 0),
					Quaternion.identity);	
			
				mLocalBlade.SetPosition(mEnterPlayerEnd);				
				mRemoteBlade.SetPosition(mEnterOpponentEnd);		
				mState = IntroState.Wait;		
			} 
			else {
				mRemoteBlade.SetPosition(
					EaseEnd(mEnterOpponentStart, mEnterOpponentEnd, mTime, k_EnterDuration)
				);
				
				mLocalBlade.SetPosition(
					EaseEnd(mEnterPlayerStart, mEnterPlayerEnd, mTime, k_EnterDuration)
				);
			}
		} // end if(mState == IntroState.Enter)
		
		if(mState == IntroState.Wait) {
			mTime += .02f;
			// The zoom starts at mTime .5 and runs for .2; raising t to 3.5 keeps early motion
			// small, e.g. mTime .6 gives t .5 and .5^3.5 ≈ .088 of the way. Once t reaches 1,
			// zoomed stays set and the camera is left at the far pose.
			if(mTime >= k_ZoomWait && !zoomed) {

				float t = Mathf.Clamp01((mTime - k_ZoomWait) / k_ZoomTime);
				if(t >= 1) {
					zoomed = true;	
				}
				t = Mathf.Pow(t, 3.5f);

				Vector3 camPos = Vector3.Lerp(
					new Vector3(0, .5f, -.8f),
					new Vector3(0, 1.4f, -1.77f),
					t
				);

				Vector3 camAt = Vector3.Lerp(
					new Vector3(0, .2f, 0),
					new Vector3(0, .2f, 1),
					t
				);							

				CameraManager.Instance.SetCamera(
					BaseCamera.CameraType.LOOKAT,
					null, null, 0, 
					camPos, 
					camAt
				);				
				
			}
			
			// Wait ends at mTime 4, about 200 updates; the spirit cards fade and the UI fade-out
			// hands control to FadeOutComplete.
			if(mTime >= k_WaitTime) {
				mTime = 0;			
				mState = IntroState.Finsihed;
                if (spiritLeft != null) {
                    spiritLeft.FadeOut(1f);
                }
                if (spiritRight != null) {
                    spiritRight.FadeOut(1f);
                }
				UIManager.Instance.FadeOut(true, true, 1, FadeOutComplete);
			} 
		}
	
	}


	public override void StartState (int parameter) {
		
        DialogManager.Instance.Show("IntroDialog", null);
        MusicManager.Instance.Play("Theme_BattleIntro", true); 
        AudioManager.Instance.PlayCue("Audio/Cues/Battle_Ambience", 0, false);

        hitSFXDelay = HIT_SFX_DELAY;
        hitSFXPlayed = false;

		zoomed = false;

		mEnterPlayerStart = new Vector3(-3f, 0, 1f);
		mEnterPlayerEnd = new Vector3(-k_XOffset, 0, 0);
		
		mEnterOpponentStart = new Vector3(3f, 0, 1f);
		mEnterOpponentEnd = new Vector3(k_XOffset, 0, 0);		
		
        mLocalBlade = BladeManager.Instance.GetLocalBlade();
        mLocalBlade.gameObject.SetActive(true);
        mLocalBlade.SetState(BeyBlade.BeyBladeState.EXHIBIT);
		mLocalBlade.SetPosition(mEnterPlayerStart);
		mLocalBlade.Attributes.SetHitPoints(.1f);		
		
        mRemoteBlade = BladeManager.Instance.GetRemoteBlade();
        mRemoteBlade.gameObject.SetActive(true);
        mRemoteBlade.SetState(BeyBlade.BeyBladeState.EXHIBIT);
		mRemoteBlade.SetPosition(mEnterOpponentStart);
		mRemoteBlade.Attributes.SetHitPoints(.1f);		

		spiritLeft = EffectManager.Instance.PlayEffect(
			Resources.Load<SpiritVs>("VFX/UI/SpiritVsLeft")) as SpiritVs;
		spiritLeft.SetId(mLocalBlade.Top.SpiritThumb);

		spiritRight = EffectManager.Instance.PlayEffect(
			Resources.Load<SpiritVs>("VFX/UI/SpiritVsRight")) as SpiritVs;
		spiritRight.SetId(mRemoteBlade.Top.SpiritThumb);
		
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.LOOKAT,
			null, null, 0, new Vector3(0, .5f, -.8f),
			new Vector3(0, .2f, 0)			
		);

		// Finsihed here keeps Update idle while the fade-in runs; FadeInComplete then moves to
		// Enter and clears mTime.
		mState = BattleIntro.IntroState.Finsihed;
        stadiumLights = EffectManager.Instance.PlayEffect("VFX/UI/StadiumLights");
        UIManager.Instance.FadeIn(true, true, 0, FadeInComplete);
	}

	public override void EndState () {
        if (stadiumLights != null) {
            stadiumLights.Kill();
        }
        if (spiritLeft != null) {
            spiritLeft.Kill();
        }
        if (spiritRight != null) {
            spiritRight.Kill();
        }        
		// If the sequence had not completed, the completion step runs now, so the blades are still
		// reset and LAUNCH is still requested.
		if (mState != IntroState.Finsihed) {
            mTime = 0;
            mState = IntroState.Finsihed;
            FadeOutComplete();
		}
		// The other player's switch to the launch can end the state during the fade-out, whose
		// callback the launch's fade then replaces, so the versus card is hidden here too.
		if (DialogManager.Instance.mActiveDialogs.ContainsKey("IntroDialog")) {
			DialogManager.Instance.Hide("IntroDialog", null);
		}
	}
	
	void FadeInComplete() {
		mState = BattleIntro.IntroState.Enter;
		mTime = 0;		
	}	
	
	void FadeOutComplete() {
		// Restores the full hit points that were lowered to .1 for display and deactivates both
		// blades before the launch state takes over.
		mLocalBlade.Attributes.SetHitPoints(1);
		mLocalBlade.SetState(BeyBlade.BeyBladeState.INACTIVE);
		mRemoteBlade.Attributes.SetHitPoints(1);
		mRemoteBlade.SetState(BeyBlade.BeyBladeState.INACTIVE);
		GameStateManager.Instance.SwitchToState(BaseState.StateType.LAUNCH, 0);

        DialogManager.Instance.Hide("IntroDialog", null);
	}

	Vector3 EaseEnd(Vector3 startVal, Vector3 endVal, float t, float duration) {
		
		// Squaring progress eases in: at half the duration, e.g. t .325 of .65, progress .5 yields
		// .25 of the distance.
		float progress = t / duration;
		return Vector3.Lerp(startVal, endVal, Mathf.Pow(progress, 2f));
	}
}
