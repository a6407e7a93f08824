using UnityEngine;

/// <summary>
/// Position and velocity of a blade in the arena bowl, its driving force and its scripted
/// movement.
/// </summary>
public class MoveComponent
{
    public void Initialize(BeyBlade blade, bool isLocal)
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

    public void Launch(Vector3 pos, Vector3 dir, float spin)
    {
        throw new System.NotImplementedException();
    }

    public void Teleport(Vector3 pos, Vector3 velocity, bool snap)
    {
        throw new System.NotImplementedException();
    }

    public void SetPosition(Vector3 pos)
    {
        throw new System.NotImplementedException();
    }

    public void AddImpactForce(Vector3 force, Vector3 torque)
    {
        throw new System.NotImplementedException();
    }

    public void HandleImpact()
    {
        throw new System.NotImplementedException();
    }

    public Vector3 Position()
    {
        throw new System.NotImplementedException();
    }

    public Vector3 GetVelocity()
    {
        throw new System.NotImplementedException();
    }

    public Vector3 GetEffectVelocity()
    {
        throw new System.NotImplementedException();
    }

    public bool IsOnGround()
    {
        throw new System.NotImplementedException();
    }

    public int BouncedCount()
    {
        throw new System.NotImplementedException();
    }

    public float GetDrivingForceSpeedModifier()
    {
        throw new System.NotImplementedException();
    }

    public void OverrideDrivingForce(bool overrideForce, float force)
    {
        throw new System.NotImplementedException();
    }

    public BaseMovement SetMovmement(BaseMovement.MovementType type)
    {
        throw new System.NotImplementedException();
    }
}
