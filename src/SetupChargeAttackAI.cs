using UnityEngine;

/// <summary>
/// Before a charge: the attacker runs round the rim to build up speed while the rival goes to the
/// arena centre. Lasts the scenario's setup time.
/// </summary>
public class SetupChargeAttackAI : BaseAI
{
    private const float k_RunRadius = 4.0f;

    public SetupChargeAttackAI()
        : base()
    {
    }

    public override void Start(BeyBlade blade1, BeyBlade blade2)
    {
        base.Start(blade1, blade2);
        SetActionStates(BeyBlade.ActionState.NONE, BeyBlade.ActionState.NONE);
        Circle(blade1, Vector3.zero, k_RunRadius);
        Circle(blade2, Vector3.zero, 0.0f);
    }
}
