using UnityEngine;

/// <summary>
/// The finishing blow on a blade about to burst: the winner drives at it, and the first hit (or
/// the end of the scenario's setup time) bursts it.
/// </summary>
public class BladeBurstAI : BaseAI
{
    private CircleMovement mAttack;

    public BladeBurstAI()
        : base()
    {
    }

    public override void Start(BeyBlade blade1, BeyBlade blade2)
    {
        base.Start(blade1, blade2);
        SetActionStates(BeyBlade.ActionState.ATTACK, BeyBlade.ActionState.NONE);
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
        mBlade2.Explode();
    }
}
