using UnityEngine;

/// <summary>
/// The finishing blow on a blade about to burst: the winner drives at it as in a charge, and the
/// first hit (or the end of the scenario's setup time) bursts it.
/// </summary>
public class BladeBurstAI : ChargeAttackAI
{
    public BladeBurstAI()
        : base(BeyBlade.ActionState.NONE)
    {
    }

    public override void Stop(bool earlyStop)
    {
        base.Stop(earlyStop);
        mBlade2.Explode();
    }
}
