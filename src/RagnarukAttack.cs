using UnityEngine;

/// <summary>
/// Scripted special move. The attacker jumps once round the rival on the radius-3 circle, hurling
/// a yellow fireball high over it every 36 degrees; the fireballs fall onto the rival. The move
/// ends with the turn.
/// </summary>
public class RagnarukAttack : SpiritAttack
{
    private const float k_Dist = 3.0f;
    /// <summary>
    /// 200 jumps of 0.02 s: a 4-second turn.
    /// </summary>
    private const int k_Steps = 200;
    private const int k_Shots = 10;
    private const float k_ShotSpeed = 2.0f;
    private const float k_ShotRise = 4.0f;

    public RagnarukAttack()
        : base(k_Steps, 1.0f)
    {
    }

    protected override void Jump()
    {
        Vector3 pos = AroundCentre(360.0f * mStep / k_Steps, k_Dist, 0.0f);
        JumpTo(pos);

        if (mStep % (k_Steps / k_Shots) == 0)
        {
            // Thrown up and over; gravity brings it down on the rival.
            Vector3 vel = TowardRival(pos, k_ShotSpeed) + Vector3.up * k_ShotRise;
            FireProjectile(pos, vel, 0.05f, 1.0f,
                    ProjectileManager.EffectId.YellowFireBall, ProjectileManager.EffectId.YellowExplode);
        }
    }
}
