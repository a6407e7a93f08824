using UnityEngine;

/// <summary>
/// Pooled dynamic mesh an emitter writes its particles into, one point a particle.
/// </summary>
public class VFXMesh
{
    public GameObject mGameObject;
    public Mesh mMesh;
    public VFXMesh mNext;

    public void Initialize()
    {
        mGameObject = new GameObject("VFXMesh");
        mMesh = new Mesh();
        mMesh.MarkDynamic();
        mGameObject.AddComponent<MeshFilter>().mesh = mMesh;
        mGameObject.AddComponent<MeshRenderer>();
    }

    /// <summary>
    /// Puts the mesh at the origin of parent.
    /// </summary>
    public void ParentMeshToTransfrom(Transform parent)
    {
        mGameObject.transform.SetParent(parent, false);
    }

    public void SetLayer(string layerName)
    {
        mGameObject.layer = LayerMask.NameToLayer(layerName);
    }
}
