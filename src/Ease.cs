using UnityEngine;

/// <summary>
/// Easing curves for BasicTween: each gives the value at time t of a change from b by c over
/// duration d, reaching b + c at t = d.
/// </summary>
public static class Ease
{
	const float kBackOvershoot = 1.70158f;

	public static float QuartEaseIn(float t, float b, float c, float d)
	{
		return c * Mathf.Pow(t / d, 4.0f) + b;
	}

	public static float QuartEaseOut(float t, float b, float c, float d)
	{
		return c * (t / d).EaseIn(4.0f) + b;
	}

	public static float QuartEaseInOut(float t, float b, float c, float d)
	{
		t /= d / 2.0f;
		if (t < 1.0f) return c / 2.0f * t * t * t * t + b;
		t -= 2.0f;
		return -c / 2.0f * (t * t * t * t - 2.0f) + b;
	}

	public static float QuintEaseIn(float t, float b, float c, float d)
	{
		return c * Mathf.Pow(t / d, 5.0f) + b;
	}

	public static float QuintEaseOut(float t, float b, float c, float d)
	{
		return c * (t / d).EaseIn(5.0f) + b;
	}

	public static float ExpoEaseOut(float t, float b, float c, float d)
	{
		if (t >= d) return b + c;
		return c * (1.0f - Mathf.Pow(2.0f, -10.0f * t / d)) + b;
	}

	/// <summary>
	/// Overshoots the end by about 10% before settling on it.
	/// </summary>
	public static float BackEaseOut(float t, float b, float c, float d)
	{
		t = t / d - 1.0f;
		return c * (t * t * ((kBackOvershoot + 1.0f) * t + kBackOvershoot) + 1.0f) + b;
	}

	/// <summary>
	/// Hits the end value and bounces off it three times, each lower.
	/// </summary>
	public static float BounceEaseOut(float t, float b, float c, float d)
	{
		t /= d;
		if (t < 1.0f / 2.75f)
			return c * (7.5625f * t * t) + b;
		if (t < 2.0f / 2.75f)
		{
			t -= 1.5f / 2.75f;
			return c * (7.5625f * t * t + 0.75f) + b;
		}
		if (t < 2.5f / 2.75f)
		{
			t -= 2.25f / 2.75f;
			return c * (7.5625f * t * t + 0.9375f) + b;
		}
		t -= 2.625f / 2.75f;
		return c * (7.5625f * t * t + 0.984375f) + b;
	}
}
