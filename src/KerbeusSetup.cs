using UnityEngine;

/// <summary>
/// Sets up the move like WyvernSetup. The attacker is placed on the radius-4 circle KerbeusAttack
/// orbits, with a green trail, and the rival is pinned circling the arena centre.
/// </summary>
public class KerbeusSetup : SpiritSetup
{
    public KerbeusSetup()
        : base(4.0f, new Color(0f, 1f, 0f, 0.25f), new Color(0f, 0.5f, 0f, 1f))
    {
    }
}
