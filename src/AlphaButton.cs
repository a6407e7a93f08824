/*
 * Dims a CanvasGroup to half opacity while pressed and restores full opacity on release.
 */
using UnityEngine;

public class AlphaButton : MonoBehaviour 
{
    [SerializeField]
    private CanvasGroup canvasGroup;

    public void OnPress()
    {
        canvasGroup.alpha = 0.5f;
    }

    public void OnRelease()
    {
        canvasGroup.alpha = 1.0f;
    }
}
