using UnityEngine;

/// <summary>
/// Tilt of the blade into its direction of travel. It grows as the spin runs down, up to
/// k_MaxLean with no spin left, and a dying blade topples over to k_FallenLean.
/// </summary>
public class LeanComponent
{
    private const float k_MaxLean = 20.0f;
    private const float k_FallenLean = 80.0f;
    /// <summary>
    /// Degrees per second the lean moves towards its target.
    /// </summary>
    private const float k_LeanSpeed = 60.0f;

    private BeyBlade mBlade;
    private float mLean;
    private Vector3 mLeanAxis;

    public void Initialize(BeyBlade blade)
    {
        mBlade = blade;
        Reset();
    }

    public void Reset()
    {
        mLean = 0.0f;
        mLeanAxis = Vector3.right;
        mBlade.TiltTransform.localRotation = Quaternion.identity;
    }

    public void Update(float dTime)
    {
        float target = mBlade.IsDying ? k_FallenLean : k_MaxLean * (1.0f - mBlade.SpinComponent.GetSpinFraction());
        mLean = Mathf.MoveTowards(mLean, target, k_LeanSpeed * dTime);

        Vector3 velocity = mBlade.MoveComponent.GetEffectVelocity();
        if (velocity.sqrMagnitude > 0.0001f)
        {
            mLeanAxis = Vector3.Cross(Vector3.up, velocity.normalized);
        }
        mBlade.TiltTransform.localRotation = Quaternion.AngleAxis(mLean, mLeanAxis);
    }
}
