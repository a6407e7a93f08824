/*
 * Fills the level-up results screen from the shared MatchResultModel. The headline gets the new
 * level and part name, then six stat meters are set up and filled.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelUpStats : MonoBehaviour
{
	// Headline
	[SerializeField] LevelUpStatsHeadline headline;

	// Stats
	[SerializeField] LevelUpStatsController attackStats;
	[SerializeField] LevelUpStatsController staminaStats;
	[SerializeField] LevelUpStatsController defenseStats;
	[SerializeField] LevelUpStatsController weightStats;
	[SerializeField] LevelUpStatsController agilityStats;
	[SerializeField] LevelUpStatsController burstStats;

	MatchResultModel model;
	List<LevelUpStatsController> stats;

	public void Open()
	{
		model = MatchResultModel.Instance;

		headline.Init(model.CurrentLevelUpPartLevel, model.CurrentLevelUpPart.PartName);

		InitStats();
	}

	// Stats
	private void InitStats()
	{
		// Rebuilt on every Open, so repeated opens don't list the meters twice.
		stats = new List<LevelUpStatsController>();

		BladePart newPart = model.CurrentLevelUpPart;

		// Uses the bonus for the level after the part's current one. Every stat is base × 0.1 ×
		// that bonus, so Attack 50 with a bonus of 1.2 gives 6.
		float levelMultiplier = PlayerSaveDataManager.GetLevelBonus(newPart.Level + 1);

		float attackValue = newPart.Attack * 0.1f * levelMultiplier;
		float defenseValue = newPart.Defense * 0.1f * levelMultiplier;
		float staminaValue = newPart.Stamina * 0.1f * levelMultiplier;
		float weightValue = newPart.Weight * 0.1f * levelMultiplier;
		float agilityValue = newPart.Agility * 0.1f * levelMultiplier;
		float burstValue = newPart.Burst * 0.1f * levelMultiplier;

		// Each meter gets the part's matching Amount field alongside the computed value.
		attackStats.Init(newPart.AttackAmount, attackValue);
		defenseStats.Init(newPart.DefenseAmount, defenseValue);
		staminaStats.Init(newPart.StaminaAmount, staminaValue);
		weightStats.Init(newPart.WeightAmount, weightValue);
		agilityStats.Init(newPart.AgilityAmount, agilityValue);
		burstStats.Init(newPart.BurstAmount, burstValue);

		stats.Add(attackStats);
		stats.Add(defenseStats);
		stats.Add(staminaStats);
		stats.Add(weightStats);
		stats.Add(agilityStats);
		stats.Add(burstStats);

		// All six meters start filling with the same fuse of 1.25, in the order they were added.
		FillStats(1.25f);
	}

	void FillStats(float fuse)
	{
		for (int i=0; i<stats.Count; i++)
		{
			stats[i].FillMeter(fuse);
		}
	}
}
