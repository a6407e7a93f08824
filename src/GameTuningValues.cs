/*
 * Gameplay tuning numbers live in public fields so they can be set on the component, and the
 * component is reachable through a static Instance.
 */
using UnityEngine;

public class GameTuningValues : MonoBehaviour
{
	/// <summary>
	/// Assigned in Start. If more than one component exists, the last to start replaces the earlier
	/// ones.
	/// </summary>
	private static GameTuningValues s_Instance = null;
	
	public int 		SimulateRounds = 100;
	public int		SimulateFPS = 30;
	
	public float 	BladeSpeedMultiplier = 6.0f;
	public float 	BladeSpeedMinimum = 1.0f;
	public float 	BladeSpinSpeedMultiplier = 1.75f;
	
	public float 	GameSpeedMultiplier = 1.0f;
	
	public float 	HitDamageMultiplier = 1.0f;
	
	public float	SpiritHitThreshold = 0.15f;
	
	public float	StaminaFactor = 0.04f;
	public float	StaminaMaxTime = 6f;
	
    public float    MinEncounterTime = 1.0f;
    public float    EncounterVarianceTime = 5.0f;
    public float    MaxChance = 0.4f;
    
    public float    BaseDamage = 0.15f;
    public float    BaseAttack = 0.3f;
    public float    DamageVariance = 0.2f;
    public float    BaseDefense = 0.30f;
    public float    DefenseFactor = 0.6f;
	
	public float	BaseSpiritDamage = 0.25f;
	public float	SpiritDamageVariance = 0.15f;
    public float    SpiritAttackMultiplier = 4;
    
    public float    PartialDamage = 0.250f;
    public float    IncidentalDamage = 0.250f;
    
    public float    ForcedAttackThreshold = 0.15f;

	public static GameTuningValues Instance
	{
        get
        {
    		return s_Instance;
        }
	}
	
	/// <summary>
	/// Because this runs in Start rather than Awake, code that reads Instance before this component
	/// has started gets null.
	/// </summary>
	void Start()
	{
		s_Instance = this;
	}
	
}
