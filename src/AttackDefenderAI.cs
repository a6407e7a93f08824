using UnityEngine;

/// <summary>
/// The first blade attacks the shielded second one, which holds its ground defending. Done at the
/// first hit, or once the defender's shield is gone.
/// </summary>
public class AttackDefenderAI : ChargeAttackAI
{
    public AttackDefenderAI()
        : base(BeyBlade.ActionState.DEFEND)
    {
    }

    public override void Start(BeyBlade blade1, BeyBlade blade2)
    {
        base.Start(blade1, blade2);
        Circle(blade2, blade2.MoveComponent.Position(), 0.0f);
    }

    public override bool Update(float dTime)
    {
        return base.Update(dTime) && mBlade2.HasBuff(BaseBuff.BuffType.SHIELD);
    }
}
