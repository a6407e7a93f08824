using UnityEngine;

/// <summary>
/// The first blade is open to attack (AIBrain passes the vulnerable blade first): it stays without
/// driving force, as in the setup, while the second blade drives straight at it. Done at the first
/// hit.
/// </summary>
public class AttackVulnerableAI : SetupAttackVulnerableAI
{
    public AttackVulnerableAI()
        : base(BeyBlade.ActionState.ATTACK, 0.0f)
    {
    }

    public override bool Update(float dTime)
    {
        base.Update(dTime);
        return mHits == 0;
    }
}
