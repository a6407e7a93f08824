/*
 * On entry it starts a new match, stops the AI, clears blades, hides the arena, aims a look-at
 * camera, shows the blade selector dialog and fades in; EndState hides that dialog again.
 */
using UnityEngine;

public class BladeSelectorState : BaseState
{
	public BladeSelectorState()
	{
	}

	public override void StartState(int parameter)
    {
        MatchManager.Instance.NewMatch();
        AIBrain.Instance.StopMatch();
        BladeManager.Instance.ClearBlades();
        ArenaManager.Instance.ShowArena(false);
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.LOOKAT, null, null, 0.0f, new Vector3(0.0f, -50.0f, -1.25f), Vector3.zero);
        DialogManager.Instance.Show("BladeSelectorDialog");
        UIManager.Instance.FadeIn(true, true, 1.0f, null);
	}
	
	public override void EndState()
    {
		DialogManager.Instance.Hide("BladeSelectorDialog");
	}
}
