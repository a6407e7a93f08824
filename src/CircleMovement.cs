using UnityEngine;

/// <summary>
/// Drives the blade round a target position at a radius.
/// </summary>
public class CircleMovement : BaseMovement
{
    public void SetTargetPos(Vector3 pos)
    {
        throw new System.NotImplementedException();
    }

    public void SetRadius(float radius)
    {
        throw new System.NotImplementedException();
    }
}
