/*
 * Animates a round button. Each frame the inner ring turns at about -120 degrees per second and
 * the core image's alpha pulses on a sine wave. After Delay seconds, the whole button grows from
 * the eased start scale and fades in over ANIMATION_TIME while the outer ring turns from -180 to 0
 * degrees. OnEnable restarts this intro by resetting the timer and the alpha, but not the pulse.
 */
using UnityEngine;
using UnityEngine.UI;

public class CircleButton : MonoBehaviour {
	float INNER_ROTATION = -0.333f;
	float PULSE_SPEED = 0.6666f;
	float PULSE_VARIANCE = 0.15f;
	float ANIMATION_TIME = 0.333f;

	float timer;
	float pulse;

	CanvasGroup alphaController;
	RectTransform rectTransform;

	public Image Core;
	public RectTransform Dots;
	public RectTransform InnerRing;
	public RectTransform OuterRing;

	public float Delay;

	void OnEnable() {
		timer = 0;
		alphaController = GetComponent<CanvasGroup>();
		rectTransform = GetComponent<RectTransform>();
		alphaController.alpha = 0;
	}

	void Update () {
		InnerRing.localEulerAngles = new Vector3(0, 0, ((InnerRing.localEulerAngles.z + Time.deltaTime*INNER_ROTATION*360)%360));
		// The pulse moves 0.6666 cycles per second, so the core alpha runs between 0.7 and 1.0
		// about every 1.5 seconds.
		pulse = (pulse + Time.deltaTime * PULSE_SPEED) % 1;
		EasingFunctions.ChangeAlpha(Core, 1 - PULSE_VARIANCE + PULSE_VARIANCE * Mathf.Sin(2*Mathf.PI*pulse));

		// Once timer passes Delay plus ANIMATION_TIME this block stops. The last frame clamps
		// animTimer to 1, so the final scale, alpha and ring angle stay put.
		if(timer < Delay+ANIMATION_TIME) {
			timer += Time.deltaTime;
			float animTimer = Mathf.Clamp01((timer - Delay) / (ANIMATION_TIME));
			float scale = EasingFunctions.EaseIn(animTimer, 2);
			rectTransform.localScale = new Vector3(scale, scale, 1);
			alphaController.alpha = EasingFunctions.EaseIn(animTimer, 2);
			OuterRing.localEulerAngles = new Vector3(0, 0, -180 + 180 * EasingFunctions.EaseIn(animTimer, 1.5f));
		}
	}
}
