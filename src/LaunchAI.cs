using UnityEngine;

/// <summary>
/// The launch: both blades run free in the bowl on the speed of their launch, with no scripted
/// movement, for k_Duration seconds. The scenario falls back to wander once it is done.
/// </summary>
public class LaunchAI : BaseAI
{
    /// <summary>
    /// The 4 seconds the LAUNCH scenario gives its launch phase.
    /// </summary>
    private const float k_Duration = 4.0f;

    private float mTime;

    public LaunchAI()
        : base()
    {
    }

    public override void Start(BeyBlade blade1, BeyBlade blade2)
    {
        base.Start(blade1, blade2);
        mTime = 0.0f;
        SetActionStates(BeyBlade.ActionState.NONE, BeyBlade.ActionState.NONE);
        blade1.MoveComponent.SetMovmement(BaseMovement.MovementType.NUMTYPES);
        blade2.MoveComponent.SetMovmement(BaseMovement.MovementType.NUMTYPES);
    }

    public override bool Update(float dTime)
    {
        mTime += dTime;
        return mTime < k_Duration;
    }
}
