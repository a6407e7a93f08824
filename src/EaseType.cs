/// <summary>
/// The curve of an animation; OverAndBack passes the end value and settles back on it.
/// </summary>
public enum EaseType
{
    Quadratic,
    Cubic,
    Exponential,
    OverAndBack
}
