using UnityEngine;

/// <summary>
/// Drives the blade round a target position at a radius, clockwise seen from above. The blade
/// heads for the point k_LeadAngle ahead of it at radius / cos(k_LeadAngle) from the target: on
/// the circle that is straight along it, off the circle it closes in. Radius 0 drives straight at
/// the target.
/// </summary>
public class CircleMovement : BaseMovement
{
    private const float k_LeadAngle = 30.0f;

    private Vector3 mTargetPos;
    private float mRadius;

    public void SetTargetPos(Vector3 pos)
    {
        mTargetPos = pos;
    }

    public void SetRadius(float radius)
    {
        mRadius = radius;
    }

    public override Vector3 GetDrivingDirection(Vector3 pos)
    {
        Vector3 fromTarget = pos - mTargetPos;
        fromTarget.y = 0.0f;
        if (fromTarget.sqrMagnitude < 0.000001f)
        {
            fromTarget = Vector3.forward;
        }

        Vector3 aim = mTargetPos + Quaternion.Euler(0.0f, k_LeadAngle, 0.0f) * fromTarget.normalized * (mRadius / Mathf.Cos(k_LeadAngle * Mathf.Deg2Rad));
        Vector3 dir = aim - pos;
        dir.y = 0.0f;
        return dir.normalized;
    }
}
