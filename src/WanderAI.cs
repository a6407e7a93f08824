using UnityEngine;

/// <summary>
/// The default between encounters: both blades circle the arena centre, each on a radius drawn
/// again every k_RetargetTime seconds, so their paths cross now and then. It never reports done;
/// AIBrain replaces it when it wants another scenario.
/// </summary>
public class WanderAI : BaseAI
{
    private const float k_RetargetTime = 2.0f;
    private const float k_MinRadius = 1.0f;
    private const float k_MaxRadius = 4.0f;

    private CircleMovement mCircle1;
    private CircleMovement mCircle2;
    private float mTime;

    public WanderAI()
        : base()
    {
    }

    public override void Start(BeyBlade blade1, BeyBlade blade2)
    {
        base.Start(blade1, blade2);
        SetActionStates(BeyBlade.ActionState.NONE, BeyBlade.ActionState.NONE);
        mCircle1 = Circle(blade1, Vector3.zero, RandomRadius());
        mCircle2 = Circle(blade2, Vector3.zero, RandomRadius());
        mTime = 0.0f;
    }

    public override bool Update(float dTime)
    {
        mTime += dTime;
        if (mTime >= k_RetargetTime)
        {
            mTime -= k_RetargetTime;
            mCircle1.SetRadius(RandomRadius());
            mCircle2.SetRadius(RandomRadius());
        }
        return true;
    }

    /// <summary>
    /// Drawn from the networked table, so every peer wanders alike.
    /// </summary>
    private float RandomRadius()
    {
        return Mathf.Lerp(k_MinRadius, k_MaxRadius, NetworkedRandom.Instance.Value());
    }
}
