using UnityEngine;

/// <summary>
/// Before an attack on an open blade: the vulnerable first blade loses its driving force and
/// wobbles, while the attacker circles it at a distance, lining up. Lasts the scenario's setup
/// time.
/// </summary>
public class SetupAttackVulnerableAI : BaseAI
{
    private const float k_CircleRadius = 3.0f;

    private readonly BeyBlade.ActionState mAttackerState;
    private readonly float mRadius;

    private CircleMovement mCircle;

    public SetupAttackVulnerableAI()
        : this(BeyBlade.ActionState.NONE, k_CircleRadius)
    {
    }

    protected SetupAttackVulnerableAI(BeyBlade.ActionState attackerState, float radius)
    {
        mAttackerState = attackerState;
        mRadius = radius;
    }

    public override void Start(BeyBlade blade1, BeyBlade blade2)
    {
        base.Start(blade1, blade2);
        SetActionStates(BeyBlade.ActionState.VULNERABLE, mAttackerState);
        blade1.MoveComponent.SetMovmement(BaseMovement.MovementType.NUMTYPES);
        blade1.MoveComponent.OverrideDrivingForce(true, 0.0f);
        mCircle = Circle(blade2, blade1.MoveComponent.Position(), mRadius);
    }

    public override bool Update(float dTime)
    {
        mCircle.SetTargetPos(mBlade1.MoveComponent.Position());
        return true;
    }

    public override void Stop(bool earlyStop)
    {
        SetActionStates(BeyBlade.ActionState.NONE, BeyBlade.ActionState.NONE);
        mBlade1.MoveComponent.OverrideDrivingForce(false, 0.0f);
    }
}
