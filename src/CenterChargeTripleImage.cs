using UnityEngine;

/// <summary>
/// Triple charge: the rival is held at the arena centre and the attacker charges it three times,
/// each time from the rim a third of a turn further round. Done after the third hit.
/// </summary>
public class CenterChargeTripleImage : ChargeAttackAI
{
    private const int k_Charges = 3;
    private const float k_ChargeDist = 4.0f;

    private Vector3 mStart;

    public CenterChargeTripleImage()
        : base()
    {
    }

    public override void Start(BeyBlade blade1, BeyBlade blade2)
    {
        base.Start(blade1, blade2);
        mStart = BackOffPoint(blade1, blade2, k_ChargeDist);
        Circle(blade2, Vector3.zero, 0.0f);
    }

    public override bool Update(float dTime)
    {
        base.Update(dTime);
        return mHits < k_Charges;
    }

    /// <summary>
    /// After each hit but the last the attacker reappears on the rim, 120 degrees further round.
    /// </summary>
    public override void HandleBladeCollision(Vector3 pos)
    {
        base.HandleBladeCollision(pos);
        if (mHits < k_Charges)
        {
            mStart = Quaternion.Euler(0.0f, 360.0f / k_Charges, 0.0f) * mStart;
            PlaceAt(mBlade1, mStart);
        }
    }
}
