using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle AI: scenarios run their setup, then their execute behaviour until it is done, and
/// spirit moves play out inside a running match.
/// </summary>
public class AITests
{
    /// <summary>
    /// Loads the scene as the start does, then puts two launched blades into a running match (the
    /// AI starts on its launch scenario), as LaunchState does after the launch.
    /// </summary>
    private static void StartMatch(out BeyBlade local, out BeyBlade remote)
    {
        PlayerLoop.Reset();
        // The effect pool and the time tokens outlive a scene in these singletons: an earlier
        // test's pool holds destroyed effects, and a token it left would slow this match.
        typeof(EffectManager).GetField("s_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(TimingManager).GetField("s_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "AITests", Path.GetRandomFileName());
        Directory.CreateDirectory(Application.persistentDataPath);
        new GameObject("GameTuningValues").AddComponent<GameTuningValues>();
        new GameObject("Main").AddComponent<Main>();
        PlayerLoop.Step();
        // The game seeds its random numbers from the clock; the match is played on a fixed seed.
        Random.seed = 0;

        local = BladeManager.Instance.CreateBeyBlade(0, true, BladeManager.Instance.GetRandomBlade(1));
        remote = BladeManager.Instance.CreateBeyBlade(1, true, BladeManager.Instance.GetRandomBlade(1));
        BladeManager.Instance.SetLocalBlade(local);
        BladeManager.Instance.SetRemoteBlade(remote);
        local.SetState(BeyBlade.BeyBladeState.ACTIVE);
        remote.SetState(BeyBlade.BeyBladeState.ACTIVE);
        local.MoveComponent.Launch(new Vector3(0f, 1f, -3f), Vector3.right, 50f);
        remote.MoveComponent.Launch(new Vector3(0f, 1f, 3f), Vector3.left, 50f);
        AIBrain.Instance.StartMatch();
        PlayerLoop.Wait(1f);
    }

    /// <summary>
    /// Steps frames until the condition holds or the seconds run out; returns the seconds taken.
    /// </summary>
    private static float WaitUntil(System.Func<bool> done, float seconds)
    {
        float t = 0f;
        while (!done() && t < seconds)
        {
            PlayerLoop.Step();
            t += Time.unscaledDeltaTime;
        }
        return t;
    }

    [Fact]
    public void ScenarioRunsSetupThenExecuteAndEndsWhenExecuteIsDone()
    {
        BeyBlade local, remote;
        StartMatch(out local, out remote);

        // ATTACKATTACK: the blades back off for 2 s, then duel until their first hit.
        AIBrain.Instance.RunAIScenario(AIScenario.AIScenarioType.ATTACKATTACK, local, remote);
        PlayerLoop.Wait(1f);
        Assert.Equal(BeyBlade.ActionState.NONE, local.ActiveActionState);
        Assert.Equal(BeyBlade.ActionState.NONE, remote.ActiveActionState);

        PlayerLoop.Wait(1.5f);
        Assert.Equal(BeyBlade.ActionState.ATTACK, local.ActiveActionState);
        Assert.Equal(BeyBlade.ActionState.ATTACK, remote.ActiveActionState);

        // The duel reports done at the hit, long before its 1000-second limit, and the match goes
        // back to wandering.
        WaitUntil(() => local.ActiveActionState != BeyBlade.ActionState.ATTACK, 15f);
        Assert.NotEqual(BeyBlade.ActionState.ATTACK, local.ActiveActionState);
        Assert.NotEqual(BeyBlade.ActionState.ATTACK, remote.ActiveActionState);
    }

    [Theory]
    [InlineData(AIScenario.AIScenarioType.KERBEUS)]
    [InlineData(AIScenario.AIScenarioType.RAGNARUK)]
    [InlineData(AIScenario.AIScenarioType.VALKYRIE)]
    [InlineData(AIScenario.AIScenarioType.SPRIGGAN)]
    [InlineData(AIScenario.AIScenarioType.DEATHSCYTHER)]
    [InlineData(AIScenario.AIScenarioType.WYVERN)]
    [InlineData(AIScenario.AIScenarioType.HORUSOOD)]
    [InlineData(AIScenario.AIScenarioType.NEPTUNE)]
    [InlineData(AIScenario.AIScenarioType.ODIN)]
    [InlineData(AIScenario.AIScenarioType.UNICORN)]
    public void SpiritMoveMovesTheAttackerAndEndsWithBothBladesInPlay(AIScenario.AIScenarioType move)
    {
        BeyBlade local, remote;
        StartMatch(out local, out remote);

        // The spirit button's message; the ability starts its scenario, here set to the move.
        local.GetSpiritAbility().Scenario = move;
        NetworkMessageManager.Instance.SendMessage(NetworkMessageIds.ACTIVATE_ABILITY_MESSAGE_ID,
                new ActivateAbilityMessage(local.Id, (int)ActivateAbilityMessage.ABILITYTYPE.SPIRIT), true);
        Assert.True(local.IsSpiritActive());
        Vector3 start = local.MoveComponent.Position();
        PlayerLoop.Step();
        Assert.Equal(BeyBlade.ActionState.ATTACK, local.ActiveActionState);
        Assert.Equal(BeyBlade.ActionState.VULNERABLE, remote.ActiveActionState);

        float moved = 0f;
        WaitUntil(() =>
        {
            moved = Mathf.Max(moved, Vector3.Distance(start, local.MoveComponent.Position()));
            return !local.IsSpiritActive();
        }, 10f);

        Assert.True(moved > 1f, "the attacker moved " + moved);
        Assert.False(local.IsSpiritActive());
        Assert.Equal(BeyBlade.BeyBladeState.ACTIVE, local.GetState());
        Assert.Equal(BeyBlade.BeyBladeState.ACTIVE, remote.GetState());
        // The move hits the rival.
        Assert.True(remote.Attributes.GetHitPoints() < BladeAttributes.k_healthCap);
    }
}
