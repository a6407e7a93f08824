using UnityEngine;

/// <summary>
/// Combat rules of a blade: when it lays itself open to an attack, and the damage one blade deals
/// another. The figures are the GameTuningValues ones.
/// </summary>
public class EncounterComponent
{
    public enum DamageType
    {
        Incidental,
        Partial,
        Full
    }

    private BeyBlade mBlade;
    /// <summary>
    /// Seconds until the blade next may lay itself open.
    /// </summary>
    private float mTimeToEncounter;

    public void Initialize(BeyBlade blade)
    {
        mBlade = blade;
        Reset();
    }

    public void Reset()
    {
        mTimeToEncounter = NextEncounterTime();
    }

    /// <summary>
    /// True when the blade is open to attack now. Every MinEncounterTime plus up to
    /// EncounterVarianceTime seconds it is, with a chance of MaxChance; a blade whose hit points
    /// are under ForcedAttackThreshold always is, so that a weak blade gets finished off.
    /// </summary>
    public bool Update(float dTime)
    {
        mTimeToEncounter -= dTime;
        if (mTimeToEncounter > 0.0f)
        {
            return false;
        }

        mTimeToEncounter = NextEncounterTime();
        return mBlade.Attributes.GetHitPoints() < GameTuningValues.Instance.ForcedAttackThreshold ||
               Random.value < GameTuningValues.Instance.MaxChance;
    }

    /// <summary>
    /// A Full hit takes BaseDamage times the attacker's attack power (BaseAttack + Attack) off the
    /// target, less the share the target resists ((BaseDefense + Defense) times its stability
    /// times DefenseFactor, at most all of it), scaled by the level difference modifier and a
    /// random DamageVariance either way. The burst (spirit) damage, bounceback, is
    /// BaseSpiritDamage less the share the target's Burst resists (Burst times DefenseFactor),
    /// with a random SpiritDamageVariance either way. Partial and Incidental hits give
    /// PartialDamage and IncidentalDamage of both.
    /// </summary>
    public static void CalculateDamage(BeyBlade attacker, BeyBlade target, DamageType type, out float damage, out float bounceback)
    {
        GameTuningValues tuning = GameTuningValues.Instance;

        float share = 1.0f;
        if (type == DamageType.Partial)
        {
            share = tuning.PartialDamage;
        }
        else if (type == DamageType.Incidental)
        {
            share = tuning.IncidentalDamage;
        }

        float attackPower = tuning.BaseAttack + attacker.Attributes.Attack;
        float resist = Mathf.Min((tuning.BaseDefense + target.Attributes.Defense) * target.StabilityComponent.GetStabilityValue() * tuning.DefenseFactor, 1.0f);
        float variance = 1.0f + Random.Range(-tuning.DamageVariance, tuning.DamageVariance);
        damage = tuning.BaseDamage * attackPower * (1.0f - resist) * AIBrain.Instance.GetLevelDiffDamageModifier(attacker) * variance * share;

        float burstResist = Mathf.Min(target.Attributes.Burst * tuning.DefenseFactor, 1.0f);
        float spiritVariance = 1.0f + Random.Range(-tuning.SpiritDamageVariance, tuning.SpiritDamageVariance);
        bounceback = tuning.BaseSpiritDamage * (1.0f - burstResist) * spiritVariance * share;
    }

    private static float NextEncounterTime()
    {
        return GameTuningValues.Instance.MinEncounterTime + Random.value * GameTuningValues.Instance.EncounterVarianceTime;
    }
}
