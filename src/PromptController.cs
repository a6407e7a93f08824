/*
 * A confirm-or-cancel dialog. Init fills in the headline and description and creates a fresh
 * dispatcher. Open and Close toggle the object and dispatch "open" and "close", and confirming
 * closes before dispatching EVENT_CONFIRM. Update restacks the two texts vertically every frame
 * from their current heights.
 */
using UnityEngine;
using UnityEngine.UI;

public class PromptController : MonoBehaviour {
	[SerializeField]
	private Text headlineText;
	[SerializeField]
	private Text descriptionText;

	public static string EVENT_CONFIRM = "confirm";

	public EventDispatcher dispatch;
	public bool initialized = false;

	public void Init(string headline, string description) {
		headlineText.text = headline;
		descriptionText.text = description;
		dispatch = new EventDispatcher();
		initialized = true;
	}

	public void OnCancel() {
		Close();
	}

	/// <summary>
	/// Listeners receive "close" before EVENT_CONFIRM, because Close dispatches first.
	/// </summary>
	public void OnConfirm() {
		Close();
		if(dispatch != null) {
			dispatch.DispatchEvent(EVENT_CONFIRM);
		}
	}

	public void Open() {
		gameObject.SetActive(true);
		if(dispatch != null) {
			dispatch.DispatchEvent("open");
		}
	}

	public void Close() {
		gameObject.SetActive(false);
		if(dispatch != null) {
			dispatch.DispatchEvent("close");
		}
	}

	public void Update() {
		float headlineHeight = headlineText.gameObject.GetComponent<RectTransform>().sizeDelta.y;
		float padding = 20;
		float descHeight = descriptionText.gameObject.GetComponent<RectTransform>().sizeDelta.y;
		float textHeight = headlineHeight + padding + descHeight;
		float dialogPadding = 30;
		// Example: a headline 40 high and a description 100 high give displacement 110, putting
		// the headline at y 110 and the description at y 50.
		float displacement = textHeight/2 + dialogPadding;

		headlineText.gameObject.transform.localPosition = new Vector3(0, displacement, 0);
		descriptionText.gameObject.transform.localPosition = new Vector3(0, displacement - headlineHeight - padding, 0);
	}
}
