using UnityEngine;

/// <summary>
/// The first blade chases the second, which runs round the arena centre evading. Done at the first
/// hit, or once the evader's stamina buff is gone.
/// </summary>
public class AttackEvaderAI : BaseAI
{
    private const float k_EvadeRadius = 3.0f;

    private CircleMovement mAttack;

    public AttackEvaderAI()
        : base()
    {
    }

    public override void Start(BeyBlade blade1, BeyBlade blade2)
    {
        base.Start(blade1, blade2);
        SetActionStates(BeyBlade.ActionState.ATTACK, BeyBlade.ActionState.EVADE);
        mAttack = Circle(blade1, blade2.MoveComponent.Position(), 0.0f);
        Circle(blade2, Vector3.zero, k_EvadeRadius);
    }

    public override bool Update(float dTime)
    {
        mAttack.SetTargetPos(mBlade2.MoveComponent.Position());
        return mHits == 0 && mBlade2.HasBuff(BaseBuff.BuffType.STAMINA);
    }

    public override void Stop(bool earlyStop)
    {
        SetActionStates(BeyBlade.ActionState.NONE, BeyBlade.ActionState.NONE);
    }
}
