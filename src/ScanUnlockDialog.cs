/*
 * Shows an unlock screen whose Continue button sends the game back to the blade selection state.
 */
using UnityEngine;

public class ScanUnlockDialog : DialogController
{
	public override void Enter ()
	{
		base.Enter ();

		Entered ();
	}

	public override void Exit (bool terminate)
	{
		base.Exit (terminate);

		Exited ();
	}

	public void Continue ()
	{
        GameStateManager.Instance.SwitchToState(BaseState.StateType.CHOOSEBLADE, -1);
	}
}
