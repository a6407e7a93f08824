/*
 * Scrolls a row of fog tiles left by scrollSpeed each frame and wraps any tile that passes one
 * tile width off the left to the back of the row. It also pulses the group's alpha on a sine wave.
 * Init tints every tile with the given color at full opacity.
 */
using UnityEngine;

using UnityEngine.UI;


public class SinglePlayerFog : MonoBehaviour 
{
	[SerializeField]
	GameObject[] fogTiles;
	public float scrollSpeed = 2.0f;
    public float alphaThreshold = 0.2f;
    public float alphaSpeed = 0.2f;
    float alphaAngle = 0f;

	public void Init( Color fogColor )
	{
		fogColor.a = 1;

		for( int i = 0; i < fogTiles.Length; i++ )
		{
			Image image = fogTiles[i].GetComponent<Image>();
            image.color = fogColor;
		}
	}

	public void Update()
	{
		for( int i = 0; i < fogTiles.Length; i++ )
		{
			GameObject goImage = fogTiles[i];
			goImage.transform.localPosition = new Vector3(
				goImage.transform.localPosition.x - scrollSpeed,
				goImage.transform.localPosition.y,
				0f
			);

			// Wrapping adds the width of the whole row, measured from the first tile. For example,
			// with three 400-wide tiles, a tile at -402 moves to 798.
			if( goImage.transform.localPosition.x < -TileWidth )
			{
				goImage.transform.localPosition = new Vector3(
					goImage.transform.localPosition.x + ( TileWidth * fogTiles.Length ),
					goImage.transform.localPosition.y,
					0f
				);
			}
		}

        // alpha
        GetComponent<CanvasGroup>().alpha = 1f - alphaThreshold + Mathf.Sin( alphaAngle ) * alphaThreshold;
        // The alpha just set swings between 1 - 2 × threshold and 1, for example 0.6 to 1 for a
        // threshold of 0.2. The angle advances per frame, not per second.
        alphaAngle += alphaSpeed;


	}

	float TileWidth
	{
		get
		{
			return fogTiles[0].GetComponent<RectTransform>().sizeDelta.x;
		}
	}
}
