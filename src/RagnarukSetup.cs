using UnityEngine;

/// <summary>
/// Sets up the move like WyvernSetup. The attacker is placed on the radius-3 circle RagnarukAttack
/// orbits, with a orange trail, and the rival is pinned circling the arena centre.
/// </summary>
public class RagnarukSetup : SpiritSetup
{
    public RagnarukSetup()
        : base(3.0f, new Color(1f, 0.5f, 0f, 0.25f), new Color(0.5f, 0f, 0f, 1f))
    {
    }
}
