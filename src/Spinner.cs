/*
 * Rotates this UI element about z at RotationsPerSecond scaled by the local blade's hit points, so
 * 0.5 hit points spins at half speed. It stops turning whenever there is no local blade.
 */
using UnityEngine;

public class Spinner : MonoBehaviour

{
    public float RotationsPerSecond = 1.0f;

    RectTransform transform;

    void Start()
    {
        transform = GetComponent<RectTransform>();
    }

    private float currentRotation = 0f;
    void Update()
    {
        BeyBlade blade = BladeManager.Instance.GetLocalBlade();
        if (blade != null)
        {
            float hitPoints = blade.Attributes.GetHitPoints();
            float spin = this.RotationsPerSecond * Time.deltaTime * 360f * hitPoints;
            currentRotation = (currentRotation + spin) % 360f;
            transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, currentRotation));
        }
    }
}
