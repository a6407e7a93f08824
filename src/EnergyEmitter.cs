/*
 * Drives two UIEmitter components that send particle images out to the left and right from a
 * horizontal line through this RectTransform. Start adds one emitter for each enabled side. It
 * gives each emitter that side's initializer, the shared alpha callback and the spawn rate, then
 * prewarms both. Each new particle gets a random height inside the rect, a size tied to how far
 * that height is from the centre, and a horizontal acceleration pointing outward. Its alpha then
 * follows its age ratio.
 */
using UnityEngine;

public class EnergyEmitter : MonoBehaviour {
	private RectTransform rectTransform;
	private UIEmitter leftEmitter;
	private UIEmitter rightEmitter;
	public Texture particleSprite;
	public int particlesPerSecond = 10;
	public float particleLifetime = 1.75f;
	public float particleAcceleration = 200f;
	public float particleMinSize = 10f;
	public float particleMaxSize = 25f;
	public bool EnableLeft = true;
	public bool EnableRight = true;
	
	private void Start() {
		rectTransform = GetComponent<RectTransform>();
		if(EnableLeft)
		{
			leftEmitter = gameObject.AddComponent<UIEmitter>();
			leftEmitter.initializeParticle = InitializeLeftParticle;
			leftEmitter.updateParticle = UpdateParticle;
			leftEmitter.particlesPerSecond = particlesPerSecond;
		}
		if(EnableRight)
		{
			rightEmitter = gameObject.AddComponent<UIEmitter>();
			rightEmitter.initializeParticle = InitializeRightParticle;
			rightEmitter.updateParticle = UpdateParticle;
			rightEmitter.particlesPerSecond = particlesPerSecond;
		}
		WarmUp();
	}

	void OnAwake() {
		// Fill up the screen with initial particles
		WarmUp();
	}

	private void WarmUp() {
		// Passes the full particle lifetime and a 1/15 s step to PreWarm, e.g. 1.75 and about
		// 0.0667 with the defaults.
		float framesPerSecond = 15f;
		if(leftEmitter != null) {
			leftEmitter.PreWarm(particleLifetime, 1f / framesPerSecond);
		}
		if(rightEmitter != null) {
			rightEmitter.PreWarm(particleLifetime, 1f / framesPerSecond);
		}
	}
	
	private void UpdateParticle(UIParticle particle, float ratio) {
		float alpha;
		// Alpha ramps in over the first 40% of life and out over the last 25%. Ratio 0.2 gives
		// 0.5, anything from 0.4 to 0.75 gives 1, 0.875 gives 0.5 and 1 gives 0.
		if(ratio < 0.4f) {
			alpha = ratio / 0.4f;
		} else {
			alpha = 1 - Mathf.Clamp01((ratio - 0.75f) / 0.25f);
		}
		particle.rawImage.color = new Color(1, 1, 1, alpha);
	}

	private void InitializeParticle(UIParticle particle) {
		float part = Random.value;
		// part sets the distance from the centre, up to half the rect height, and a coin flip puts
		// it above or below. For example, height 400 with part 0.5 gives +100 or -100.
		float verticalPos = part * rectTransform.sizeDelta.y / 2f;
		if(Random.value > 0.5f) {
			verticalPos *= -1;
		}
		particle.lifetime = particleLifetime;
		particle.rawImage.texture = particleSprite;
		// Using 1-part makes particles near the centre line largest: part 0 gives particleMaxSize
		// and part 1 gives particleMinSize.
		particle.rectTransform.sizeDelta = Vector2.Lerp(new Vector2(particleMinSize, particleMinSize), 
		                                                new Vector2(particleMaxSize, particleMaxSize), 
		                                                1-part);
		particle.rectTransform.anchoredPosition = new Vector2(
			0,
			verticalPos
		);
	}
	
	private void InitializeLeftParticle(UIParticle particle) {
		InitializeParticle(particle);
		// Leftward acceleration is a random value between -particleAcceleration and -300, e.g.
		// -200 and -300 with a random value of 0.5 gives -250.
		particle.acceleration = Vector2.Lerp(new Vector2(-particleAcceleration, 0), new Vector2(-300, 0), Random.value);
	}

	private void InitializeRightParticle(UIParticle particle) {
		InitializeParticle(particle);
		// Mirror of the left side: a random value between particleAcceleration and +300.
		particle.acceleration = Vector2.Lerp(new Vector2(particleAcceleration, 0), new Vector2(300, 0), Random.value);
	}
}
