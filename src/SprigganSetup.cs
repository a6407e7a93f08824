using UnityEngine;

/// <summary>
/// Sets up the move like WyvernSetup. The attacker is placed on the rim point SprigganAttack walks
/// in from, with a leaf-green trail, and the rival is pinned circling the arena centre.
/// </summary>
public class SprigganSetup : BaseAI
{
    public SprigganSetup()
        : base()
    {
    }

    public override void Start(BeyBlade blade1, BeyBlade blade2)
    {
        StartSpiritSetup(blade1, blade2, new Vector3(0.0f, 0.0f, 5.0f),
                new Color(0.5f, 1f, 0f, 0.25f), new Color(0.3f, 0.2f, 0f, 1f));
    }

    public override bool Update(float dTime)
    {
        // Finishes at once; all setup happens in Start.
        return false;
    }

    public override void Stop(bool earlyStop)
    {
        // The spirit effects run on into the attack, whose Stop kills them.
        if (earlyStop)
        {
            KillSpiritEffects(false);
        }
    }
}
