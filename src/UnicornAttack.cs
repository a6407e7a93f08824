using UnityEngine;

/// <summary>
/// Scripted special move. The attacker gallops half a turn round the rim to gather speed, then
/// charges straight through the rival to the far rim; the hit throws the rival hard. The move ends
/// with the charge.
/// </summary>
public class UnicornAttack : BaseAI
{
    private const float k_Dist = 5.0f;
    /// <summary>
    /// 75 jumps of 0.02 s round the rim, then 50 for the charge.
    /// </summary>
    private const int k_RunSteps = 75;
    private const int k_ChargeSteps = 50;
    /// <summary>
    /// Knock of the charge, three times WyvernAttack's push.
    /// </summary>
    private const float k_ChargeForce = 3.0f;

    private int mStep;

    public UnicornAttack()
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
            Vector3 pos;
            if (mStep <= k_RunSteps)
            {
                pos = AroundCentre(180.0f * mStep / k_RunSteps, k_Dist, 0.0f);
            }
            else
            {
                Vector3 from = AroundCentre(180.0f, k_Dist, 0.0f);
                pos = Vector3.Lerp(from, -from, (float)(mStep - k_RunSteps) / k_ChargeSteps);
            }
            JumpTo(mBlade1, pos);
        }
        return mStep < k_RunSteps + k_ChargeSteps;
    }

    public override bool ProximitySlowMotionActive()
    {
        return false;
    }

    public override void HandleBladeCollision(Vector3 pos)
    {
        PushAway(mBlade2, pos, k_ChargeForce);
    }
}
