using UnityEngine;

/// <summary>
/// After the duel's hit the blades lock together, both driving at the point between them and
/// grinding; the duel's attack is over, so each contact is incidental. Lasts the scenario's
/// execute time.
/// </summary>
public class GrappleAI : BaseAI
{
    private CircleMovement mCircle1;
    private CircleMovement mCircle2;

    public GrappleAI()
        : base()
    {
    }

    public override void Start(BeyBlade blade1, BeyBlade blade2)
    {
        base.Start(blade1, blade2);
        SetActionStates(BeyBlade.ActionState.NONE, BeyBlade.ActionState.NONE);
        mCircle1 = Circle(blade1, MidPoint(), 0.0f);
        mCircle2 = Circle(blade2, MidPoint(), 0.0f);
    }

    public override bool Update(float dTime)
    {
        mCircle1.SetTargetPos(MidPoint());
        mCircle2.SetTargetPos(MidPoint());
        return true;
    }

    private Vector3 MidPoint()
    {
        return (mBlade1.MoveComponent.Position() + mBlade2.MoveComponent.Position()) * 0.5f;
    }
}
