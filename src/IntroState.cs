/*
 * Entry starts the theme and ambience, then either fades out to set up the arena and show the
 * "Intro" dialog, or shows the dialog directly if that setup has already run.
 */
using UnityEngine;

public class IntroState : BaseState
{
	/// <summary>
	/// Set at the end of FadeOutComplete and cleared by EndState, so each entry after leaving the
	/// state repeats the fade and arena setup.
	/// </summary>
	private bool isFadedOut = false;

    public IntroState()
    {

    }

    public override void Update(float dTime)
    {   
    }

    public override void StartState(int parameter)
    {	
		MusicManager.Instance.Play("Theme_General", true);
		AudioManager.Instance.PlayCue("Audio/Cues/Start_Ambience", 0, false);
		if(!isFadedOut)
			UIManager.Instance.FadeOut(true, true, 0.5f, FadeOutComplete);
		else
		{
			DialogManager.Instance.Show("Intro", null);
		}
    }

    public override void EndState()
    {
		isFadedOut = false;
		AudioManager.Instance.StopCue("Audio/Cues/Start_Ambience");
    }
	
	private void FadeOutComplete()
	{
        DialogManager.Instance.Show("Intro", null);
		// A negative saved arena leaves ArenaManager's current arena unchanged.
		if( PlayerSaveDataManager.Instance.CurrentArena >= 0 )
			ArenaManager.Instance.SetCurrentArena(PlayerSaveDataManager.Instance.CurrentArena);
		
		ArenaManager.Instance.ShowArena(true);
		ArenaManager.Instance.PlayIntroAnim(1f);
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.FLYBY, ArenaManager.Instance.ArenaRoot.transform, null, 0f, new Vector3(.01f, 22, 12), new Vector3(.01f, 22f, 12));
		UIManager.Instance.FadeIn(true, true, 0.5f, null);
		isFadedOut = true;
	}
}
