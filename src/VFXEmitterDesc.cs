using UnityEngine;

/// <summary>
/// Emitter description, loaded from "VFX/Emitters/<name>". The manager sets DescName and calls
/// CalculateMaxParticleCountAndFieldMask after loading.
/// </summary>
public class VFXEmitterDesc : ScriptableObject
{
    public enum VFXBlendType
    {
        AlphaBlend,
        Additive
    }

    public enum VFXEmitSpace
    {
        Local,
        World
    }

    public VFXEmitSpace EmitSpace = VFXEmitSpace.Local;
    public string MaterialName;
    public VFXBlendType BlendType = VFXBlendType.AlphaBlend;
    public float VelStretch = 0.0f;

    /// <summary>Particles a second.</summary>
    public float EmitRate = 10.0f;
    /// <summary>Seconds of emission; zero or less emits until the emitter is killed.</summary>
    public float Duration = 1.0f;
    /// <summary>Seconds a particle lives.</summary>
    public float ParticleLife = 1.0f;
    /// <summary>Velocity of a new particle, in the emitter's space.</summary>
    public Vector3 StartVelocity = Vector3.zero;

    [System.NonSerialized]
    public string DescName;

    public int MaxNumParticles { get; private set; }
    public int ParticleFieldMask { get; private set; }

    public void CalculateMaxParticleCountAndFieldMask()
    {
        MaxNumParticles = Mathf.CeilToInt(EmitRate * ParticleLife) + 1;
        ParticleFieldMask = VFXParticleContainer.FIELD_POSITION;

        // The stretch shaders need each particle's velocity.
        if (VelStretch > 0.0f)
        {
            ParticleFieldMask |= VFXParticleContainer.FIELD_VELOCITY;
        }
    }
}
