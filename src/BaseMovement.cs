using UnityEngine;

/// <summary>
/// A scripted way of moving that MoveComponent.SetMovmement switches on: it gives the direction
/// the blade drives in. NUMTYPES means no scripted movement: the blade then only rolls in the
/// bowl.
/// </summary>
public class BaseMovement
{
    public enum MovementType
    {
        CIRCLE,
        NUMTYPES
    }

    /// <summary>
    /// The flat unit direction to drive in from pos, or zero to drive nowhere.
    /// </summary>
    public virtual Vector3 GetDrivingDirection(Vector3 pos)
    {
        return Vector3.zero;
    }
}
