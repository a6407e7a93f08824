/// <summary>
/// An easing curve: the value at time t of a change from b by c over duration d.
/// </summary>
public delegate float EaseFuntion(float t, float b, float c, float d);
