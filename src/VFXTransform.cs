using UnityEngine;

/// <summary>
/// Pooled holder of the transform an emitter is placed and parented by.
/// </summary>
public class VFXTransform
{
    public GameObject mGameObject;
    public VFXTransform mNext;
}
