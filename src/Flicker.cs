/*
 * Drives the alpha of an Image and/or CanvasGroup on the same GameObject with fractional Brownian
 * motion noise, sampled along accumulated time.
 */
using UnityEngine;
using UnityEngine.UI;

public class Flicker : MonoBehaviour
{
    public float Seed;
    public float MinValue = 0.25f;
    public float MaxValue = 1.0f;
    public float Scale = 1f;
    public int Octaves = 16;
    public float Power = 2f;
    public bool AbsoluteValue = true;
    public bool Invert = true;
    public float TransitionTime = 1f;

    private float progress;
    private float totalTime;
    private Image image;
    private CanvasGroup canvasGroup;

    private void Start()
    {
        // Looked up once, so components added later are not picked up.
        this.image = GetComponent<Image>();
        this.canvasGroup = this.GetComponent<CanvasGroup>();
    }

    void Update()
    {
        float minValue = MinValue;
        float maxValue = MaxValue;
        totalTime += Time.deltaTime;
        if (image != null || canvasGroup != null)
        {
            float fbm = FractionalBrownianMotion.Sample(totalTime, Seed, Scale, Octaves, 0.5f, 2f, AbsoluteValue, Invert, Power);
            float delta = maxValue - minValue;
            // The noise sample maps linearly onto MinValue..MaxValue; with the defaults, fbm 0.5
            // gives 0.25 + 0.5 * 0.75 = 0.625.
            float value = minValue + fbm * delta;
            if (image != null)
            {
                Color imageColor = image.color;
                // Only alpha changes; the image's RGB is kept.
                image.color = new Color(imageColor.r, imageColor.g, imageColor.b, value);
            }
            if (canvasGroup != null)
            {
                canvasGroup.alpha = value;
            }
        }
    }

    public void In()
    {
        this.progress = 0f;
    }
}
