using UnityEngine;

/// <summary>
/// Pooled point attractor. Emitters that share its id pull their particles towards mPos with
/// mStrength and slow them with mDamping.
/// </summary>
public class VFXAttractor
{
    public int mId;
    public Vector3 mPos;
    public float mStrength;
    public float mDamping;
    public VFXAttractor mNext;
}
