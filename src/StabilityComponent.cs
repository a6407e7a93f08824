using UnityEngine;

/// <summary>
/// Wobble of the blade: impacts add to it and it settles over time, faster for a low, wide blade.
/// </summary>
public class StabilityComponent
{
    public void Intialize(BeyBlade blade)
    {
        throw new System.NotImplementedException();
    }

    public void InitializeGometryBasedValues(float radius, float height)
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

    public void HandleImpact(float damage)
    {
        throw new System.NotImplementedException();
    }

    public float GetStabilityValue()
    {
        throw new System.NotImplementedException();
    }
}
