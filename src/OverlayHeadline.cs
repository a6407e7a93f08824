/*
 * Animates a headline overlay in. Init sets the upper-cased text and hides it, and Open starts a
 * scale tween and a fade tween that share the same start delay. Update applies both tweens each
 * frame while open. The headline text becomes fully visible as soon as the scale tween has
 * started, while the energy particles group follows the fade tween. Close stops the per-frame
 * updates and detaches the completion listener.
 */
using UnityEngine;
using UnityEngine.UI;

public class OverlayHeadline : MonoBehaviour {
	[SerializeField]
	private Text headline;
	[SerializeField]
	private GameObject energyParticles;
	[SerializeField]
	private Image energyGlow;

	private RectTransform headlineRect;
	private BasicTween scaleTween;
	private BasicTween fadeTween;
	private bool _open;
	private bool _openComplete = false;

	public void Init(string headlineText) {
		headline.text = headlineText.ToUpper();
		headlineRect = headline.GetComponent<RectTransform>();
		headline.GetComponent<CanvasGroup>().alpha = 0;
	}

	public void Open(float fuse) {
		// Both tweens share the 0.35 s duration and the fuse delay, so the headline scales from
		// 0.1 to 1 while the particles fade from 0 to 1 in step. Their start values are applied
		// here so nothing shows at full size before the first Update.
		scaleTween = new BasicTween(0.1f, 1f, 0.35f, new EaseFuntion(Ease.ExpoEaseOut), fuse);
		headlineRect.transform.localScale = new Vector3(scaleTween.value, scaleTween.value, 1);
		headline.GetComponent<CanvasGroup>().alpha = 0;

		fadeTween = new BasicTween(0, 1f, 0.35f, new EaseFuntion(Ease.ExpoEaseOut), fuse);
		energyParticles.GetComponent<CanvasGroup>().alpha = fadeTween.value;
		fadeTween.AddEventListener("complete", OnOpenComplete);

		_open = true;
	}

	public void Close() {
		if(fadeTween != null) {
			fadeTween.RemoveEventListener("complete", OnOpenComplete);
		}
		_open = false;
		_openComplete = false;
	}

	public void SetEnergyColor(Color color) {
		if(energyGlow != null) {
			energyGlow.color = color;
		}
	}

	private void Update() {
		if(_open) {
			float scale = scaleTween.Update();
			headlineRect.transform.localScale = new Vector3(scale, scale, 1);

			float fadeValue = fadeTween.Update();
			energyParticles.GetComponent<CanvasGroup>().alpha = fadeValue;
			// The headline alpha jumps straight to 1 rather than fading, once scaleTween reports
			// it has started.
			if(scaleTween.HasStarted) {
				headline.GetComponent<CanvasGroup>().alpha = 1;
			}
		}
	}

	private void OnOpenComplete() {
		fadeTween.RemoveEventListener("complete", OnOpenComplete);
		_openComplete = true;
	}
}
