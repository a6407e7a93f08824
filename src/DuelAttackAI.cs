using UnityEngine;

/// <summary>
/// Head-on duel: both blades attack and drive straight at each other, bouncing off and coming back,
/// until they have clashed mClashes times; once here, so it is done at the first hit.
/// </summary>
public class DuelAttackAI : BaseAI
{
    private readonly int mClashes;

    private CircleMovement mCircle1;
    private CircleMovement mCircle2;

    public DuelAttackAI()
        : this(1)
    {
    }

    protected DuelAttackAI(int clashes)
    {
        mClashes = clashes;
    }

    public override void Start(BeyBlade blade1, BeyBlade blade2)
    {
        base.Start(blade1, blade2);
        SetActionStates(BeyBlade.ActionState.ATTACK, BeyBlade.ActionState.ATTACK);
        mCircle1 = Circle(blade1, blade2.MoveComponent.Position(), 0.0f);
        mCircle2 = Circle(blade2, blade1.MoveComponent.Position(), 0.0f);
    }

    public override bool Update(float dTime)
    {
        mCircle1.SetTargetPos(mBlade2.MoveComponent.Position());
        mCircle2.SetTargetPos(mBlade1.MoveComponent.Position());
        return mHits < mClashes;
    }

    public override void Stop(bool earlyStop)
    {
        SetActionStates(BeyBlade.ActionState.NONE, BeyBlade.ActionState.NONE);
    }
}
