/*
 * Recomputes a button's layout every frame. The icon and label sit side by side, centred on their
 * combined width, and the backing grows to fit them with 64 units of padding. The outline and mask
 * are sized from the backing width minus their inspector buffers.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResizeablePatternButton : MonoBehaviour {

	[SerializeField]
	private GameObject label;
	[SerializeField]
	private GameObject icon;
	[SerializeField]
	private GameObject sheen;
	[SerializeField]
	private RectTransform outlineRect;
	[SerializeField]
	private RectTransform backingRect;
	[SerializeField]
	private RectTransform maskRect;
	[SerializeField]
	private GameObject maskGraphic;
	public float maskBuffer;
	public float outlineBuffer;

	private void Update() {
		float iconWidth = icon.GetComponent<RectTransform>().sizeDelta.x;
		float labelWidth = label.GetComponent<RectTransform>().sizeDelta.x;
		float padding = 10;
		float contentWidth = iconWidth + labelWidth + padding;

		// Example: icon 30 and label 100 give content 140, the icon at x -70, the label at x -30
		// and a backing width of 204.
		icon.transform.localPosition = new Vector3(-contentWidth/2, 0, 0);
		label.transform.localPosition = new Vector3(icon.transform.localPosition.x + iconWidth + padding, 0, 0);
		float backingPadding = 64;
		backingRect.sizeDelta = new Vector2(contentWidth + backingPadding, backingRect.sizeDelta.y);
		outlineRect.sizeDelta = new Vector2(backingRect.sizeDelta.x - outlineBuffer, outlineRect.sizeDelta.y);
		maskRect.sizeDelta = new Vector2(backingRect.sizeDelta.x - maskBuffer, maskRect.sizeDelta.y);
	}
}
