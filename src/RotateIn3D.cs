/*
 * Rotates the object from fromRotation to toRotation, starting after delay seconds and lasting
 * time seconds, with progress raised to the easing power. Each enable restarts the rotation from
 * the start.
 */
using UnityEngine;

public class RotateIn3D : MonoBehaviour {
	public float delay = 0;
	float counter = 0;
	public Vector3 fromRotation = new Vector3(0.0f, 0.0f, 0.0f);
	public Vector3 toRotation = new Vector3(0.0f, 0.0f, 0.0f);
	
	public float time = 0.5f;
	public float easing = 2;
	// Use this for initialization
	void Start () {
		ApplyCounter();
	}
	void OnEnable() {
		counter = 0;
		ApplyCounter();
	}
	void ApplyCounter() {
		float p = Mathf.Clamp01((counter - delay) / time);
		
		// For example, halfway through (p = 0.5) with easing 2 the rotation is a quarter of the
		// way.
		p = Mathf.Pow(p, easing);
        transform.localEulerAngles = Vector3.Lerp(fromRotation, toRotation, p);
	}
	// Update is called once per frame
	void Update () {
		if(counter < delay + time) {
			counter += Time.deltaTime;
			
			ApplyCounter();
		}
	}
}
