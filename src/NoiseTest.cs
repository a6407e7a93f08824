/*
 * Fills a grayscale texture with fractal Brownian motion noise and shows it on this object's
 * renderer. It rebuilds the whole texture every frame, so changes to scale, octaves, power or
 * absolute value show at once.
 */
using UnityEngine;

// Just used to test the noise algorithms.
public class NoiseTest : MonoBehaviour {

	public float scale = 1.0f;
	public int octaves = 8;
	public float power = 1.0f;
	public int pixWidth;
	public int pixHeight;
	public float xOrg;
	public float yOrg;
	public bool absoluteValue;

	private Texture2D noiseTex;
	private Color[] pix;
	private Renderer rend;

	void Start() {
		rend = GetComponent<Renderer>();

		noiseTex = new Texture2D(pixWidth, pixHeight);
		pix = new Color[noiseTex.width * noiseTex.height];
		rend.material.mainTexture = noiseTex;
	}

	void CalcNoise() {
		for (float y = 0.0F; y < noiseTex.height; y++) {
			for (float x = 0.0F; x < noiseTex.width; x++) {
				float v = FractionalBrownianMotion.Sample(x, y, scale, octaves, 0.5f, 2.0f, absoluteValue, false, power);
				// Pixels are stored row by row, so on a 4-pixel-wide texture the pixel at (1, 2)
				// goes to index 2 * 4 + 1 = 9.
				pix[(int)(y * noiseTex.width + x)] = new Color(v, v, v);
			}
		}

		noiseTex.SetPixels(pix);
		noiseTex.Apply();
	}

	void Update() {
		CalcNoise();
	}
}
