using UnityEngine;

/// <summary>
/// The first blade is open to attack (AIBrain passes the vulnerable blade first): it stays without
/// driving force while the second blade drives at it. Done at the first hit.
/// </summary>
public class AttackVulnerableAI : BaseAI
{
    private CircleMovement mAttack;

    public AttackVulnerableAI()
        : base()
    {
    }

    public override void Start(BeyBlade blade1, BeyBlade blade2)
    {
        base.Start(blade1, blade2);
        SetActionStates(BeyBlade.ActionState.VULNERABLE, BeyBlade.ActionState.ATTACK);
        blade1.MoveComponent.SetMovmement(BaseMovement.MovementType.NUMTYPES);
        blade1.MoveComponent.OverrideDrivingForce(true, 0.0f);
        mAttack = Circle(blade2, blade1.MoveComponent.Position(), 0.0f);
    }

    public override bool Update(float dTime)
    {
        mAttack.SetTargetPos(mBlade1.MoveComponent.Position());
        return mHits == 0;
    }

    public override void Stop(bool earlyStop)
    {
        SetActionStates(BeyBlade.ActionState.NONE, BeyBlade.ActionState.NONE);
        mBlade1.MoveComponent.OverrideDrivingForce(false, 0.0f);
    }
}
