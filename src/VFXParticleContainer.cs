using UnityEngine;

/// <summary>
/// The per-particle vertex data an emitter hands to its mesh, sized for the descriptor's maximum
/// particle count. Every slot has a position and a colour (clear when no particle is in it); the
/// field mask says whether velocities are kept too.
/// </summary>
public class VFXParticleContainer
{
    public const int FIELD_POSITION = 1;
    public const int FIELD_VELOCITY = 2;

    public Vector3[] mPositions;
    public Color[] mColors;
    public Vector3[] mVelocities;
    public int[] mIndices;

    public void Initialize(int maxParticles, int fieldMask)
    {
        mPositions = new Vector3[maxParticles];
        mColors = new Color[maxParticles];
        mVelocities = ((fieldMask & FIELD_VELOCITY) != 0) ? new Vector3[maxParticles] : null;
        mIndices = new int[maxParticles];

        for (int i = 0; i < maxParticles; i++)
        {
            mIndices[i] = i;
        }
    }
}
