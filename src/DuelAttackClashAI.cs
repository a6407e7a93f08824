using UnityEngine;

/// <summary>
/// Clash: both blades attack and keep driving at each other, bouncing off and coming back, until
/// they have clashed k_Clashes times.
/// </summary>
public class DuelAttackClashAI : BaseAI
{
    private const int k_Clashes = 3;

    private CircleMovement mCircle1;
    private CircleMovement mCircle2;

    public DuelAttackClashAI()
        : base()
    {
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
        return mHits < k_Clashes;
    }

    public override void Stop(bool earlyStop)
    {
        SetActionStates(BeyBlade.ActionState.NONE, BeyBlade.ActionState.NONE);
    }
}
