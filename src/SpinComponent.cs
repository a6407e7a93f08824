using UnityEngine;

/// <summary>
/// How fast the blade spins; the spin runs down over time.
/// </summary>
public class SpinComponent
{
    public void Intialize(BeyBlade blade)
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
