/*
 * Opens an overlay panel with three staggered tweens: a background tint to 0.8 alpha, a fade-in of
 * the two edge pieces after 0.1 s, and, after 0.2 s, a widening of the panel from zero to its full
 * width. Update applies all three each frame only until the width tween fires its completion
 * event, and after that leaves the visuals as they are. Close deactivates the object, clears both
 * flags and detaches that listener.
 */
using UnityEngine;
using UnityEngine.UI;

public class OverlayPanelController : MonoBehaviour {
	[SerializeField]
	private RectTransform panelRect;
	[SerializeField]
	private GameObject leftEdge;
	[SerializeField]
	private GameObject rightEdge;
	[SerializeField]
	private GameObject tint;

	private BasicTween tintTween;
	private BasicTween edgeFadeTween;
	private BasicTween maskTween;
	private bool _open;
	private bool _openComplete = false;
	private Vector2 nativeSize = new Vector2(855, 1150);

	public void Open() {
		gameObject.SetActive(true);
		
		tintTween = new BasicTween(0, 0.8f, 0.5f, new EaseFuntion(Ease.QuartEaseOut));
		edgeFadeTween = new BasicTween(0, 1f, 0.5f, new EaseFuntion(Ease.QuartEaseOut), 0.1f);

		// The full width keeps the 855 by 1150 proportions at this object's current height. For
		// example, height 575 gives a factor of 0.5 and a target width of 427.5.
		float scalingFactor = GetComponent<RectTransform>().rect.height / nativeSize.y;
		float panelWidth = nativeSize.x * scalingFactor;
		maskTween = new BasicTween(0, panelWidth, 0.35f, new EaseFuntion(Ease.QuartEaseInOut), 0.2f);
		// Completion of this tween, ending at 0.55 s, is what sets _openComplete and stops the
		// Update loop.
		maskTween.AddEventListener("complete", onOpenComplete);

		tint.GetComponent<CanvasGroup>().alpha = tintTween.value;
		leftEdge.GetComponent<CanvasGroup>().alpha = edgeFadeTween.value;
		rightEdge.GetComponent<CanvasGroup>().alpha = edgeFadeTween.value;
		panelRect.sizeDelta = new Vector2(maskTween.value, panelRect.sizeDelta.y);
		_open = true;
		_openComplete = false;
	}

	public void Close() {
		gameObject.SetActive(false);
		_open = false;
		_openComplete = false;
		if(maskTween != null) {
			maskTween.RemoveEventListener("complete", onOpenComplete);
		}
	}

	public void Update() {
		if(_open && !_openComplete) {
			float tintValue = tintTween.Update();
			tint.GetComponent<CanvasGroup>().alpha = tintValue;

			float edgeFadeValue = edgeFadeTween.Update();
			leftEdge.GetComponent<CanvasGroup>().alpha = edgeFadeValue;
			rightEdge.GetComponent<CanvasGroup>().alpha = edgeFadeValue;
			
			float maskValue = maskTween.Update();
			panelRect.sizeDelta = new Vector2(maskValue, panelRect.sizeDelta.y);

			// The edges are placed at plus and minus half the current width, so they track the
			// panel's borders as it widens.
			leftEdge.transform.localPosition = new Vector3(-maskValue/2, leftEdge.transform.localPosition.y, 0);
			rightEdge.transform.localPosition = new Vector3(maskValue/2, rightEdge.transform.localPosition.y, 0);
		}
	}

	private void onOpenComplete() {
		maskTween.RemoveEventListener("complete", onOpenComplete);
		_openComplete = true;
	}
}
