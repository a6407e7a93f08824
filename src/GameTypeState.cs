/*
 * On entry the screen fades out, and once it is faded the network is disconnected, the camera and
 * blades are cleared, "GameTypeDialog" is shown and the screen fades back in; leaving hides that
 * dialog.
 */
using UnityEngine;

public class GameTypeState : BaseState
{
    public GameTypeState()
    {

    }

    public override void Update(float dTime)
    {   
    }

    public override void StartState(int parameter)
    {	
		UIManager.Instance.FadeOut(true, true, 1.0f, FadeOutComplete);
    }

    public override void EndState()
    {
		DialogManager.Instance.Hide("GameTypeDialog", null);
    }
	
	private void FadeOutComplete()
	{
		NetworkConnectionManager.Instance.Disconnect();
		
		CameraManager.Instance.KillCamera();
		BladeManager.Instance.ClearBlades();
		DialogManager.Instance.Show("GameTypeDialog", null);
		
		UIManager.Instance.FadeIn(false, true, 1.0f, null);
	}
}
