using UnityEngine;

/// <summary>
/// Sets up the move like WyvernSetup. The attacker is placed on the rim point SprigganAttack walks
/// in from, with a leaf-green trail, and the rival is pinned circling the arena centre.
/// </summary>
public class SprigganSetup : SpiritSetup
{
    public SprigganSetup()
        : base(5.0f, new Color(0.5f, 1f, 0f, 0.25f), new Color(0.3f, 0.2f, 0f, 1f))
    {
    }
}
