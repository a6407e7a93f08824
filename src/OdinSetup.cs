using UnityEngine;

/// <summary>
/// Sets up the move like WyvernSetup. The attacker is placed on the radius-4 circle OdinAttack
/// orbits, with a grey trail, and the rival is pinned circling the arena centre.
/// </summary>
public class OdinSetup : SpiritSetup
{
    public OdinSetup()
        : base(4.0f, new Color(0.7f, 0.7f, 0.7f, 0.25f), new Color(1f, 0.8f, 0f, 1f))
    {
    }
}
