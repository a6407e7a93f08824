using UnityEngine;

/// <summary>
/// Fire-and-forget animations on a game object. Each uses the object's animator component for
/// that property, adding it the first time, so a new call replaces one still running. A missing
/// from starts at the current value; startTime is the delay before the animation starts.
/// </summary>
public static class AnimationExtensions {

	public static void FadeIn(this GameObject gameObject, float duration, EaseMode easeMode, EaseType easeType = EaseType.Quadratic, float startTime = 0) {
		gameObject.AnimateAlphaTo(1.0f, duration, easeMode, easeType, null, startTime);
	}

	public static void FadeOut(this GameObject gameObject, float duration, EaseMode easeMode, EaseType easeType = EaseType.Quadratic, float startTime = 0) {
		gameObject.AnimateAlphaTo(0.0f, duration, easeMode, easeType, null, startTime);
	}

	/// <summary>
	/// Fades the object's CanvasGroup, adding one if it has none.
	/// </summary>
	public static void AnimateAlphaTo(this GameObject gameObject, float to, float duration, EaseMode easeMode, EaseType easeType = EaseType.Quadratic, float? from = null, float startTime = 0) {
		AnimateAlpha animator = GetAnimator<AnimateAlpha>(gameObject);
		Play(animator, from ?? gameObject.GetComponent<CanvasGroup>().alpha, to, duration, easeMode, easeType, startTime);
	}

	/// <summary>
	/// Moves the object in its parent's space.
	/// </summary>
	public static void AnimatePositionTo(this GameObject gameObject, Vector3 to, float duration, EaseMode easeMode, EaseType easeType = EaseType.Quadratic, Vector3? from = null, float startTime = 0) {
		AnimatePosition animator = GetAnimator<AnimatePosition>(gameObject);
		Play(animator, from ?? gameObject.transform.localPosition, to, duration, easeMode, easeType, startTime);
	}

	public static void AnimateScaleTo(this GameObject gameObject, Vector3 to, float duration, EaseMode easeMode, EaseType easeType = EaseType.Quadratic, Vector3? from = null, float startTime = 0) {
		AnimateScale animator = GetAnimator<AnimateScale>(gameObject);
		Play(animator, from ?? gameObject.transform.localScale, to, duration, easeMode, easeType, startTime);
	}

	/// <summary>
	/// Moves a UI element by its anchored position.
	/// </summary>
	public static void AnimateUIPositionTo(this GameObject gameObject, Vector2 to, float duration, EaseMode easeMode, EaseType easeType = EaseType.Quadratic, Vector2? from = null, float startTime = 0) {
		AnimateAnchoredPosition animator = GetAnimator<AnimateAnchoredPosition>(gameObject);
		Vector2 start = from ?? gameObject.GetComponent<RectTransform>().anchoredPosition;
		Play(animator, (Vector3)start, (Vector3)to, duration, easeMode, easeType, startTime);
	}

	static T GetAnimator<T>(GameObject gameObject) where T : Component {
		T animator = gameObject.GetComponent<T>();
		if (animator == null) {
			animator = gameObject.AddComponent<T>();
		}
		return animator;
	}

	static void Play<T>(AnimateProperty<T> animator, T from, T to, float duration, EaseMode easeMode, EaseType easeType, float startTime) {
		animator.start = from;
		animator.end = to;
		animator.duration = duration;
		animator.easeMode = easeMode;
		animator.easeType = easeType;
		animator.delay = startTime;
		animator.Play();
	}
}
