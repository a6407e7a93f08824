/*
 * On entry it swaps the scan tutorial dialog for the unlock dialog and plays the round intro
 * theme; on exit it hides the dialog and returns to the general theme.
 */
using UnityEngine;

public class ScanUnlockState : BaseState
{
	public ScanUnlockState() : base()
	{
	}
	
	public override void StartState(int parameter)
	{
		DialogManager.Instance.Hide("ScanTutorialDialog");
		DialogManager.Instance.Show("ScanUnlockDialog");
		MusicManager.Instance.Play("Theme_BattleRoundIntro", true);
	}
	
	public override void EndState()
	{
		DialogManager.Instance.Hide("ScanUnlockDialog");
		MusicManager.Instance.Play("Theme_General", true);
	}
}
