using UnityEngine;

/// <summary>
/// Wobble of the blade, from 0 (steady) to 1. A hit adds its damage to the wobble, which settles
/// at a rate of radius / height per second, so a low, wide blade steadies sooner. The wobble tilts
/// WobbleTiltTransform while WobbleSpinTransform turns with the spin.
/// </summary>
public class StabilityComponent
{
    private const float k_MaxWobbleAngle = 15.0f;

    private BeyBlade mBlade;
    private float mWobble;
    private float mSettleRate = 1.0f;
    private float mAngle;

    public void Intialize(BeyBlade blade)
    {
        mBlade = blade;
        Reset();
    }

    public void InitializeGometryBasedValues(float radius, float height)
    {
        mSettleRate = radius / height;
    }

    public void Reset()
    {
        mWobble = 0.0f;
    }

    public void Update(float dTime)
    {
        mWobble -= mWobble * Mathf.Min(1.0f, mSettleRate * dTime);

        mAngle = (mAngle + mBlade.SpinComponent.GetSpin() * Mathf.Rad2Deg * dTime) % 360.0f;
        mBlade.WobbleSpinTransform.localRotation = Quaternion.Euler(0.0f, mAngle, 0.0f);
        mBlade.WobbleTiltTransform.localRotation = Quaternion.Euler(mWobble * k_MaxWobbleAngle, 0.0f, 0.0f);
    }

    public void HandleImpact(float damage)
    {
        mWobble = Mathf.Min(1.0f, mWobble + damage);
    }

    /// <summary>
    /// 1 for a steady blade, down to 0 at full wobble; it scales the blade's defence.
    /// </summary>
    public float GetStabilityValue()
    {
        return 1.0f - mWobble;
    }
}
