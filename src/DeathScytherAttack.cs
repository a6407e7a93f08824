using UnityEngine;

/// <summary>
/// Scripted special move. The attacker sweeps twice round the rival at touching distance, slashing
/// it at every contact; each hit knocks the rival away. The move ends after the second sweep.
/// </summary>
public class DeathScytherAttack : SpiritAttack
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

    private float mRadius;

    public DeathScytherAttack()
        : base(k_Sweeps * k_SweepSteps, k_SlashForce)
    {
    }

    public override void Start(BeyBlade blade1, BeyBlade blade2)
    {
        base.Start(blade1, blade2);
        // A little inside the sum of the collision radii, so the sweep cuts into the rival.
        mRadius = (blade1.Attributes.CollisionRadius + blade2.Attributes.CollisionRadius) * 0.9f;
    }

    protected override void Jump()
    {
        Vector3 pos = mBlade2.MoveComponent.Position() + AroundCentre(360.0f * mStep / k_SweepSteps, mRadius, 0.0f);
        pos.y = 0.0f;
        JumpTo(pos);
    }
}
