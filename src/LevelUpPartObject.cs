using UnityEngine;

/// <summary>
/// Placement of a part model on the level-up screen: how high it sits and how far it is tilted
/// towards the camera.
/// </summary>
public class LevelUpPartObject : MonoBehaviour
{
	public float offsetY = 0f;
	public float tilt = 20f;
}
