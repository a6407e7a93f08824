/*
 * Keeps the parameter as the blade slot, then shows the battle history dialog and fades the UI in.
 */
using UnityEngine;

public class BattleHistoryState : BaseState
{
  public int BladeSlot;
  public BattleHistoryState()
  {

  }

  public override void Update(float dTime)
  {

  }

  public override void StartState(int parameter)
  {
    BladeSlot = parameter;
    DialogManager.Instance.Show("BattleHistory", null);
		UIManager.Instance.FadeIn(false, true, .25f, null);
  }

  public override void EndState()
  {
  }

}
