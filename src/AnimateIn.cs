/*
 * Plays an entrance animation each time the object is enabled. Update advances a counter until
 * delay plus time has passed, and ApplyCounter maps it to alpha, scale and Z rotation on whichever
 * of CanvasGroup, Image and RectTransform are present.
 */
using UnityEngine;
using UnityEngine.UI;


// can have a delay and separate fade and scale animations
// pass time to elements with a CanvasGroup
public class AnimateIn : MonoBehaviour {

	public bool fade = true;
	public bool scale;

	public float scaleStart = 0.0f;
	public float scaleEnd = 1.0f;
	public float rotation = 0.0f;
	
	public float delay = 0f;
	public float time = 0.5f;
	public float easing = 2f;

	private RectTransform rectTransform;
	private CanvasGroup canvasGroup;
	private Image image;

	private float counter = 0.0f;
	
	
	void Start () {	
		rectTransform = GetComponent<RectTransform>();
		canvasGroup = GetComponent<CanvasGroup>();
		image = GetComponent<Image>();
		ApplyCounter();
	}

	/// <summary>
	/// On re-enable this resets the visuals to the start state so the animation replays. On the
	/// first enable it runs before Start has fetched the components, so nothing changes until
	/// Start.
	/// </summary>
	void OnEnable () {
		counter = 0.0f;
		ApplyCounter();
	}
	
	void ApplyCounter () {
		float progress = Mathf.Clamp01((counter-delay)/(time));
		// Fade waits a quarter of time after the delay, then ramps linearly; with delay 0 and time
		// 0.5 it runs from 0.125 s to 0.5 s.
		float fadeProgress = Mathf.Clamp01((counter-delay-(time*0.25f))/(time*0.75f));
		
		// With easing 2, linear progress 0.5 becomes 0.75; the fade is not eased.
		progress = 1 - Mathf.Pow(1 - progress, easing);//Ease out
		
		if(fade && canvasGroup!=null) canvasGroup.alpha = fadeProgress;
		else if(fade && image!=null) image.ChangeAlpha(fadeProgress);

		if(scale && rectTransform!=null) {
			float scaleValue = scaleStart + (scaleEnd - scaleStart) * progress;
			rectTransform.localScale = new Vector3(scaleValue,scaleValue,1.0f);
		}

		if(rotation!=0.0f && rectTransform!=null) {

			rectTransform.localEulerAngles = new Vector3(0, 0, (1-progress)*rotation);
		}
	}
	
	void Update () {
		if(counter<delay+time) {
			counter += Time.deltaTime;
			ApplyCounter();
		}


	}
}
