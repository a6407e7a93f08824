using UnityEngine;

/// <summary>
/// Places the blades at once for a charge at the centre: the rival at the arena centre, the
/// attacker on the rim on its own side. Done at once.
/// </summary>
public class SetupInstantCenterCharge : BaseAI
{
    private const float k_ChargeDist = 4.0f;

    public SetupInstantCenterCharge()
        : base()
    {
    }

    public override void Start(BeyBlade blade1, BeyBlade blade2)
    {
        base.Start(blade1, blade2);
        PlaceAt(blade1, BackOffPoint(blade1, blade2, k_ChargeDist));
        PlaceAt(blade2, Vector3.zero);
    }

    public override bool Update(float dTime)
    {
        return false;
    }
}
