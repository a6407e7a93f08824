using UnityEngine;

/// <summary>
/// Only holds a reference to switchPanel.
/// </summary>
public class SettingPanel : MonoBehaviour {
    public GameObject switchPanel;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
