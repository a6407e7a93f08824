using UnityEngine;

/// <summary>
/// Scripted special move. The attacker jumps once round the rival on the radius-4 circle and, at
/// every third of the turn, breathes a fan of three green fireballs at it, one per head. The move
/// ends with the turn.
/// </summary>
public class KerbeusAttack : SpiritAttack
{
    private const float k_Dist = 4.0f;
    /// <summary>
    /// 150 jumps of 0.02 s: a 3-second turn, 2.4 degrees a jump.
    /// </summary>
    private const int k_Steps = 150;
    private const int k_Volleys = 3;
    private const float k_FanDegrees = 15.0f;
    private const float k_ShotSpeed = 4.0f;

    public KerbeusAttack()
        : base(k_Steps, 1.0f)
    {
    }

    protected override void Jump()
    {
        Vector3 pos = AroundCentre(360.0f * mStep / k_Steps, k_Dist, 0.0f);
        JumpTo(pos);

        if (mStep % (k_Steps / k_Volleys) == 0)
        {
            Vector3 dir = TowardRival(pos, k_ShotSpeed);
            for (int head = -1; head <= 1; ++head)
            {
                FireProjectile(pos, Quaternion.Euler(0.0f, head * k_FanDegrees, 0.0f) * dir, 0.05f, 0.0f,
                        ProjectileManager.EffectId.GreenFireBall, ProjectileManager.EffectId.GreenExplode);
            }
        }
    }
}
