/*
 * Animates a RectTransform's 3D anchored position via AnimateProperty<Vector3>, caching the
 * required RectTransform in Awake so HandleValue can write each interpolated value.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class AnimateAnchoredPosition : AnimateProperty<Vector3> 
{
    void Awake()
        { rectTransform = GetComponent<RectTransform>(); }

    protected override void HandleValue(Vector3 newValue) 
        { rectTransform.anchoredPosition3D = newValue; }

    protected override Vector3 InterpolateValue(Vector3 start, Vector3 end, float t)
        { return Interpolate(start, end, t); }
    
    private RectTransform rectTransform = null;
}
