using UnityEngine;

/// <summary>
/// The first blade chases the second, which runs round the arena centre evading. Done at the first
/// hit, or once the evader's stamina buff is gone.
/// </summary>
public class AttackEvaderAI : ChargeAttackAI
{
    private const float k_EvadeRadius = 3.0f;

    public AttackEvaderAI()
        : base(BeyBlade.ActionState.EVADE)
    {
    }

    public override void Start(BeyBlade blade1, BeyBlade blade2)
    {
        base.Start(blade1, blade2);
        Circle(blade2, Vector3.zero, k_EvadeRadius);
    }

    public override bool Update(float dTime)
    {
        return base.Update(dTime) && mBlade2.HasBuff(BaseBuff.BuffType.STAMINA);
    }
}
