using UnityEngine;

/// <summary>
/// Before a chase: the evader starts running round the arena centre, the attacker backs off.
/// Lasts the scenario's setup time.
/// </summary>
public class SetupAttackEvadeAI : BaseAI
{
    private const float k_BackOffDist = 4.0f;
    private const float k_EvadeRadius = 3.0f;

    public SetupAttackEvadeAI()
        : base()
    {
    }

    public override void Start(BeyBlade blade1, BeyBlade blade2)
    {
        base.Start(blade1, blade2);
        SetActionStates(BeyBlade.ActionState.NONE, BeyBlade.ActionState.EVADE);
        Circle(blade1, BackOffPoint(blade1, blade2, k_BackOffDist), 0.0f);
        Circle(blade2, Vector3.zero, k_EvadeRadius);
    }

    public override void Stop(bool earlyStop)
    {
        SetActionStates(BeyBlade.ActionState.NONE, BeyBlade.ActionState.NONE);
    }
}
