using UnityEngine;

/// <summary>
/// The spirit move of a top, an asset loaded from Abilities/Spirits/&lt;BladeLayer.SpiritAbilityName&gt;.
/// Use puts up the spirit overlay and starts the move's AI scenario, whose setup lets the overlay
/// give way to the attack (TriggerAttack); the move is active until that scenario finishes. If the attack hit, the rival then takes one Full hit times
/// SpiritAttackMultiplier times the spirit minigame score.
/// </summary>
public class SpiritAbility : ScriptableObject
{
    /// <summary>
    /// The AI scenario that plays the move.
    /// </summary>
    public AIScenario.AIScenarioType Scenario = AIScenario.AIScenarioType.WYVERN;
    /// <summary>
    /// The overlay played over the UI camera when the move starts, mirrored for the opponent.
    /// </summary>
    public Spirit SpiritEffect;

    private BeyBlade mOwner;
    private bool mActive = false;
    private int mHits;
    private Vector3 mHitPos;
    /// <summary>
    /// 1 unless a spirit minigame result arrives.
    /// </summary>
    private float mScore;
    private Spirit mSpirit;

    /// <summary>
    /// Every peer marks the move active; only the server or single player starts the scenario,
    /// whose message starts it everywhere.
    /// </summary>
    public void Use(BeyBlade owner)
    {
        mOwner = owner;
        mActive = true;
        mHits = 0;
        mScore = 1.0f;
        mSpirit = (Spirit)EffectManager.Instance.PlayEffect(SpiritEffect, null, null, UIManager.Instance.UICameraTransform);
        mSpirit.SwitchSide = owner != BladeManager.Instance.GetLocalBlade();
        if (NetworkConnectionManager.Instance.IsServer() || !NetworkConnectionManager.Instance.IsMultiplayer())
        {
            AIBrain.Instance.RunAIScenario(Scenario, owner, BladeManager.Instance.GetOtherBlade(owner));
        }
    }

    public bool IsActive()
    {
        return mActive;
    }

    /// <summary>
    /// A hit of the move (a clash or one of its projectiles) on the rival.
    /// </summary>
    public void HandleImpact(Vector3 pos)
    {
        if (mActive)
        {
            mHits++;
            mHitPos = pos;
        }
    }

    /// <summary>
    /// Ends the move when its own scenario ends. The damage is worked out by the server or single
    /// player and sent, and only while both blades are still fighting.
    /// </summary>
    public void HandleAIScenarioFinished(AIScenario.AIScenarioType type)
    {
        if (!mActive || type != Scenario)
        {
            return;
        }
        mActive = false;
        TriggerAttack();

        BeyBlade rival = BladeManager.Instance.GetOtherBlade(mOwner);
        if (mHits > 0 &&
            mOwner.GetState() == BeyBlade.BeyBladeState.ACTIVE && rival.GetState() == BeyBlade.BeyBladeState.ACTIVE &&
            (NetworkConnectionManager.Instance.IsServer() || !NetworkConnectionManager.Instance.IsMultiplayer()))
        {
            float damage;
            float spiritDamage;
            EncounterComponent.CalculateDamage(mOwner, rival, EncounterComponent.DamageType.Full, out damage, out spiritDamage);
            float strength = GameTuningValues.Instance.SpiritAttackMultiplier * mScore;
            NetworkMessageManager.Instance.SendMessage(NetworkMessageIds.BLADE_DAMAGE_MESSAGE_ID,
                new BladeDamageMessage(mOwner.Id, 0.0f, 0.0f, rival.Id, damage * strength, spiritDamage * strength, mHitPos), true);
        }
    }

    /// <summary>
    /// The spirit minigame's score, 0 to 1 or more, scales the move's damage.
    /// </summary>
    public void SetMinigameScore(float score)
    {
        mScore = score;
    }

    /// <summary>
    /// Lets the overlay go (and the slow motion it holds), so the attack plays at full speed.
    /// </summary>
    public void TriggerAttack()
    {
        if (mSpirit != null)
        {
            mSpirit.TriggerAttack();
            mSpirit = null;
        }
    }
}
