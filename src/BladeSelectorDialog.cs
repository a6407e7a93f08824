/*
 * Sets up a match between two blades built from two customizers. Launch registers them as the
 * local blade (id 1) and the remote blade (id 2) and switches to LAUNCH. Simulate builds a fresh
 * pair, runs the tuned number of rounds, and shows the results through SimulationResults.
 */
using UnityEngine;
using UnityEngine.UI;

public class BladeSelectorDialog : DialogController
{
    public BladeCustomizer Player1;
    public BladeCustomizer Player2;
    public Text WinText;
    public Text BurstText;
    public Text MatchLength;

    public void Launch()
    {
        // Each call to BuildBlade builds a new blade, so Launch and Simulate do not share blade
        // objects.
        BladeManager.Instance.SetLocalBlade(Player1.BuildBlade(1));
        BladeManager.Instance.SetRemoteBlade(Player2.BuildBlade(2));

        GameStateManager.Instance.SwitchToState(BaseState.StateType.LAUNCH, 0);
    }

    public void Simulate()
    {
        BattleSimulator.Instance.Simulate(SimulationResults, Player1.BuildBlade(1), Player2.BuildBlade(2), GameTuningValues.Instance.SimulateRounds);
    }

    public override void Enter()
    {
        base.Enter();
        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    void SimulationResults (BattleSimulator.SimulationResults results)
    {
        WinText.text = "Win: [" + results.mBlade0NumWins + "% / " + results.mBlade1NumWins + "%]";
        // Burst rate is worked out as a share of that blade's wins, not of all rounds: 40 wins
        // with 10 by burst gives 25. Zero wins gives 0, which avoids a division by zero.
        int blade0BurstPercent = results.mBlade0NumWins > 0 ? (int)(results.mBlade0NumBursts / (float)results.mBlade0NumWins * 100) : 0;
        int blade1BurstPercent = results.mBlade1NumWins > 0 ? (int)(results.mBlade1NumBursts / (float)results.mBlade1NumWins * 100) : 0;
        BurstText.text = "Win by Burst: [" + blade0BurstPercent + "% / " + blade1BurstPercent + "%]";
        // The average time is cut down to whole seconds, not rounded: 47.9 shows as 47s.
        MatchLength.text = "Average Match Length: " + ((int)results.mAveTime) + "s";
    }
}
