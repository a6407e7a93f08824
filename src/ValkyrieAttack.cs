using UnityEngine;

/// <summary>
/// Scripted special move. The attacker swoops four times straight through the rival, rim to rim,
/// each dash a quarter turn on from the last, and looses a small fireball at the rival as each
/// dash begins. The move ends after the fourth dash.
/// </summary>
public class ValkyrieAttack : SpiritAttack
{
    private const float k_Dist = 4.0f;
    private const int k_Dashes = 4;
    /// <summary>
    /// 40 jumps of 0.02 s: 0.8 seconds a dash.
    /// </summary>
    private const int k_DashSteps = 40;
    private const float k_ShotSpeed = 5.0f;

    public ValkyrieAttack()
        : base(k_Dashes * k_DashSteps, 1.0f)
    {
    }

    protected override void Jump()
    {
        int step = mStep - 1;
        float t = (float)(step % k_DashSteps) / k_DashSteps;
        Vector3 from = AroundCentre(step / k_DashSteps * 90.0f, k_Dist, 0.0f);
        Vector3 pos = Vector3.Lerp(from, -from, t);
        JumpTo(pos);

        if (step % k_DashSteps == 0)
        {
            FireProjectile(pos, TowardRival(pos, k_ShotSpeed), 0.05f, 0.0f,
                    ProjectileManager.EffectId.MiniYellowFireBall, ProjectileManager.EffectId.YellowExplode);
        }
    }
}
