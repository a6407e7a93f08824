/*
 * Shows a spirit thumbnail inside a border sprite and can fade both to black over a set time.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpiritVs : Effect
{
    public SpriteRenderer spiritImage;
    private SpriteRenderer border;
    private float fadeTime;
    private float fadeProgress;
    
    public void SetId(string spiritId)
    {
        Image spirit = Resources.Load<Image>("UI/SpiritThumbs/" + spiritId);
        spiritImage.sprite = spirit == null ? null : spirit.sprite;
    }

    public override void Initialize()
    {
        fadeTime = 0;
        fadeProgress = 0;
        border = GetComponent<SpriteRenderer>();
        SetAlpha(1);
        base.Initialize();
    }

    public void FadeOut(float time)
    {
        fadeTime = time;
    }

    private void SetAlpha(float value)
    {
        // The three-argument Color keeps alpha at 1, so this darkens RGB rather than making the
        // sprites transparent.
        border.color = new Color(value, value, value);
        spiritImage.color = new Color(value, value, value);
    }

    protected override void OnUpdate()
    {
        if(fadeTime > 0 && fadeProgress < fadeTime)
        {
            fadeProgress += Time.deltaTime;
            // For example, FadeOut(2) after 0.5 s gives 0.75; updates stop once progress reaches
            // fadeTime.
            SetAlpha(1 - Mathf.Clamp01(fadeProgress / fadeTime));
        }
    }
}
