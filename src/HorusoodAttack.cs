using UnityEngine;

/// <summary>
/// Scripted special move. The attacker spirals up round the rival, from the radius-4 circle on the
/// floor to 3 units up and in, dropping a blue fireball on the rival every fifth of the climb; then
/// it dives onto the rival. The move ends with the dive.
/// </summary>
public class HorusoodAttack : SpiritAttack
{
    private const float k_StartDist = 4.0f;
    private const float k_TopDist = 3.0f;
    private const float k_TopHeight = 3.0f;
    /// <summary>
    /// 100 jumps of 0.02 s climbing one turn, then 25 diving.
    /// </summary>
    private const int k_ClimbSteps = 100;
    private const int k_DiveSteps = 25;
    private const int k_Shots = 5;
    private const float k_ShotSpeed = 3.0f;

    public HorusoodAttack()
        : base(k_ClimbSteps + k_DiveSteps, 1.0f)
    {
    }

    protected override void Jump()
    {
        Vector3 pos;
        if (mStep <= k_ClimbSteps)
        {
            float t = (float)mStep / k_ClimbSteps;
            pos = AroundCentre(360.0f * t, Mathf.Lerp(k_StartDist, k_TopDist, t), k_TopHeight * t);
            if (mStep % (k_ClimbSteps / k_Shots) == 0)
            {
                Vector3 start = pos;
                start.y += ArenaManager.Instance.GetGroundYValueAtLocation(pos);
                FireProjectile(start, TowardRival(pos, k_ShotSpeed), 0.05f, 0.5f,
                        ProjectileManager.EffectId.BlueFireBall, ProjectileManager.EffectId.BlueExplode);
            }
        }
        else
        {
            Vector3 target = mBlade2.MoveComponent.Position();
            target.y = 0.0f;
            pos = Vector3.Lerp(AroundCentre(360.0f, k_TopDist, k_TopHeight), target, (float)(mStep - k_ClimbSteps) / k_DiveSteps);
        }
        JumpTo(pos);
    }
}
