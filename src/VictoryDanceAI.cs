using UnityEngine;

/// <summary>
/// The winner's lap of honour: the first blade circles the second, which is left to spin out.
/// Never reports done; it lasts until the round moves on.
/// </summary>
public class VictoryDanceAI : BaseAI
{
    private const float k_DanceRadius = 2.0f;

    private CircleMovement mCircle;

    public VictoryDanceAI()
        : base()
    {
    }

    public override void Start(BeyBlade blade1, BeyBlade blade2)
    {
        base.Start(blade1, blade2);
        SetActionStates(BeyBlade.ActionState.NONE, BeyBlade.ActionState.NONE);
        mCircle = Circle(blade1, blade2.MoveComponent.Position(), k_DanceRadius);
        blade2.MoveComponent.SetMovmement(BaseMovement.MovementType.NUMTYPES);
    }

    public override bool Update(float dTime)
    {
        mCircle.SetTargetPos(mBlade2.MoveComponent.Position());
        return true;
    }
}
