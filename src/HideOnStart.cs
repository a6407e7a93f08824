using UnityEngine;

/// <summary>
/// Lets a panel be set up active in the editor but start hidden at runtime.
/// </summary>
public class HideOnStart : MonoBehaviour {

	// Use this for initialization
	void Start () {
        gameObject.SetActive(false);
	}
}
