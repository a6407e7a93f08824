using UnityEngine;

/// <summary>
/// Sets up the move like WyvernSetup. The attacker is placed on the rim point ValkyrieAttack's
/// first dash starts from, with a golden trail, and the rival is pinned circling the arena centre.
/// </summary>
public class ValkyrieSetup : SpiritSetup
{
    public ValkyrieSetup()
        : base(4.0f, new Color(1f, 1f, 1f, 0.25f), new Color(1f, 0.8f, 0f, 1f))
    {
    }
}
