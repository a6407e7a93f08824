/*
 * Easing curves for t in 0..1, plus helpers that change the alpha of colours and UI images.
 */
using UnityEngine;
using UnityEngine.UI;

public static class EasingFunctions
{
	public static float QuadraticEaseInOut(float t)
	{
		// Example: t 0.25 gives 0.125 and t 0.75 gives 0.875.
		t *= 2.0f;
		if (t < 1.0f)return 0.5f * t * t;
		t = t - 1.0f;
		return -0.5f * (t * (t - 2.0f) - 1.0f);
	}

	// Cubic
	public static float CubicEaseInOut(float t)
	{
		t *= 2.0f;
		if (t < 1.0f)return 0.5f * t * t * t;
		t = t - 2.0f;
		return 0.5f * (t * t * t + 2.0f);
	}

    public static float EaseIn(this float t, float power = 2)
    {
		// Example: t 0.5 with power 2 gives 0.75.
		return 1 - Mathf.Pow(1-t, power);
    }

	public static Color ChangeAlpha(this Color c, float alpha)
	{
		return new Color(c.r, c.g, c.b, alpha);
	}

	public static void ChangeAlpha(this Image image, float alpha)
	{
		image.color = image.color.ChangeAlpha(alpha);
	}
}
