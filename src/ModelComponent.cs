using UnityEngine;

/// <summary>
/// The blade's model: the three part objects stacked under the blade, their size and their
/// material brightness.
/// </summary>
public class ModelComponent
{
    public Transform TopPiece
    {
        get { throw new System.NotImplementedException(); }
    }

    public Transform MiddlePiece
    {
        get { throw new System.NotImplementedException(); }
    }

    public Transform BottomPiece
    {
        get { throw new System.NotImplementedException(); }
    }

    public float Height
    {
        get { throw new System.NotImplementedException(); }
    }

    public float Radius
    {
        get { throw new System.NotImplementedException(); }
    }

    public void Initialize(BeyBlade blade)
    {
        throw new System.NotImplementedException();
    }

    public void Reset()
    {
        throw new System.NotImplementedException();
    }

    public void Update(float dTime)
    {
        throw new System.NotImplementedException();
    }

    public void Destroy()
    {
        throw new System.NotImplementedException();
    }

    public Vector3 GetCenterLocationOfPieces()
    {
        throw new System.NotImplementedException();
    }

    public void SetMaterialBrightness(float brightness, float duration)
    {
        throw new System.NotImplementedException();
    }

    public void UpdateEnvMap()
    {
        throw new System.NotImplementedException();
    }

    public static void GetPositions(Transform top, Transform middle, Transform bottom, out Vector3 topPosition, out Vector3 middlePosition, out Vector3 bottomPosition)
    {
        throw new System.NotImplementedException();
    }
}
