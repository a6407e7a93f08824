using UnityEngine;

/// <summary>
/// Special circle attack: the first blade spirals in on the second, closing k_CloseSpeed units a
/// second, while the second holds its ground; both attack. Done at the first hit.
/// </summary>
public class CircleAttackClashAI : BaseAI
{
    private const float k_CloseSpeed = 2.0f;

    private CircleMovement mCircle;
    private float mRadius;

    public CircleAttackClashAI()
        : base()
    {
    }

    public override void Start(BeyBlade blade1, BeyBlade blade2)
    {
        base.Start(blade1, blade2);
        SetActionStates(BeyBlade.ActionState.ATTACK, BeyBlade.ActionState.ATTACK);
        Vector3 d = blade1.MoveComponent.Position() - blade2.MoveComponent.Position();
        d.y = 0.0f;
        mRadius = d.magnitude;
        mCircle = Circle(blade1, blade2.MoveComponent.Position(), mRadius);
        Circle(blade2, blade2.MoveComponent.Position(), 0.0f);
    }

    public override bool Update(float dTime)
    {
        mRadius = Mathf.Max(0.0f, mRadius - k_CloseSpeed * dTime);
        mCircle.SetRadius(mRadius);
        mCircle.SetTargetPos(mBlade2.MoveComponent.Position());
        return mHits == 0;
    }

    public override void Stop(bool earlyStop)
    {
        SetActionStates(BeyBlade.ActionState.NONE, BeyBlade.ActionState.NONE);
    }
}
