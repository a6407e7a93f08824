using UnityEngine;

/// <summary>
/// Scripted special move. The attacker jumps half a turn round the rival on the radius-4 circle,
/// raising a slow tornado that crawls along the floor at the rival every 45 degrees, five in all.
/// The move ends with the half turn.
/// </summary>
public class OdinAttack : BaseAI
{
    private const float k_Dist = 4.0f;
    /// <summary>
    /// 100 jumps of 0.02 s: 2 seconds for the half turn.
    /// </summary>
    private const int k_Steps = 100;
    private const int k_TornadoSteps = 25;
    private const float k_TornadoSpeed = 3.0f;

    private int mStep;

    public OdinAttack()
        : base()
    {
    }

    public override void Start(BeyBlade blade1, BeyBlade blade2)
    {
        StartSpiritAttack(blade1, blade2);
        mStep = 0;
    }

    public override void Stop(bool earlyStop)
    {
        StopSpiritAttack();
    }

    public override bool Update(float dTime)
    {
        if (NextJump(dTime))
        {
            Vector3 pos = AroundCentre(180.0f * mStep / k_Steps, k_Dist, 0.0f);
            JumpTo(mBlade1, pos);

            if (mStep % k_TornadoSteps == 0)
            {
                // A tornado has no hit effect of its own.
                FireProjectile(pos, TowardRival(pos, k_TornadoSpeed), 0.1f, 0.0f,
                        ProjectileManager.EffectId.Tornado, ProjectileManager.EffectId.NumEffectIds);
            }
            ++mStep;
        }
        return mStep <= k_Steps;
    }

    public override bool ProximitySlowMotionActive()
    {
        return false;
    }

    public override void HandleBladeCollision(Vector3 pos)
    {
        PushAway(mBlade2, pos, 1.0f);
    }
}
