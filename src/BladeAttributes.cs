/*
 * Holds one blade's combat numbers: stat variables built from its parts, hit points, spirit,
 * spirit damage and ability charge. Initialize creates the variables and calls SetCoreValues.
 * Update, called by BeyBlade while both blades are active, ages the recharge boosts, grows charge
 * and spirit, and regenerates hit points from Stamina according to the time since the last
 * HandleDamage. HandleHit and HandleDamage subtract hit points and add spirit damage, and call
 * BeyBlade.SetToExploding when their limits are passed.
 */
using UnityEngine;

public class BladeAttributes
{
    private static int first = 0;
    public UserControlVariable Attack { get; private set; }
    public UserControlVariable Defense { get; private set; }
    public UserControlVariable Stamina { get; private set; }
    public UserControlVariable Weight { get; private set; }
    public UserControlVariable Agility { get; private set; }
    public UserControlVariable Burst { get; private set; }
    public UserControlVariable CollisionRadius { get; private set; }
    public UserControlVariable ImpactResist { get; private set; }

    private const float k_AbilityRechargeBoostStr = 0.8f;
    private const float k_AbilityRechargeBoostDur = 0.5f;
    private const float k_SpiritAbilityRechargeBoostStr = 0.5f;
    private const float k_SpiritAbilityRechargeBoostDur = 0.5f;

    /// <summary>
    /// Hit points after Reset and the ceiling for stamina regeneration.
    /// </summary>
    public const float k_healthCap = 0.865f;

    private float mAbilityRechargeRate;

    private float mCurrentSpirit = 0f;
    private float mAbilityCharge = 0f;
    private float mSpiritDamage = 0f;
    private float mHitPoints = 1f;
    private float mTimeSinceHit = 0f;

    private float mAbilityRechargeBoost = 0f;
    private float mAbilityRechargeBoostTime = 0f;
    private float mSpiritAbilityRechargeBoost = 0f;
    private float mSpiritAbilityRechargeBoostTime = 0f;

    private BeyBlade mBlade;
    private float k_defenseFactor = 0.8f;
    private float k_staminaFactor = -0.2f;
    private float k_speedDamageFactor = 0.5f;
    private float mSpiritRate = 0.04f;

    public void Initialize(BeyBlade blade)
    {
        mBlade = blade;

        Attack = new UserControlVariable(UserControlVariable.VariableType.SUM, 0.5f, 0f, 0f, 2f);
        Defense = new UserControlVariable(UserControlVariable.VariableType.SUM, 1f, 0f, 0f, 1f);
        Stamina = new UserControlVariable(UserControlVariable.VariableType.MIN, 0.25f, 0f, 0f, 2f);
        Weight = new UserControlVariable(UserControlVariable.VariableType.SUM, 0.5f, 0f, 0f, 1f);
        Agility = new UserControlVariable(UserControlVariable.VariableType.MIN, 0.25f, 0f, 0f, 4f);
        Burst = new UserControlVariable(UserControlVariable.VariableType.MIN, 0.25f, 0f, 0f, 2f);
        ImpactResist = new UserControlVariable(UserControlVariable.VariableType.SUM, 0f, 0f, 0f, 0.99f);
        CollisionRadius = new UserControlVariable(UserControlVariable.VariableType.MAX, 0.5f, 0f, 0.1f, 5.0f);

        SetCoreValues();
    }

    /// <summary>
    /// Each stat's base is the sum of the top, middle and bottom amounts. The recharge rate is
    /// charge per time unit: a recharge time of 4 gives 0.25, so charge rises by 1 over 4 units.
    /// Times of 0.01 or less give a rate of 0, and with no ability type the rate is left as it is.
    /// </summary>
    public void SetCoreValues()
    {
        Attack.SetBaseValue(mBlade.Top.AttackAmount + mBlade.Middle.AttackAmount + mBlade.Bottom.AttackAmount);
        Defense.SetBaseValue(mBlade.Top.DefenseAmount + mBlade.Middle.DefenseAmount + mBlade.Bottom.DefenseAmount);
        Stamina.SetBaseValue(mBlade.Top.StaminaAmount + mBlade.Middle.StaminaAmount + mBlade.Bottom.StaminaAmount);
        Weight.SetBaseValue(mBlade.Top.WeightAmount + mBlade.Middle.WeightAmount + mBlade.Bottom.WeightAmount);
        Agility.SetBaseValue(mBlade.Top.AgilityAmount + mBlade.Middle.AgilityAmount + mBlade.Bottom.AgilityAmount);
        Burst.SetBaseValue(mBlade.Top.BurstAmount + mBlade.Middle.BurstAmount + mBlade.Bottom.BurstAmount);
        CollisionRadius.SetBaseValue(mBlade.ModelComponent.Radius);
        if (mBlade.Bottom.AbilityType != Ability.AbilityType.NONE)
        {
            if (mBlade.Bottom.AbilityRechargeTime > 0.01f)
            {
                SetAbilityActive(false, 1.0f / mBlade.Bottom.AbilityRechargeTime);
            }
            else
            {
                SetAbilityActive(false, 0.0f);
            }
        }
    }

    /// <summary>
    /// Only hit points, spirit damage and ability charge are restored; spirit, mTimeSinceHit and
    /// the boosts keep their values.
    /// </summary>
    public void Reset()
    {
        mHitPoints = k_healthCap;
        mSpiritDamage = 0f;
        mAbilityCharge = 0f;
    }

    public float GetSpirit()
    {
        return mCurrentSpirit;
    }

    public float GetAbilityCharge()
    {
        return mAbilityCharge;
    }

    public float GetHitPoints()
    {
        return mHitPoints;
    }

    public void SetHitPoints(float value)
    {
        mHitPoints = value;
    }

    public float GetSpiritDamage()
    {
        return mSpiritDamage;
    }

    public void SpiritUsed()
    {
        mCurrentSpirit = 0.0f;
    }

    public void AddSpirit(float value)
    {
        mCurrentSpirit += value;
    }

    public void AddAbilityCharge(float value)
    {
        mAbilityCharge += value;
    }

    public void AbilityUsed()
    {
        mAbilityCharge = 0.0f;
    }

    public void SetAbilityActive(bool active, float rechargeRate)
    {
        if (active)
        {
            mAbilityCharge = 1.0f;
        }
        else
        {
            mAbilityCharge = 0.0f;
        }
        mAbilityRechargeRate = rechargeRate;
    }

    /// <summary>
    /// Neither ability charge nor spirit is clamped. Spirit grows at 0.04 per unit plus any boost,
    /// so 25 units add 1.0.
    /// </summary>
    public void Update(float dTime, BaseBuff buffs)
    {
        Attack.Update(dTime);
        Defense.Update(dTime);
        Stamina.Update(dTime);
        Weight.Update(dTime);
        Agility.Update(dTime);
        Burst.Update(dTime);
        ImpactResist.Update(dTime);
        CollisionRadius.Update(dTime);

        if (mAbilityRechargeBoostTime > 0.0f)
        {
            mAbilityRechargeBoostTime -= dTime;
            if (mAbilityRechargeBoostTime <= 0.0f)
            {
                mAbilityRechargeBoost = 0.0f;
                mAbilityRechargeBoostTime = 0.0f;
            }
        }
        mAbilityCharge += dTime * (mAbilityRechargeRate + mAbilityRechargeBoost);
        if (mSpiritAbilityRechargeBoostTime > 0.0f)
        {
            mSpiritAbilityRechargeBoostTime -= dTime;
            if (mSpiritAbilityRechargeBoostTime <= 0.0f)
            {
                mSpiritAbilityRechargeBoost = 0.0f;
                mSpiritAbilityRechargeBoostTime = 0.0f;
            }
        }
        mCurrentSpirit += dTime * (mSpiritRate + mSpiritAbilityRechargeBoost);

        // Regeneration scales with the square of the time since the last HandleDamage relative to
        // StaminaMaxTime: halfway gives 0.25 of the full rate. The cap is k_healthCap, or the
        // current value if that is higher.
        float staminaPower = Stamina * Mathf.Pow(Mathf.Min(1f, mTimeSinceHit / GameTuningValues.Instance.StaminaMaxTime), 2f);
        float maxHitPoints = Mathf.Max(k_healthCap, mHitPoints);
        mHitPoints += dTime * staminaPower * GameTuningValues.Instance.StaminaFactor;
        mHitPoints = Mathf.Min(maxHitPoints, mHitPoints);
        mTimeSinceHit += dTime;
    }

    /// <summary>
    /// Restarts the stamina timer; once accumulated spirit damage exceeds 1, the blade is asked to
    /// explode.
    /// </summary>
    public void HandleDamage(float damage, float spiritDamage)
    {
        mTimeSinceHit = 0.0f;

        float hitPointLoss = GameTuningValues.Instance.HitDamageMultiplier * damage;

        mHitPoints -= hitPointLoss;
        mSpiritDamage += spiritDamage;

        if (mSpiritDamage > 1f)
        {
            mBlade.SetToExploding();
        }
    }

    /// <summary>
    /// A hitPower of p becomes 0.2 + 0.2p, so p = 1 gives 0.4. Lerp at 0.5 averages the plain and
    /// speed-scaled power: speed 3 gives 0.4 × 4 / 2 = 0.8, and a resist of 0.5 leaves 0.4. The
    /// value returned is before HitDamageMultiplier, and mTimeSinceHit is not restarted here.
    /// </summary>
    public float HandleHit(float hitPower, float speed)
    {
        hitPower = 0.2f + hitPower * 0.2f;
        float resist = Mathf.Min(Defense.GetValue() * mBlade.StabilityComponent.GetStabilityValue() * k_defenseFactor, 1f);
        float damage = Mathf.Lerp(hitPower, hitPower * speed, k_speedDamageFactor);
        damage *= 1f - resist; //stability and defense can zero the damage
        float hitPointLoss = GameTuningValues.Instance.HitDamageMultiplier * damage;

        mHitPoints -= hitPointLoss;

        // A large enough hit adds one point of spirit damage; reaching 4 clamps the total to 4 and
        // triggers SetToExploding.
        if (hitPointLoss >= GameTuningValues.Instance.SpiritHitThreshold)
        {
            mSpiritDamage += 1f;
            if (mSpiritDamage >= 4f)
            {
                mSpiritDamage = 4f;
                mBlade.SetToExploding();
            }
        }

        return damage;
    }

    /// <summary>
    /// Sets the strength and adds to the remaining time, so repeated boosts extend the duration but
    /// not the strength.
    /// </summary>
    public void GiveAbilityBoost()
    {
        mAbilityRechargeBoost = k_AbilityRechargeBoostStr;
        mAbilityRechargeBoostTime += k_AbilityRechargeBoostDur;
    }

    public void GiveSpiritAbilityBoost()
    {
        mSpiritAbilityRechargeBoost = k_SpiritAbilityRechargeBoostStr;
        mSpiritAbilityRechargeBoostTime += k_SpiritAbilityRechargeBoostDur;
    }
}
