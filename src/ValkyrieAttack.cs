using UnityEngine;

/// <summary>
/// Scripted special move. The attacker swoops four times straight through the rival, rim to rim,
/// each dash a quarter turn on from the last, and looses a small fireball at the rival as each
/// dash begins. The move ends after the fourth dash.
/// </summary>
public class ValkyrieAttack : BaseAI
{
    private const float k_Dist = 4.0f;
    private const int k_Dashes = 4;
    /// <summary>
    /// 40 jumps of 0.02 s: 0.8 seconds a dash.
    /// </summary>
    private const int k_DashSteps = 40;
    private const float k_ShotSpeed = 5.0f;

    private int mStep;

    public ValkyrieAttack()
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
            int dash = mStep / k_DashSteps;
            float t = (float)(mStep % k_DashSteps) / k_DashSteps;
            Vector3 from = AroundCentre(dash * 90.0f, k_Dist, 0.0f);
            Vector3 pos = Vector3.Lerp(from, -from, t);
            JumpTo(mBlade1, pos);

            if (mStep % k_DashSteps == 0)
            {
                FireProjectile(pos, TowardRival(pos, k_ShotSpeed), 0.05f, 0.0f,
                        ProjectileManager.EffectId.MiniYellowFireBall, ProjectileManager.EffectId.YellowExplode);
            }
            ++mStep;
        }
        return mStep < k_Dashes * k_DashSteps;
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
