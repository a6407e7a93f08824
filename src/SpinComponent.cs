using UnityEngine;

/// <summary>
/// How fast the blade spins, in radians per second. The spin runs down over time, more slowly the
/// more stamina the blade has; SpinTransform turns at the spin times BladeSpinSpeedMultiplier.
/// </summary>
public class SpinComponent
{
    /// <summary>
    /// The spin every launch gives (LaunchState, ScanBladeDialog); a new blade shows it on exhibit.
    /// </summary>
    public const float k_FullSpin = 50.0f;
    /// <summary>
    /// Share of the spin lost per second by a blade with no stamina; stamina s divides it by 1 + s.
    /// </summary>
    private const float k_SpinLoss = 0.01f;

    private BeyBlade mBlade;
    private float mSpin;
    private float mAngle;

    public void Intialize(BeyBlade blade)
    {
        mBlade = blade;
        mSpin = k_FullSpin;
        mAngle = 0.0f;
    }

    public void Reset()
    {
        mSpin = 0.0f;
    }

    /// <summary>
    /// The spin does not run down on exhibit.
    /// </summary>
    public void Update(float dTime)
    {
        if (mBlade.GetState() != BeyBlade.BeyBladeState.EXHIBIT)
        {
            mSpin -= mSpin * dTime * k_SpinLoss / (1.0f + mBlade.Attributes.Stamina);
        }

        mAngle = (mAngle + mSpin * GameTuningValues.Instance.BladeSpinSpeedMultiplier * Mathf.Rad2Deg * dTime) % 360.0f;
        mBlade.SpinTransform.localRotation = Quaternion.Euler(0.0f, mAngle, 0.0f);
    }

    public void SetSpin(float spin)
    {
        mSpin = spin;
    }

    public float GetSpin()
    {
        return mSpin;
    }

    /// <summary>
    /// The spin as a share of a full launch spin.
    /// </summary>
    public float GetSpinFraction()
    {
        return mSpin / k_FullSpin;
    }
}
