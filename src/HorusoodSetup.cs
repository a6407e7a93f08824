using UnityEngine;

/// <summary>
/// Sets up the move like WyvernSetup. The attacker is placed on the radius-4 circle HorusoodAttack
/// spirals up from, with a blue trail, and the rival is pinned circling the arena centre.
/// </summary>
public class HorusoodSetup : SpiritSetup
{
    public HorusoodSetup()
        : base(4.0f, new Color(0f, 0.5f, 1f, 0.25f), new Color(1f, 0.8f, 0f, 1f))
    {
    }
}
