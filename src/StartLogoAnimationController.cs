/*
 * Exposes the start logo's effects as separate calls: a camera impact, two flares switched on, and
 * a sound cue. Exit switches both flares off again.
 */
using UnityEngine;

public class StartLogoAnimationController : MonoBehaviour
{
	//----------------------------------------
	// Set in inspector
	//----------------------------------------
	[SerializeField] private SpriteSheet whiteFire;
	[SerializeField] private GameObject headlineFlare;
	[SerializeField] private GameObject burstFlare;

	//----------------------------------------
	// Functions
	//----------------------------------------
	public void ShakeCamera()
	{
		CameraManager.Instance.PlayCameraImpact(true);
	}

	public void PlayHeadlineFlare()
	{
		headlineFlare.SetActive(true);
	}

	public void PlayBurstFlare()
	{
		burstFlare.SetActive(true);
	}

	public void PlaySFX()
	{
		AudioManager.Instance.PlayCue("Audio/Cues/StartLogo", 600, true);
	}

	/// <summary>
	/// Leaves the camera and sound alone; only the flares are reset.
	/// </summary>
	public void Exit()
	{
		headlineFlare.SetActive(false);
		burstFlare.SetActive(false);
	}
}
