using UnityEngine;

/// <summary>
/// Sets up the move like WyvernSetup. The attacker is placed on the middle of the arc NeptuneAttack
/// sways along, with a sea-blue trail, and the rival is pinned circling the arena centre.
/// </summary>
public class NeptuneSetup : SpiritSetup
{
    public NeptuneSetup()
        : base(4.0f, new Color(0f, 1f, 1f, 0.25f), new Color(0f, 0f, 1f, 1f))
    {
    }
}
