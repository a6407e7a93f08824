using UnityEngine;

/// <summary>
/// Scripted special move. The attacker sways to and fro along the rim, 30 degrees either side of
/// its start, throwing a water ball at the rival every 0.3 seconds. The move ends after one and a
/// half sways.
/// </summary>
public class NeptuneAttack : SpiritAttack
{
    private const float k_Dist = 4.0f;
    private const float k_SwayDegrees = 30.0f;
    /// <summary>
    /// 150 jumps of 0.02 s: three seconds, one sway every two.
    /// </summary>
    private const int k_Steps = 150;
    private const int k_SwaySteps = 100;
    private const int k_Shots = 10;
    private const float k_ShotSpeed = 4.0f;

    public NeptuneAttack()
        : base(k_Steps, 1.0f)
    {
    }

    protected override void Jump()
    {
        float degrees = Mathf.Sin(2.0f * Mathf.PI * mStep / k_SwaySteps) * k_SwayDegrees;
        Vector3 pos = AroundCentre(degrees, k_Dist, 0.0f);
        JumpTo(pos);

        if (mStep % (k_Steps / k_Shots) == 0)
        {
            FireProjectile(pos, TowardRival(pos, k_ShotSpeed), 0.05f, 0.0f,
                    ProjectileManager.EffectId.WaterBall, ProjectileManager.EffectId.WaterExplode);
        }
    }
}
