/*
 * Shows the tournament menu dialog with a 0.5 second fade-in on entry and hides the dialog on
 * exit.
 */
using UnityEngine;

public class TournamentMenuState : BaseState
{
	public TournamentMenuState() : base()
	{
	}
	
	public override void Update(float dTime)
	{
	}
	
	public override void StartState(int parameter)
	{
		DialogManager.Instance.Show("TournamentMenuDialog");
		UIManager.Instance.FadeIn(true, true, 0.5f);
	}
	
	public override void EndState()
	{
		DialogManager.Instance.Hide("TournamentMenuDialog");
	}
}
