using UnityEngine;

/// <summary>
/// Per-blade render hooks that BeyBlade forwards from OnPreCull and OnPostRender.
/// </summary>
public class RenderEffectComponent
{
    public void Initialize(BeyBlade blade)
    {
        throw new System.NotImplementedException();
    }

    public void OnPreCull()
    {
        throw new System.NotImplementedException();
    }

    public void OnPostRender()
    {
        throw new System.NotImplementedException();
    }
}
