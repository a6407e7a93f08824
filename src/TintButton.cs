/*
 * Tints a button and makes it fully opaque while pressed, then restores the color and alpha
 * captured at Start when released.
 */
using UnityEngine;
using UnityEngine.UI;

public class TintButton : MonoBehaviour {
	[SerializeField]
	private Image buttonImage;
	[SerializeField]
	private Color tintColor;
	[SerializeField]
	private CanvasGroup canvasGroup;
	
	private float nativeAlpha;
	private Color nativeColor;
	
	private void Start() {
		nativeColor = buttonImage.color;
		nativeAlpha = canvasGroup.alpha;
	}
	
	public void OnPress() {
		buttonImage.color = tintColor;
		canvasGroup.alpha = 1.0f;
	}
	
	public void OnRelease() {
		buttonImage.color = nativeColor;
		canvasGroup.alpha = nativeAlpha;
	}
}
