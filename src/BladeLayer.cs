/*
 * Top-part data: a crest texture, a primary colour and five UI colours (all white by default), a
 * spirit ability name, a thumbnail name and SweetSpot.
 */
using UnityEngine;
using UnityEngine.UI;

public class BladeLayer : BladePart
{

	public Texture2D CrestTexture;
	
	public Color PrimaryColor = Color.white;
	public Color UIColor1 = Color.white;
	public Color UIColor2 = Color.white;
	public Color UIColor3 = Color.white;
	public Color UIColor4 = Color.white;
	public Color UIColor5 = Color.white;

    public string SpiritAbilityName;
    public string SpiritThumb;
    public float SweetSpot = 0.25f;

    public BladeLayer()
    {        
    }

   
}
