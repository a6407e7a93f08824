using UnityEngine;

/// <summary>
/// Scripted special move. The attacker gallops half a turn round the rim to gather speed, then
/// charges straight through the rival to the far rim; the hit throws the rival hard. The move ends
/// with the charge.
/// </summary>
public class UnicornAttack : SpiritAttack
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

    public UnicornAttack()
        : base(k_RunSteps + k_ChargeSteps, k_ChargeForce)
    {
    }

    protected override void Jump()
    {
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
        JumpTo(pos);
    }
}
