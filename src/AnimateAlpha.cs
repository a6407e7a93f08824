/*
 * Fades a CanvasGroup through AnimateProperty<float>, defaulting to a 0-to-1 fade in.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class AnimateAlpha : AnimateProperty<float> 
{
    public AnimateAlpha()
    {
        start = 0.0f;
        end = 1.0f;
    }

    /// <summary>
    /// HandleValue writes through this cached CanvasGroup, which RequireComponent guarantees
    /// exists.
    /// </summary>
    void Awake()
        { canvasGroup = GetComponent<CanvasGroup>(); }

    protected override void HandleValue(float newValue) 
        { canvasGroup.alpha = newValue; }

    protected override float InterpolateValue(float start, float end, float t)
        { return Interpolate(start, end, t); }
    
    private CanvasGroup canvasGroup = null;
}
