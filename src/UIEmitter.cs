/*
 * Spawns UI particles at a steady rate and recycles finished ones through a pool. Each step adds
 * new particles based on accumulated time, advances every active particle, and moves expired ones
 * to the recycling queue. Optional callbacks let callers set up each new particle and drive it by
 * its life ratio.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIEmitter : MonoBehaviour {

	public float particlesPerSecond;
	public Action<UIParticle> initializeParticle;
	public Action<UIParticle, float> updateParticle;

	private float timer;

	private Queue<UIParticle> recyclingBin = new Queue<UIParticle>();
	private List<UIParticle> activeParticles = new List<UIParticle>();

	/// <summary>
	/// Takes a pooled particle or builds a new one. The transform, color and texture are cleared
	/// before initializeParticle runs, so recycled particles start the same as new ones.
	/// </summary>
	private UIParticle GetParticle() {
		UIParticle particle;
		if (recyclingBin.Count > 0) {
			particle = recyclingBin.Dequeue();
		} else {
			var particleObject = new GameObject("Particle");
			particleObject.transform.SetParent(transform, false);
			particle = particleObject.AddComponent<UIParticle>();
			particleObject.AddComponent<RectTransform>();
			particleObject.AddComponent<RawImage>();
			particle.Initialize();
		}
		particle.Reset();
		particle.speed = default(Vector2);
		particle.acceleration = default(Vector2);
		particle.rectTransform.anchoredPosition = default(Vector2);
		particle.rectTransform.sizeDelta = default(Vector2);
		particle.rectTransform.localEulerAngles = default(Vector3);
		particle.rectTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		particle.rawImage.color = Color.white;
		particle.rawImage.texture = null;
		if (initializeParticle != null) {
			initializeParticle(particle);
		}
		return particle;
	}

	/// <summary>
	/// Runs fixed steps ahead of time, for example time 1 and increment 0.25 give four steps.
	/// </summary>
	public void PreWarm(float time, float increment) {
		for (float counter = 0.0f; counter < time; counter += increment) {
			UpdateParticles(increment);
		}
	}

	private void UpdateParticles(float deltaTime) {
		timer += deltaTime;

		// Spawns whole particles and carries the remainder forward. At 10 per second, the
		// increment is 0.1, so an accumulated 0.25 spawns 2 and keeps 0.05.
		var increment = 1.0f / particlesPerSecond;
		var shouldAdd = Mathf.FloorToInt(timer / increment);
		timer %= increment;

		for (int i = 0; i < shouldAdd; ++i) {
			activeParticles.Add(GetParticle());
		}

		for (int i = 0; i < activeParticles.Count; ++i) {
			var particle = activeParticles[i];
			// A particle that reports false is moved to the pool, and i is stepped back so the
			// next particle is not skipped. updateParticle is still called for it this step.
			if (!particle.UpdateParticle(deltaTime)) {
				activeParticles.RemoveAt(i);
				recyclingBin.Enqueue(particle);
				--i;
			}
			if (updateParticle != null) {
				updateParticle(particle, particle.GetRatio());
			}
		}
	}

	private void Update() {
		UpdateParticles(Time.deltaTime);
	}
}
