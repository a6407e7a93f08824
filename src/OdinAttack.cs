using UnityEngine;

/// <summary>
/// Scripted special move. The attacker jumps half a turn round the rival on the radius-4 circle,
/// raising a slow tornado that crawls along the floor at the rival every 45 degrees, five in all.
/// The move ends with the half turn.
/// </summary>
public class OdinAttack : SpiritAttack
{
    private const float k_Dist = 4.0f;
    /// <summary>
    /// 100 jumps of 0.02 s: 2 seconds for the half turn.
    /// </summary>
    private const int k_Steps = 100;
    private const int k_TornadoSteps = 25;
    private const float k_TornadoSpeed = 3.0f;

    public OdinAttack()
        : base(k_Steps + 1, 1.0f)
    {
    }

    protected override void Jump()
    {
        int step = mStep - 1;
        Vector3 pos = AroundCentre(180.0f * step / k_Steps, k_Dist, 0.0f);
        JumpTo(pos);

        if (step % k_TornadoSteps == 0)
        {
            // A tornado has no hit effect of its own.
            FireProjectile(pos, TowardRival(pos, k_TornadoSpeed), 0.1f, 0.0f,
                    ProjectileManager.EffectId.Tornado, ProjectileManager.EffectId.NumEffectIds);
        }
    }
}
