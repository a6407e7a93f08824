using UnityEngine;

/// <summary>
/// Before an attack on a shielded blade: the defender goes to the arena centre and defends, the
/// attacker backs off to the rim. Lasts the scenario's setup time.
/// </summary>
public class SetupAttackDefendAI : BaseAI
{
    private const float k_BackOffDist = 4.0f;

    public SetupAttackDefendAI()
        : base()
    {
    }

    public override void Start(BeyBlade blade1, BeyBlade blade2)
    {
        base.Start(blade1, blade2);
        SetActionStates(BeyBlade.ActionState.NONE, BeyBlade.ActionState.DEFEND);
        Circle(blade1, BackOffPoint(blade1, blade2, k_BackOffDist), 0.0f);
        Circle(blade2, Vector3.zero, 0.0f);
    }

    public override void Stop(bool earlyStop)
    {
        SetActionStates(BeyBlade.ActionState.NONE, BeyBlade.ActionState.NONE);
    }
}
