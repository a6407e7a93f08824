using UnityEngine;

/// <summary>
/// The burst finish: the three parts fly apart.
/// </summary>
public class ExplodeComponent
{
    public void Initialize(BeyBlade blade)
    {
        throw new System.NotImplementedException();
    }

    public void Reset()
    {
        throw new System.NotImplementedException();
    }

    public void Explode()
    {
        throw new System.NotImplementedException();
    }

    public void Destroy()
    {
        throw new System.NotImplementedException();
    }
}
