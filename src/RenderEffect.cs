/*
 * Animates the main light through a state machine in Update: state 1 fades in after
 * PlayLightIntro, state 3 flashes after PlayLightFlash, state 2 holds steady and state 0 follows
 * SetLightToDark. Start captures the base color and intensity, and the light returns to them after
 * each effect. Camera pre-cull and post-render events are passed to both blades when both exist.
 */
using UnityEngine;

public class RenderEffect : MonoBehaviour
{
	public Light MainLight;
	public Color DefaultLightColor;

	int mAnimState;

	float mLightAnimTime;
	Color mLightColor = Color.white;
	float mLightIntensity = 1.0f;
	// Set by SetLightToDark until the next intro, so a flash on the dark light ends dark.
	bool mLightDark;

	Color mLightFlashColor = Color.white;
	float mLightFlashIntensity = 1.0f;
	float mFlashTimeMultiplier = 1.0f;

	float mLightIntroAnimDuration = 1.0f;

	void Start ()
	{
		if (MainLight != null)
		{
			mLightColor = MainLight.color;
			mLightIntensity = MainLight.intensity;
		}
	}

	// Update is called once per frame
	void Update () 
	{
		const float halfPi = Mathf.PI / 2.0f;
		if (mAnimState == 1)
		{
			mLightAnimTime += Time.deltaTime;
			if (mLightAnimTime >= mLightIntroAnimDuration)
			{
				mAnimState = 2;
				MainLight.intensity = mLightIntensity;
			}
			else
			{
				float lightT = mLightAnimTime/mLightIntroAnimDuration;
				// Rises from below zero to about 0.96; at lightT 0.5 the sine is 0, giving 0.25.
				// On finishing, it snaps to the stored intensity.
				MainLight.intensity = 0.25f + Mathf.Sin(-halfPi/2 +(lightT * Mathf.PI * 0.5f));
			}
		}
		else if (mAnimState == 3)
		{
			mLightAnimTime += Time.deltaTime * mFlashTimeMultiplier;
			
			
			if (mLightAnimTime >= 1.0f)
			{
				mAnimState = 2;
				MainLight.color = mLightColor;
				MainLight.intensity = mLightDark ? 0.0f : mLightIntensity;
			}
			else
			{
				// Lerp clamps t: at time 0.25, 5 * 0.75 * 1 = 3.75 gives full flash color. Past
				// 0.5 the sine is negative, so the second half stays at the base.
				float t = 5.0f * (1.0f-mLightAnimTime) * Mathf.Sin(mLightAnimTime * 2.0f * 3.141592f );
				MainLight.color = Color.Lerp(mLightColor, mLightFlashColor, t);
				MainLight.intensity = Mathf.Lerp(mLightDark ? 0.0f : mLightIntensity, mLightFlashIntensity, t);
			}
		}
	}	

	void OnPreCull()
	{
		BeyBlade localBlade = BladeManager.Instance.GetLocalBlade();
		BeyBlade remoteBlade = BladeManager.Instance.GetRemoteBlade();
		if (localBlade != null && remoteBlade != null)
		{
			localBlade.OnPreCull();
			remoteBlade.OnPreCull();
		}
	}
	void OnPostRender()
	{
		BeyBlade localBlade = BladeManager.Instance.GetLocalBlade();
		BeyBlade remoteBlade = BladeManager.Instance.GetRemoteBlade();
		if (localBlade != null && remoteBlade != null)
		{
			localBlade.OnPostRender();
			remoteBlade.OnPostRender();
		}
	}
	
	public void PlayLightFlash(Color color, float intensity, float duration)
	{
		// A flash that arrives during another keeps its progress and only changes color, intensity
		// and rate.
		if (mAnimState != 3)
		{
			mLightAnimTime = 0;
		}
		mAnimState = 3;
		mLightFlashColor = color;
		mLightFlashIntensity = intensity;
		
		// Progress runs from 0 to 1, so duration is in seconds.
		mFlashTimeMultiplier = 1.0f/duration;
	}
	
	public void SetLightToDark()
	{
		MainLight.intensity = 0.0f;
		mAnimState = 0;
		mLightDark = true;
	}
	public void PlayLightIntro( float duration )
	{
		mAnimState = 1;
		mLightAnimTime = 0;
		MainLight.intensity = 0.0f;
		mLightDark = false;
		
		mLightIntroAnimDuration = duration;
	}
	
	public void SetLightColor(Color color)
	{
		MainLight.color = color;
		mLightColor = color;
	}
	public void SetLightColorToDefault()
	{
		MainLight.color = DefaultLightColor;
		mLightColor = DefaultLightColor;
	}
}
