/*
 * Game mode menu. Each button switches GameStateManager to one state with argument 0 and then
 * hides this dialog by its registered name, "GameTypeDialog". Single player goes to CHOOSEBLADE,
 * simulation to BLADESELECTOR, scan to SCAN, history to BATTLE_HISTORY and store to RESULTS. The
 * lifecycle overrides add nothing beyond reporting entry and exit.
 */
using UnityEngine;

public class GameTypeDialog : DialogController {

	public GameTypeDialog ()
	{
	}

	public override bool Initialize (string name)
	{
		base.Initialize (name);
		return true;
	}

	public override void Terminate ()
	{
		base.Terminate ();
	}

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

	public void SinglePlayerButtonPressed()
	{
		// The state switch comes before the hide; every button in this dialog keeps that same
		// order.
		GameStateManager.Instance.SwitchToState( BaseState.StateType.CHOOSEBLADE, 0 );
		DialogManager.Instance.Hide("GameTypeDialog");
	}
	
    public void SimulationButtonPressed()
    {
        GameStateManager.Instance.SwitchToState(BaseState.StateType.BLADESELECTOR, 0);
        DialogManager.Instance.Hide("GameTypeDialog");
    }

    public void ScanCodePressed()
    {
        GameStateManager.Instance.SwitchToState(BaseState.StateType.SCAN, 0);
        DialogManager.Instance.Hide("GameTypeDialog");
    }

    public void BattleHistoryPressed()
    {
        GameStateManager.Instance.SwitchToState(BaseState.StateType.BATTLE_HISTORY, 0);
        DialogManager.Instance.Hide("GameTypeDialog");
    }


    public void StorePressed()
    {
        GameStateManager.Instance.SwitchToState(BaseState.StateType.RESULTS, 0);
        DialogManager.Instance.Hide("GameTypeDialog");
    }
}
