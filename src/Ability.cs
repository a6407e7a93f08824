/// <summary>
/// Holds the kinds of driver ability. A bottom part's type picks the buff BeyBlade.ActivateAbility
/// gives; NONE, ATTACK, DEFEND and STAMINA are the first four values.
/// </summary>
public class Ability
{
    public enum AbilityType
    {
        NONE,
        ATTACK,
        DEFEND,
        STAMINA
    }
}
