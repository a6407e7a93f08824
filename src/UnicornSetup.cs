using UnityEngine;

/// <summary>
/// Sets up the move like WyvernSetup. The attacker is placed on the rim circle UnicornAttack runs
/// round, with a pink trail, and the rival is pinned circling the arena centre.
/// </summary>
public class UnicornSetup : SpiritSetup
{
    public UnicornSetup()
        : base(5.0f, new Color(1f, 0.5f, 1f, 0.25f), new Color(1f, 1f, 1f, 1f))
    {
    }
}
