using UnityEngine;

/// <summary>
/// Sets up the move like WyvernSetup. The attacker is placed on a point 3 units from the rival,
/// before DeathScytherAttack closes in, with a purple trail, and the rival is pinned circling the
/// arena centre.
/// </summary>
public class DeathScytherSetup : SpiritSetup
{
    public DeathScytherSetup()
        : base(3.0f, new Color(0.5f, 0f, 1f, 0.25f), new Color(0f, 0f, 0f, 1f))
    {
    }
}
