using UnityEngine;

/// <summary>
/// Combat rules of a blade: when it lays itself open to an attack, and the damage one blade deals
/// another.
/// </summary>
public class EncounterComponent
{
    public enum DamageType
    {
        Incidental,
        Partial,
        Full
    }

    public void Initialize(BeyBlade blade)
    {
        throw new System.NotImplementedException();
    }

    public void Reset()
    {
        throw new System.NotImplementedException();
    }

    public bool Update(float dTime)
    {
        throw new System.NotImplementedException();
    }

    public static void CalculateDamage(BeyBlade attacker, BeyBlade target, DamageType type, out float damage, out float bounceback)
    {
        throw new System.NotImplementedException();
    }
}
