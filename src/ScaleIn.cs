/*
 * Scales a RectTransform evenly in x and y from scaleStart to scaleEnd, in a straight line over
 * time seconds after delay. Each enable restarts it.
 */
using UnityEngine;

public class ScaleIn : MonoBehaviour {
	RectTransform rectTransform;
	
	public float scaleStart = 0;
	public float scaleEnd = 1;
	
	public float delay = 0;
	float counter = 0;

	
	public float time = 0.5f;
	public float easing = 2;
	// Use this for initialization
	void Start () {
		rectTransform = GetComponent<RectTransform>();
		ApplyCounter();
	}
	void OnEnable() {
		counter = 0;
		ApplyCounter();
	}
	void ApplyCounter() {
		float p = Mathf.Clamp01((counter - delay) / time);
		
		// On the first enable OnEnable runs before Start sets rectTransform, so that call does
		// nothing and Start applies the first scale.
		if (rectTransform != null) {
			// For example, from 0 to 1 at p = 0.4 the scale is 0.4.
			float scale = scaleStart + (scaleEnd - scaleStart) * p;
			rectTransform.localScale = new Vector3(scale, scale, 1);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(counter < delay + time) {
			counter += Time.deltaTime;
			
			ApplyCounter();
		}
	}
}
