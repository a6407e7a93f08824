using UnityEngine;

/// <summary>
/// Scales a transform in local space.
/// </summary>
public class AnimateScale : AnimateProperty<Vector3>
{
    protected override void HandleValue(Vector3 newValue)
        { transform.localScale = newValue; }

    protected override Vector3 InterpolateValue(Vector3 start, Vector3 end, float t)
        { return Interpolate(start, end, t); }
}
