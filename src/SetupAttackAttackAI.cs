using UnityEngine;

/// <summary>
/// Before a head-on duel: both blades back off to opposite sides of the arena to gain a run-up.
/// Lasts the scenario's setup time.
/// </summary>
public class SetupAttackAttackAI : BaseAI
{
    private const float k_BackOffDist = 4.0f;

    public SetupAttackAttackAI()
        : base()
    {
    }

    public override void Start(BeyBlade blade1, BeyBlade blade2)
    {
        base.Start(blade1, blade2);
        SetActionStates(BeyBlade.ActionState.NONE, BeyBlade.ActionState.NONE);
        Circle(blade1, BackOffPoint(blade1, blade2, k_BackOffDist), 0.0f);
        Circle(blade2, BackOffPoint(blade2, blade1, k_BackOffDist), 0.0f);
    }
}
