/*
 * Keeps a 3D blade preview, created from a resource in Awake, placed over this UI rect and scaled
 * to fit it every frame. Update finds the rect's center in world space. For screen-space-overlay
 * canvases it turns that pixel position into units of the UI camera's orthographic view; otherwise
 * it uses the world point as it is. The preview follows this component's enable, disable and
 * destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class BladeDisplay : MonoBehaviour {
	RectTransform rectTransform;
	BladePreview preview;
	CanvasScaler scaler;
	Canvas canvas;

	void Awake() {
		rectTransform = GetComponent<RectTransform>();
		preview = Instantiate<BladePreview>(Resources.Load<BladePreview> ("BladeParts/BeyBladePreview"));
	}

	void Start() {
		scaler = GetComponentInParent<CanvasScaler>();
		canvas = GetComponentInParent<Canvas>();
	}

	void Update() {
		Vector2 screenSize = new Vector2(Screen.width, Screen.height);
		Vector2 referenceResolution = (scaler == null) ? screenSize : scaler.referenceResolution;

		float cameraSize = UIManager.Instance.UICamera.orthographicSize * 2;
		Vector2 pivot = rectTransform.pivot;
		Vector2 unScaled = rectTransform.rect.size;
		Vector2 size = new Vector2(rectTransform.localScale.x * unScaled.x, rectTransform.localScale.y * unScaled.y);

		Vector2 center = rectTransform.TransformPoint(new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y));

		if(canvas.renderMode == RenderMode.ScreenSpaceOverlay) {
			// Example: on a 1920x1080 screen with a center at (1440, 540) and cameraSize 10, the
			// offset is ((480, 0) / 1080) * 10, giving a local position of about (4.44, 0).
			Vector2 actual = ((center - screenSize/2) / screenSize.y) * cameraSize;
			preview.transform.localPosition = new Vector3(actual.x, actual.y, 10);
		} else {
			Vector2 actual = center;
			preview.transform.localPosition = new Vector3(actual.x, actual.y, 10);
		}

		float screenHeight = 0.525f;
		// The smaller rect side, as a fraction of the reference height, times the camera's view
		// height; both sides are divided by the reference height, not its width.
		float planeToScreen = Mathf.Min(size.x / referenceResolution.y, size.y / referenceResolution.y) * cameraSize;
		float scale = planeToScreen / screenHeight;

		preview.transform.localScale = new Vector3(scale, scale, scale);
	}

	void OnDisable() {
		if(preview != null) preview.gameObject.SetActive(false);
	}

	void OnEnable() {
		preview.gameObject.SetActive(true);
	}

	void OnDestroy() {
		if(preview != null) Destroy(preview.gameObject);
	}

	public void Load(BladeLayer layerPrefab, BladeDisk diskPrefab, BladeDriver driverPrefab) {
		preview.Load(layerPrefab, diskPrefab, driverPrefab);
		// The zero scale only lasts until the next Update, which works out the scale again.
		preview.transform.localScale = new Vector3(0, 0, 0);
	}
}
