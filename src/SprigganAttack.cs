using UnityEngine;

/// <summary>
/// Scripted special move. The attacker walks in from the rim toward the rival, from 5 to 2 units
/// away, shouting a sound wave at it every half second. The move ends when the walk does.
/// </summary>
public class SprigganAttack : BaseAI
{
    private const float k_StartDist = 5.0f;
    private const float k_EndDist = 2.0f;
    /// <summary>
    /// 150 jumps of 0.02 s: a 3-second walk.
    /// </summary>
    private const int k_Steps = 150;
    private const int k_Shots = 6;
    private const float k_ShotSpeed = 4.0f;

    private int mStep;

    public SprigganAttack()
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
            ++mStep;
            Vector3 pos = AroundCentre(0.0f, Mathf.Lerp(k_StartDist, k_EndDist, (float)mStep / k_Steps), 0.0f);
            JumpTo(mBlade1, pos);

            if (mStep % (k_Steps / k_Shots) == 0)
            {
                FireProjectile(pos, TowardRival(pos, k_ShotSpeed), 0.05f, 0.0f,
                        ProjectileManager.EffectId.SoundShout, ProjectileManager.EffectId.SoundExplode);
            }
        }
        return mStep < k_Steps;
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
