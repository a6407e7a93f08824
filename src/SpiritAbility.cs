using UnityEngine;

/// <summary>
/// The spirit move of a top, an asset loaded from Abilities/Spirits/&lt;BladeLayer.SpiritAbilityName&gt;.
/// Use starts the move's AI scenario; the move is active until that scenario finishes.
/// </summary>
public class SpiritAbility : ScriptableObject
{
    /// <summary>
    /// The AI scenario that plays the move.
    /// </summary>
    public AIScenario.AIScenarioType Scenario = AIScenario.AIScenarioType.WYVERN;

    public void Use(BeyBlade owner)
    {
        throw new System.NotImplementedException();
    }

    public bool IsActive()
    {
        throw new System.NotImplementedException();
    }

    public void HandleImpact(Vector3 pos)
    {
        throw new System.NotImplementedException();
    }

    public void HandleAIScenarioFinished(AIScenario.AIScenarioType type)
    {
        throw new System.NotImplementedException();
    }

    public void SetMinigameScore(float score)
    {
        throw new System.NotImplementedException();
    }

    public void TriggerAttack()
    {
        throw new System.NotImplementedException();
    }
}
