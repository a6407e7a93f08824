using UnityEngine;

/// <summary>
/// Tilt of the blade, growing as the spin runs down.
/// </summary>
public class LeanComponent
{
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
}
