/*
 * Loads the weekly tournament from TournamentManager into its panel on Enter. Back only switches
 * the game state to blade selection, without hiding the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class TournamentMenuDialog : DialogController
{
	public TournamentPanel weeklyTournament;

	public override void Enter()
	{
		base.Enter();

		weeklyTournament.LoadTournament(TournamentManager.Instance.GetWeeklyTournament());

		Entered();
	}

	public void Back()
	{
		GameStateManager.Instance.SwitchToState(BaseState.StateType.CHOOSEBLADE, -1);
	}
	
	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		
		Exited();
	}
}
