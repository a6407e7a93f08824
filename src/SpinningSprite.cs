/*
 * Rotates this object about its z axis by speed degrees every frame, so the spin rate follows the
 * frame rate.
 */
using UnityEngine;

public class SpinningSprite : MonoBehaviour {
	
	[SerializeField]
	private float speed = 5f;
	
	private void Update() {
		gameObject.transform.localEulerAngles = new Vector3(0, 0, gameObject.transform.localEulerAngles.z + speed);
	}
}
