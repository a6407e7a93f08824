/*
 * Shows the scan blade dialog when this state starts and hides it when the state ends.
 */
using UnityEngine;

public class ScanState : BaseState
{
	public ScanState() : base()
	{
	}
	
	public override void StartState(int parameter)
	{
		DialogManager.Instance.Show("ScanBladeDialog");
	}
	
	public override void EndState()
	{
		DialogManager.Instance.Hide("ScanBladeDialog");
	}
}
