using UnityEngine;

/// <summary>
/// Scripted special move. The attacker sweeps twice round the rival at touching distance, slashing
/// it at every contact; each hit knocks the rival away. The move ends after the second sweep.
/// </summary>
public class DeathScytherAttack : BaseAI
{
    private const int k_Sweeps = 2;
    /// <summary>
    /// 100 jumps of 0.02 s: 2 seconds a sweep.
    /// </summary>
    private const int k_SweepSteps = 100;
    /// <summary>
    /// Knock of one slash, twice WyvernAttack's push.
    /// </summary>
    private const float k_SlashForce = 2.0f;

    private int mStep;
    private float mRadius;

    public DeathScytherAttack()
        : base()
    {
    }

    public override void Start(BeyBlade blade1, BeyBlade blade2)
    {
        StartSpiritAttack(blade1, blade2);
        mStep = 0;
        // A little inside the sum of the collision radii, so the sweep cuts into the rival.
        mRadius = ((float)blade1.Attributes.CollisionRadius + (float)blade2.Attributes.CollisionRadius) * 0.9f;
    }

    public override void Stop(bool earlyStop)
    {
        StopSpiritAttack();
    }

    public override bool Update(float dTime)
    {
        if (NextJump(dTime))
        {
            ++mStep;
            Vector3 pos = mBlade2.MoveComponent.Position() + AroundCentre(360.0f * mStep / k_SweepSteps, mRadius, 0.0f);
            pos.y = 0.0f;
            JumpTo(mBlade1, pos);
        }
        return mStep < k_Sweeps * k_SweepSteps;
    }

    public override bool ProximitySlowMotionActive()
    {
        return false;
    }

    public override void HandleBladeCollision(Vector3 pos)
    {
        PushAway(mBlade2, pos, k_SlashForce);
    }
}
