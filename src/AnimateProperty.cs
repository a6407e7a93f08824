using UnityEngine;

/// <summary>
/// Base of the property animators: Play runs the property from start to end over duration,
/// after delay, along the curve set by easeMode and easeType.
/// </summary>
public abstract class AnimateProperty<T> : MonoBehaviour
{
    public T start;
    public T end;
    public float duration = 1.0f;
    public float delay = 0.0f;
    public EaseMode easeMode = EaseMode.Out;
    public EaseType easeType = EaseType.Quadratic;

    /// <summary>
    /// Restarts from start; the start value is held while the delay runs.
    /// </summary>
    public void Play()
    {
        mTime = -delay;
        mPlaying = true;
    }

    void Update()
    {
        if (!mPlaying)
            return;

        mTime += Time.deltaTime;
        float t = (mTime >= duration) ? 1.0f : Mathf.Clamp01(mTime / duration);
        HandleValue(InterpolateValue(start, end, t));
        if (t >= 1.0f)
            mPlaying = false;
    }

    protected abstract void HandleValue(T newValue);

    protected abstract T InterpolateValue(T start, T end, float t);

    protected float Interpolate(float start, float end, float t)
        { return start + (end - start) * Curve(t); }

    protected Vector3 Interpolate(Vector3 start, Vector3 end, float t)
        { return start + (end - start) * Curve(t); }

    /// <summary>
    /// Each type is defined by its ease-out curve; ease-in is that curve mirrored, and in-out
    /// runs ease-in over the first half and ease-out over the second.
    /// </summary>
    float Curve(float t)
    {
        switch (easeMode)
        {
            case EaseMode.In:
                return 1.0f - CurveOut(1.0f - t);
            case EaseMode.InOut:
                if (t < 0.5f)
                    return 0.5f - 0.5f * CurveOut(1.0f - 2.0f * t);
                return 0.5f + 0.5f * CurveOut(2.0f * t - 1.0f);
            default:
                return CurveOut(t);
        }
    }

    float CurveOut(float t)
    {
        switch (easeType)
        {
            case EaseType.Cubic:
                return t.EaseIn(3.0f);
            case EaseType.Exponential:
                return Ease.ExpoEaseOut(t, 0.0f, 1.0f, 1.0f);
            case EaseType.OverAndBack:
                return Ease.BackEaseOut(t, 0.0f, 1.0f, 1.0f);
            default:
                return t.EaseIn(2.0f);
        }
    }

    private float mTime = 0.0f;
    private bool mPlaying = false;
}
