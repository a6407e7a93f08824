/*
 * Moves the object from fromPosition to toPosition over time seconds after delay, restarting
 * whenever it is enabled. Progress is raised to the easing power, so a value of 2 starts slowly
 * and ends fast.
 */
using UnityEngine;

public class SlideIn3D : MonoBehaviour {

	public float delay;
	float counter;

	public Vector3 fromPosition = new Vector3(0.0f, 0.0f, 0.0f);
	public Vector3 toPosition = new Vector3(0.0f, 0.0f, 0.0f);

	public float time = 0.5f;
	public float easing = 2.0f;

	void Start()
	{
		ApplyCounter();
	}

	void OnEnable()
	{
		counter = 0;
		ApplyCounter();
	}

	void ApplyCounter()
	{
		float progress = Mathf.Clamp01((counter-delay) / time);
		progress = Mathf.Pow(progress, easing);

		transform.localPosition = Vector3.Lerp(fromPosition, toPosition, progress);
	}
	
	void Update () 
	{
		if(counter < delay + time)
		{
			counter += Time.deltaTime;
			ApplyCounter();
		}
	}
}
