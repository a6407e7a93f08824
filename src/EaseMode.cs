/// <summary>
/// Which end of an animation the easing slows: the start, the end, or both.
/// </summary>
public enum EaseMode
{
    In,
    Out,
    InOut
}
