/*
 * Animates a headline banner: each frame it pulses every lightning graphic, oscillates the alpha
 * of two glows and gently scales the headline container. Start wraps each lightning graphic in a
 * LightningVFX with a random pulse speed, and Update drives them along with its own sine angles.
 * All angles advance by a fixed step per frame, so the speed follows the frame rate.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HeadlineLightningVFX : MonoBehaviour 
{
	[SerializeField]
	private GameObject glow0;
	[SerializeField]
	private GameObject glow1;
	[SerializeField]
	private GameObject[] lightningGraphics;
	[SerializeField]
	private GameObject headlineContainer;
	private float angleGlow0 = 0f;
	/// <summary>
	/// Starting the second glow one radian ahead keeps the two glows out of step.
	/// </summary>
	private float angleGlow1 = 1f;
	private float angleHeadline = 0f;
	private List<LightningVFX> lightningVFX;
	
	void Start ()
	{
		lightningVFX = new List<LightningVFX>();
		for (int i = 0; i < lightningGraphics.Length; i++)
		{
			LightningVFX lightning = new LightningVFX(lightningGraphics[i],Random.Range(0.05f,0.1f));
			lightningVFX.Add(lightning);
		}
	}

	void Update () 
	{
		for (int i = 0; i < lightningVFX.Count; i++)
		{
			lightningVFX[i].Update();
		}
		
		//BasicScaleShift on glows and headline
		glow0.GetComponent<CanvasGroup>().alpha = 0.5f + Mathf.Sin(angleGlow0)*0.1f;
		// Each glow's alpha swings between 0.4 and 0.6, and the headline scale swings between 0.95
		// and 1.05.
		glow1.GetComponent<CanvasGroup>().alpha = 0.5f + Mathf.Sin(angleGlow1)*0.1f;
		float headlineScale = 1f+ Mathf.Sin(angleHeadline)*0.05f;
		headlineContainer.transform.localScale = new Vector3(headlineScale, headlineScale, 1f);


		angleGlow0 += 0.3f;
		angleGlow1 += 0.3f;
		angleHeadline += 0.05f;
	}
}

public class LightningVFX
{
	private const float FLICKER_SPEED = 0.05f;
	private const float MAX_ALPHA = 1f;
	private const float MIN_ALPHA = 0.6f;
	private const float MAX_SCALE = 1.2f;
	private const float MIN_SCALE = 0.8f;
	
	private GameObject lightning;
	private float pulseSpeed;
	private float flickerTime;
	private float angle = 0f;
	private CanvasGroup canvasGroup;
	private float angleAlpha = 0f;
	
	public LightningVFX(GameObject lightning, float pulseSpeed)
	{
		this.lightning = lightning;
		this.pulseSpeed = pulseSpeed;
		this.canvasGroup = lightning.GetComponent<CanvasGroup>();
		// Random starting phases of 0 to 10 radians keep the lightning graphics from moving in
		// step.
		this.angle = Random.Range(0f,10f);
		this.angleAlpha = Random.Range(0f,10f);
	}
		
	public void Update ()
	{		
		// Scale Pulse
		float scaleX = 1f;
		// Only the Y scale changes, between 0.8 and 1.2, at this instance's speed. The alpha moves
		// between 0.4 and 0.8 at 0.1 radian per frame.
		float scaleY = 1f+ Mathf.Sin(angle)*0.2f;
		this.lightning.transform.localScale = new Vector3(this.lightning.transform.localScale.x, scaleY * scaleX, 1f);
		this.angle += pulseSpeed;
		
		
		//alpha shift
		this.canvasGroup.alpha = (MIN_ALPHA) + Mathf.Sin(angleAlpha)*0.2f;
		this.angleAlpha += 0.1f;
	}
	
	private void Flicker()
	{
		if (flickerTime < 0)
		{
			this.canvasGroup.alpha = Random.Range(MIN_ALPHA, MAX_ALPHA);
			flickerTime = FLICKER_SPEED;
		}
		else
		{
			flickerTime -= Time.deltaTime;
		}
	}
}
