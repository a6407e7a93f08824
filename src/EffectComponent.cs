/*
 * Manages a blade's visual and audio effects. Initialize spawns the effect names listed on the
 * top, middle and bottom parts, and InitializeGemetryBasedValues positions the emitter transforms
 * from the blade's height. Each Update re-aims the camera-facing, spark, front and opponent
 * emitters and creates the tip trail the first time the blade is on the ground. PlaceEffect
 * parents each effect to the emitter named by its location. Destroy kills the managed effects and
 * everything attached to the emitters, and also stops the trail and the tip sound.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectComponent
{
    /// <summary>
    /// Distance, in the center emitter's local units, that the camera-facing emitter is pushed
    /// toward the camera.
    /// </summary>
    const float kCenterInFrontDist = 1.0f ;

    private BeyBlade mBlade ;

    private List<Effect> mEffects ;
    /// <summary>
    /// Set once the trail exists, so Update creates it only on the first grounded frame; Reset
    /// clears it so it can be created again.
    /// </summary>
    private bool mTrailAdded ;

    private AudioSource mTipAudioSource ;

    /// <summary>
    /// Defaults until InitializeGemetryBasedValues supplies the blade's real size; Update reads
    /// both values.
    /// </summary>
    float mHeight = 1.0f ;
    float mRadius = 0.5f ;

    /// <summary>
    /// -1 means no tip sound cue is playing.
    /// </summary>
    int mTipSoundId = -1 ;

    public void Initialize(BeyBlade blade)
    {
        mBlade = blade ;

        mEffects = new List<Effect>() ;
        // Initialize needs Top, Middle and Bottom set on the blade, and it reads each part's
        // Effects names.
        mTipAudioSource = blade.gameObject.GetComponent<AudioSource>() ;

        if (blade.Top.Effects != null && blade.Top.Effects.Length > 0)
        {
            for (int i = 0 ; i < blade.Top.Effects.Length ; ++i )
            {
                AddEffect(blade.Top.Effects[i], true) ;
            }
        }

        if (blade.Middle.Effects != null && blade.Middle.Effects.Length > 0)
        {
            for (int i = 0 ; i < blade.Middle.Effects.Length ; ++i )
            {
                AddEffect(blade.Middle.Effects[i], true) ;
            }
        }

        if (blade.Bottom.Effects != null && blade.Bottom.Effects.Length > 0)
        {
            for (int i = 0 ; i < blade.Bottom.Effects.Length ; ++i )
            {
                AddEffect(blade.Bottom.Effects[i], true) ;
            }
        }

        mTrailAdded = false;
    }

    public void InitializeGemetryBasedValues(float height, float radius)
    {
        mHeight = height ;
        mRadius = radius ;

        mBlade.TipEmitter.localPosition = Vector3.zero ;
        mBlade.TipEmitter.localRotation = Quaternion.identity ;

        // The center emitter sits at half height and the top emitter at full height; e.g. height
        // 0.4 places them at 0.2 and 0.4.
        mBlade.CenterEmitter.localPosition = new Vector3(0, mHeight * 0.5f, 0) ;
        mBlade.CenterEmitter.localRotation = Quaternion.identity ;

        mBlade.TopEmitter.localPosition = new Vector3(0, mHeight, 0) ;
        mBlade.TopEmitter.localRotation = Quaternion.identity ;

        // Only rotation is set here because Update recomputes this emitter's position every frame.
        mBlade.CenterInFrontEmitter.localRotation = Quaternion.identity ;
    }

    public void Destroy()
    {
        for (int numEffects = mEffects.Count, i = 0 ; i < numEffects ; ++i)
        {
            mEffects[i].Kill() ;
        }
        mEffects.Clear();

        // Kills the effects attached to every emitter, including effects that were not added as
        // managed.
        EffectManager.Instance.KillAttachedEffects(mBlade.TipEmitter);
        EffectManager.Instance.KillAttachedEffects(mBlade.CenterEmitter);
        EffectManager.Instance.KillAttachedEffects(mBlade.TopEmitter);
        EffectManager.Instance.KillAttachedEffects(mBlade.CenterInFrontEmitter);
        EffectManager.Instance.KillAttachedEffects(mBlade.SparkEmitter);
        EffectManager.Instance.KillAttachedEffects(mBlade.FrontEmitter);
        EffectManager.Instance.KillAttachedEffects(mBlade.OpponentEmitter);

        TrailManager.Instance.DestroyEmitter(mBlade.TipEmitter);

        if ( mTipSoundId != -1 )
        {
            AudioManager.Instance.StopCue(mTipSoundId);
            mTipSoundId = -1 ;
        }
    }

    /// <summary>
    /// Clears effects like Destroy, then allows the trail to be created again on the next grounded
    /// update.
    /// </summary>
    public void Reset()
    {
        Destroy() ;
        mTrailAdded = false ;
    }

    public void Update(float dTime)
    {
        Vector3 camPos = Vector3.zero ;
        Vector3 camDir = Vector3.zero ;
		// Only the camera position is used; the direction is recomputed from it below.
		CameraManager.Instance.GetCameraPosAndAtDir(ref camPos, ref camDir);

        camDir = camPos - mBlade.CenterEmitter.position;
        camDir.Normalize();
        // Converting into the center emitter's local space lets the offset be added to its local
        // half-height position; e.g. with the camera along local +x and height 0.4, the emitter
        // moves to (1, 0.2, 0).
        camDir = mBlade.CenterEmitter.InverseTransformDirection(camDir) ;
        mBlade.CenterInFrontEmitter.localPosition = new Vector3(0, mHeight * 0.5f, 0) + (camDir * kCenterInFrontDist);

        Vector3 upDir = new Vector3(0, 1, 0);
        Vector3 oppVel = mBlade.MoveComponent.GetVelocity() * -1.0f;
        oppVel.Normalize();
        // Lerping 75% of the way from straight up toward the reversed velocity tilts the spark
        // emitter back against the direction of travel.
        mBlade.SparkEmitter.rotation = Quaternion.FromToRotation(upDir, Vector3.Lerp(upDir, oppVel, 0.75f));

        Vector3 effectDir = mBlade.MoveComponent.GetEffectVelocity().normalized;
        // Puts the front emitter on the blade's rim at half height, out along the effect
        // direction, and faces it that way; e.g. radius 0.5 and direction +z give (0, h/2, 0.5).
        mBlade.FrontEmitter.localPosition = new Vector3(effectDir.x * mRadius, mHeight * 0.5f, effectDir.z * mRadius) ;
        Quaternion lookQ = new Quaternion();
        lookQ.SetLookRotation(effectDir);
        mBlade.FrontEmitter.localRotation = lookQ;

        // The opponent emitter points at the other blade in world space; with no other blade it
        // keeps its last rotation.
        BeyBlade other = BladeManager.Instance.GetOtherBlade(mBlade);
        if (other != null)
        {
            Vector3 dir = other.transform.position - mBlade.transform.position;

            lookQ.SetLookRotation(dir.normalized);
            mBlade.OpponentEmitter.rotation = lookQ;
        }
        
        if (!mTrailAdded && mBlade.MoveComponent.IsOnGround() )
        {
            Color mainColor = mBlade.Bottom.GetMainColor();
            Color reflectColor = mBlade.Bottom.GetReflectColor();
			// The trail colours come from the bottom part's variant colours, with alpha forced to
			// 1.
			TrailManager.Instance.CreateEmitter(mBlade.TipEmitter, new Vector3(0.0f, 0.0f, 0.0f), 0.04f, 0.65f, false,
                new Color(mainColor.r, mainColor.g, mainColor.b, 1.0f), new Color(reflectColor.r, reflectColor.g, reflectColor.b, 1.0f));
			mTrailAdded = true;
		}        
    }

    public Effect AddEffect(Effect prefab, bool manageEffect)
    {
        return PlaceEffect(EffectManager.Instance.PlayEffect(prefab, null), manageEffect) ;
    }
		
    public Effect AddEffect(string effectName, bool manageEffect)
	{
		return PlaceEffect(EffectManager.Instance.PlayEffect(effectName, null), manageEffect) ;
	}

    /// <summary>
    /// Parenting with worldPositionStays false keeps the effect's local pose relative to the
    /// emitter. WORLD effects stay unparented, and unlisted locations go on the center emitter.
    /// Only managed effects are tracked for Destroy and RemoveEffect.
    /// </summary>
    Effect PlaceEffect(Effect newEffect, bool manageEffect)
    {
        switch(newEffect.Location)
        {
            case Effect.EffectLocation.WORLD :
            break ;

            case Effect.EffectLocation.TIP :
            newEffect.transform.SetParent(mBlade.TipEmitter, false) ;
            break ;

            case Effect.EffectLocation.CENTER :
            newEffect.transform.SetParent(mBlade.CenterEmitter, false) ;
            break ;

            case Effect.EffectLocation.TOP :
            newEffect.transform.SetParent(mBlade.TopEmitter, false) ;
            break ;

            case Effect.EffectLocation.CENTERINFRONT :
            newEffect.transform.SetParent(mBlade.CenterInFrontEmitter, false) ;
            break;

            case Effect.EffectLocation.SPARK :
            newEffect.transform.SetParent(mBlade.SparkEmitter, false) ;
            break;

            case Effect.EffectLocation.FRONT :
            newEffect.transform.SetParent(mBlade.FrontEmitter, false) ;
            break;

            case Effect.EffectLocation.OPPONENT :
            newEffect.transform.SetParent(mBlade.OpponentEmitter, false) ;
            break;

            default:
            newEffect.transform.SetParent(mBlade.CenterEmitter, false) ;
            break ;
        }

        if (manageEffect)
        {
            mEffects.Add(newEffect) ;
        }

        return newEffect ;
    }

    public void RemoveEffect(Effect effect)
    {
        // Returns right after removing, so the cached count never runs past the shortened list.
        for (int numEffects = mEffects.Count, i = 0 ; i < numEffects ; ++i)
        {
            if (mEffects[i] == effect)
            {
                mEffects[i].Kill() ;
                mEffects.Remove(effect) ;
                return ;
            }
        }
    }

    public void CleanTrail() 
	{
		if (mTrailAdded)
			TrailManager.Instance.CleanEmitter(mBlade.TipEmitter);
	}
	
	/// <summary>
	/// Pauses or resumes the AudioSource that Initialize found on the blade's object.
	/// </summary>
	public void PauseSound(bool pause)
	{
		if (pause)
			mTipAudioSource.Pause();
		else
			mTipAudioSource.UnPause();		
	}
}
