/*
 * Fills this rect with a texture cropped to cover it without stretching. OnEnable finds or creates
 * a hidden RawImage child stretched over the rect, and Resize, run every frame from Update even in
 * edit mode, sets its uvRect to the centre part of the texture that matches the rect's aspect
 * ratio.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[ExecuteInEditMode]
public class BackgroundImage : MonoBehaviour
{
    public Texture texture;
    public Color color = Color.white;
    public Vector2 nativeSize;

    private RawImage rawImage;
    private RectTransform rectTransform;

    //----------------------------------------------------------------------
    private void OnEnable()
    {
        rawImage = UIExtensions.FindOrAddHidden<RawImage>( gameObject, "RawImage" );
        rawImage.rectTransform.anchorMin = new Vector2(0,0);
        rawImage.rectTransform.anchorMax = new Vector2(1,1);
        rawImage.rectTransform.anchoredPosition = new Vector2(0,0);
        rawImage.rectTransform.sizeDelta = new Vector2(0,0);

        rectTransform = GetComponent<RectTransform>();
        Resize();
    }

    //----------------------------------------------------------------------
    private void Start()
    {
        rawImage  = UIExtensions.FindHidden<RawImage>(gameObject, "RawImage");
        rectTransform = GetComponent<RectTransform>();

        Resize();
    }

    //----------------------------------------------------------------------
    private void Resize()
    {
        if(texture!=null)
        {
            // A zero nativeSize component falls back to the texture's own dimension.
            float imageRatio = nativeSize.x==0 ? texture.width : nativeSize.x;
            imageRatio /= nativeSize.y==0 ? texture.height : nativeSize.y;

            float screenRatio = rectTransform.rect.width/rectTransform.rect.height;

            if(imageRatio>screenRatio)
            {
                // For a 2:1 image in a 1:1 rect, adjust is 0.5, so uvRect shows x from 0.25 to
                // 0.75, the middle half.
                float adjust = (imageRatio-screenRatio)/imageRatio;
                rawImage.uvRect = new Rect(adjust/2, 0, 1-adjust, 1);
            }
            else
            {
                // A rect wider than the image crops the top and bottom instead, by the same rule.
                float adjust = (screenRatio-imageRatio)/screenRatio;
                rawImage.uvRect = new Rect(0, adjust/2, 1, 1-adjust);
            }
        }
    }
        

    //----------------------------------------------------------------------
    private void Update()
    {
        rawImage.texture = texture;
        rawImage.color = color;

        Resize();
    }

}
