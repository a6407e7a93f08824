using UnityEngine;

/// <summary>
/// A scripted way of moving that MoveComponent.SetMovmement switches on. NUMTYPES means no
/// scripted movement: the blade then only rolls in the bowl.
/// </summary>
public class BaseMovement
{
    public enum MovementType
    {
        CIRCLE,
        NUMTYPES
    }
}
