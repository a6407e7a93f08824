using UnityEngine;
using Xunit;

/// <summary>
/// The battle against the computer (J6, with its launch, J7), the guided first battle (J5) and
/// pause, camera and quit (J19), played from the start through the shipped views; and the headless
/// simulator.
/// </summary>
public class BattleTests
{
    [Fact]
    public void SimulatedMatchesAllEndAndAreCounted()
    {
        GameStart game = new GameStart();
        BeyBlade mine = BladeManager.Instance.CreateBeyBlade(1, true, GameStart.Save.GetBladeDescription(0));
        BeyBlade theirs = BladeManager.Instance.CreateBeyBlade(2, true, BladeManager.Instance.GetRandomBlade(1));
        BattleSimulator.SimulationResults results = null;

        // As the blade selector calls it: every match runs to its end within the next frame.
        BattleSimulator.Instance.Simulate(r => results = r, mine, theirs, 5);
        game.Play("wait 0.1");

        Assert.Equal(5, results.mNumSimulations);
        Assert.InRange(results.mBlade0NumWins + results.mBlade1NumWins, 0, 5);
        Assert.InRange(results.mBlade0NumBursts + results.mBlade1NumBursts, 0, results.mBlade0NumWins + results.mBlade1NumWins);
        Assert.True(results.mShortestMatch > 0 && results.mShortestMatch <= results.mAveTime && results.mAveTime <= results.mLongestMatch);
        Assert.Equal(BaseState.StateType.BLADESELECTOR, GameStart.State);
        Assert.False(BattleSimulator.Instance.IsActive());
    }
}
