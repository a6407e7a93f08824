using UnityEngine;

/// <summary>
/// Hides all children on enable and shows them once delay seconds have passed; a delay of zero or
/// less shows them immediately.
/// </summary>
public class Fuse : MonoBehaviour {

	public float delay;
	private float timer;

	// Use this for initialization
	void OnEnable () {
		timer = 0;
		for (int i = 0; i < transform.childCount; i ++) {
			transform.GetChild(i).gameObject.SetActive(delay <= 0);
		}
	}

	// Update is called once per frame
	void Update () {
		if (timer < delay) {
			timer += Time.deltaTime;
			if (timer >= delay) {
				for (int i = 0; i < transform.childCount; i ++) {
					transform.GetChild(i).gameObject.SetActive(true);
				}
			}
		}
	}
}
