/*
 * Base component for a pooled visual effect built from child particle systems, Animators and
 * AudioCuePlayers. Initialize finds those children once, restarts them and shows the object, and
 * Update scales their speed by the TimingManager multiplier. IsAlive reports whether any of them
 * is still running, and Kill hides the effect and returns it under EffectsRoot. While
 * BattleSimulator is active most steps are skipped, with CanRecycle true and IsAlive false, so the
 * pool reuses instances freely.
 */
using System;
using UnityEngine;

public class Effect : MonoBehaviour
{
    public enum EffectLocation
    {
        WORLD, TIP, CENTER, TOP, CENTERINFRONT, SPARK, FRONT, OPPONENT
    }
    public EffectLocation Location;
    public bool UseTimingManager;
    /// <summary>
    /// Set by Kill and cleared by Initialize. Outside simulation this flag is what makes an
    /// instance reusable.
    /// </summary>
    private bool killed;


    private ParticleSystem[] particleSystems;
    private Animator[] animators;
    private AudioCuePlayer[] audioCues;
    public Action ExecuteWhenDone;

    public void Kill()
    {
        gameObject.SetActive(false);

		// worldPositionStays is false, so local position, rotation and scale carry over unchanged
		// to the new parent.
		gameObject.transform.SetParent(EffectManager.Instance.EffectsRoot.transform, false);

        if (!BattleSimulator.Instance.IsActive())
        {
            killed = true;
            // Stop all the audio cues attached to this effect
            if (audioCues != null)
            {
                for (int i = 0; i < audioCues.Length; ++i)
                {
                    audioCues[i].Stop();
                }
            }
            this.OnKilled();
            // The callback is not cleared here; PlayEffect overwrites it the next time this
            // instance is reused.
            if (this.ExecuteWhenDone != null)
            {
                ExecuteWhenDone();
            }
        }
    }

    protected virtual void OnKilled()
    {

    }

    public virtual void Initialize()
    {
        // Children are looked up only on the first Initialize, so a recycled instance keeps the
        // arrays found then.
        if (particleSystems == null)
        {
            particleSystems = GetComponentsInChildren<ParticleSystem>();
        }
        if (animators == null)
        {
            animators = GetComponentsInChildren<Animator>();
        }
        if (audioCues == null)
        {
            audioCues = GetComponentsInChildren<AudioCuePlayer>();
        }
        killed = false;
        if (!BattleSimulator.Instance.IsActive())
        { 
            for (int i = 0; i < particleSystems.Length; ++i)
            {
                particleSystems[i].Stop();
                particleSystems[i].Clear();
                // Switches to the other simulation space and straight back, so each system ends
                // with the setting it started with.
                if (particleSystems[i].simulationSpace == ParticleSystemSimulationSpace.Local)
                {
                    particleSystems[i].simulationSpace = ParticleSystemSimulationSpace.World;
                    particleSystems[i].simulationSpace = ParticleSystemSimulationSpace.Local;
                } else
                {
                    particleSystems[i].simulationSpace = ParticleSystemSimulationSpace.Local;
                    particleSystems[i].simulationSpace = ParticleSystemSimulationSpace.World;
                }
                particleSystems[i].Play();
            }			
			// Activated only after the particles have been reset and restarted.
			gameObject.SetActive(true);
            if (audioCues != null)
            {
                for (int i = 0; i < audioCues.Length; ++i)
                {
                    audioCues[i].Play();
                }
            }
        }
        // Runs even while the simulator is active, unlike the steps above.
        this.OnInitialized();
    }

    protected virtual void OnInitialized()
    {
        
    }

    private void Update()
    {
        if (!BattleSimulator.Instance.IsActive())
        {
            if (UseTimingManager)
            {
                // Applied every frame, so a multiplier of 0.5 halves both animator speed and
                // particle playback while it holds.
                float multiplier = TimingManager.Instance.GetMultiplier();
                if (animators != null)
                {
                    foreach (Animator animator in animators)
                    {
                        animator.speed = multiplier;
                    }
                }
                if (particleSystems != null)
                {
                    for (int i = 0; i < particleSystems.Length; ++i)
                    {
                        particleSystems[i].playbackSpeed = multiplier;
                    }
                }
            }
            this.OnUpdate();
        }
    }

    protected virtual void OnUpdate()
    {

    }

    /// <summary>
    /// Requires a prior Initialize, since the arrays are used unchecked. Existing particles finish
    /// unless immediateStop clears them first. The effect is not killed here; EffectType.Update
    /// kills it once IsAlive turns false.
    /// </summary>
    public virtual void Stop(bool immediateStop = false)
    {
        if (!BattleSimulator.Instance.IsActive())
        {
            for (int i = 0; i < particleSystems.Length; ++i)
            {
                if (immediateStop)
                {
                    particleSystems[i].Clear();
                }
                particleSystems[i].Stop();
            }
            for (int i = 0; i < animators.Length; ++i)
            {
                Animator animator = animators[i];
                animator.SetTrigger("Exit");
            }
        }
    }

    public bool CanRecycle()
    {
        if (BattleSimulator.Instance.IsActive())
        {
            return true;
        }
        return this.killed;
    }

    public virtual bool IsAlive()
    {
        if (BattleSimulator.Instance.IsActive())
        {
            return false;
        }
        // An effect with neither particles nor animators counts as alive until something kills it
        // directly.
        if (particleSystems.Length == 0 && animators.Length == 0)
        {
            return true;
        }
        for (int i = 0; i < particleSystems.Length; ++i)
        {
            if (particleSystems[i].IsAlive())
            {
                return true;
            }
        }
        for (int i = 0; i < animators.Length; ++i)
        {
            Animator animator = animators[i];
            // Layer 0 keeps the effect alive while its state is short of its end (normalizedTime
            // 0.6 < 1), loops or is mid-transition. A looping state therefore keeps it alive until
            // it leaves that state.
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1 ||
                animator.GetCurrentAnimatorStateInfo(0).loop ||
                animator.IsInTransition(0))
            {
                return true;
            }
        }
        // Check if this effect has any audio cues attached and if they have completed. 
        if (audioCues != null)
        {
            for (int i = 0; i < audioCues.Length; ++i)
            {
                if (audioCues[i].IsPlaying())
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void SetEmitterScale(float scale)
    {
        for (int i = 0; i < particleSystems.Length; ++i)
        {
            particleSystems[i].gameObject.transform.localScale = new Vector3(scale, scale, scale);
        }
    }
}
