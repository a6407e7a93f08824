using UnityEngine;

/// <summary>
/// The first blade attacks the shielded second one, which holds its ground defending. Done at the
/// first hit, or once the defender's shield is gone.
/// </summary>
public class AttackDefenderAI : BaseAI
{
    private CircleMovement mAttack;

    public AttackDefenderAI()
        : base()
    {
    }

    public override void Start(BeyBlade blade1, BeyBlade blade2)
    {
        base.Start(blade1, blade2);
        SetActionStates(BeyBlade.ActionState.ATTACK, BeyBlade.ActionState.DEFEND);
        mAttack = Circle(blade1, blade2.MoveComponent.Position(), 0.0f);
        Circle(blade2, blade2.MoveComponent.Position(), 0.0f);
    }

    public override bool Update(float dTime)
    {
        mAttack.SetTargetPos(mBlade2.MoveComponent.Position());
        return mHits == 0 && mBlade2.HasBuff(BaseBuff.BuffType.SHIELD);
    }

    public override void Stop(bool earlyStop)
    {
        SetActionStates(BeyBlade.ActionState.NONE, BeyBlade.ActionState.NONE);
    }
}
