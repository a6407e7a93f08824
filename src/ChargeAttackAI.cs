using UnityEngine;

/// <summary>
/// The charge after the run-up: the attacker drives straight at the rival, which is caught open
/// (or in the state a derived behaviour gives it). Done at the first hit.
/// </summary>
public class ChargeAttackAI : BaseAI
{
    private readonly BeyBlade.ActionState mRivalState;

    private CircleMovement mAttack;

    public ChargeAttackAI()
        : this(BeyBlade.ActionState.VULNERABLE)
    {
    }

    protected ChargeAttackAI(BeyBlade.ActionState rivalState)
    {
        mRivalState = rivalState;
    }

    public override void Start(BeyBlade blade1, BeyBlade blade2)
    {
        base.Start(blade1, blade2);
        SetActionStates(BeyBlade.ActionState.ATTACK, mRivalState);
        mAttack = Circle(blade1, blade2.MoveComponent.Position(), 0.0f);
    }

    public override bool Update(float dTime)
    {
        mAttack.SetTargetPos(mBlade2.MoveComponent.Position());
        return mHits == 0;
    }

    public override void Stop(bool earlyStop)
    {
        SetActionStates(BeyBlade.ActionState.NONE, BeyBlade.ActionState.NONE);
    }
}
