using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A pooled particle: Kill deactivates it, Reset reactivates it, and Initialize must run once
/// before UpdateParticle so the cached components exist.
/// </summary>
public class UIParticle : MonoBehaviour
{
	public Vector2 speed;
	public Vector2 acceleration;
	public float lifetime;

	private float timer;

	public RawImage rawImage{
		get;
		private set;
	}

	public RectTransform rectTransform{
		get;
		private set;
	}

	public void Initialize(){
		// Cache the RectTransform for faster moving
		rectTransform = GetComponent<RectTransform>();
		rawImage = GetComponent<RawImage>();
	}

	public void Kill(){
		gameObject.SetActive(false);
	}

	public void Reset(){
		timer = 0f;
		gameObject.SetActive(true);
	}

	/// <summary>
	/// With a lifetime of 0 the division gives NaN or infinity before the clamp, so lifetime should
	/// be above zero.
	/// </summary>
	public float GetRatio(){
		return Mathf.Clamp01(timer / lifetime);
	}

	// Returns false when it dies, so the controller can stop updating it
	public bool UpdateParticle(float deltaTime){
		timer += deltaTime;
		// The particle dies once the timer passes its lifetime, without a final move.
		if(timer > lifetime){
			Kill();
			return false;
		}
		
		// Do the movement
		speed += acceleration * deltaTime;
		rectTransform.anchoredPosition += speed * deltaTime;
		
		return true;
	}
}
