using UnityEngine;

/// <summary>
/// Scripted special move. The attacker walks in from the rim toward the rival, from 5 to 2 units
/// away, shouting a sound wave at it every half second. The move ends when the walk does.
/// </summary>
public class SprigganAttack : SpiritAttack
{
    private const float k_StartDist = 5.0f;
    private const float k_EndDist = 2.0f;
    /// <summary>
    /// 150 jumps of 0.02 s: a 3-second walk.
    /// </summary>
    private const int k_Steps = 150;
    private const int k_Shots = 6;
    private const float k_ShotSpeed = 4.0f;

    public SprigganAttack()
        : base(k_Steps, 1.0f)
    {
    }

    protected override void Jump()
    {
        Vector3 pos = AroundCentre(0.0f, Mathf.Lerp(k_StartDist, k_EndDist, (float)mStep / k_Steps), 0.0f);
        JumpTo(pos);

        if (mStep % (k_Steps / k_Shots) == 0)
        {
            FireProjectile(pos, TowardRival(pos, k_ShotSpeed), 0.05f, 0.0f,
                    ProjectileManager.EffectId.SoundShout, ProjectileManager.EffectId.SoundExplode);
        }
    }
}
