/*
 * Generates random tournaments scaled to the player's blades and keeps one weekly tournament in
 * save data. GenerateTournament picks a restriction and a boss level no higher than the best top
 * part level the player owns. It then creates a boss and two to four opponents at that level, with
 * rewards that grow with the boss level. GetWeeklyTournament reuses the saved tournament until it
 * expires, then generates a new one with doubled rewards and saves it.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class TournamentManager
{

	static readonly string[] namePool =
	{
		"Battle",
		"Rumble",
		"Challenge",
		"Throwdown",
		"Survivor",
		"Bash",
		"Barrage",
		"Clash"	
	};
	
	public enum RestrictionType : byte
	{
		None,
		Level,
		BladeType,
		Spirit
	}
	
	private static TournamentManager s_Instance = null;
	
	public static TournamentManager Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new TournamentManager();
			}
			
			return s_Instance;
		}
	}
	
	#region tournament methods
	
	public string GetNameVariant(int index)
	{
		// Clamping maps an index outside the pool to the first or last name instead of throwing.
		return namePool[Mathf.Clamp(index, 0, namePool.Length - 1)].ToUpper();
	}
	
	public Tournament GetWeeklyTournament()
	{
		Tournament tourney = PlayerSaveDataManager.Instance.LoadTournament("WeeklyTournament");
		// A new tournament is generated when none is saved, when the saved one has no expiry, or
		// when its expiry has passed.
		if (tourney == null || !tourney.expires.HasValue || (DateTime.Now > tourney.expires.Value))
		{
			tourney = GenerateTournament(RestrictionType.None, true);
			// Expires at midnight starting the next Sunday. Example: on a Wednesday (day 3) it
			// adds 4 days; on a Sunday (day 0) it adds 7.
			tourney.expires = DateTime.Now.Date.AddDays(7 - (int)DateTime.Now.DayOfWeek);
			tourney.currencyReward *= 2;
			tourney.experienceReward *= 2;
			PlayerSaveDataManager.Instance.SaveTournament("WeeklyTournament", tourney);
		}
		return tourney;
	}
	
	/// <summary>
	/// Randomly generate conditions of the tournaments.
	/// Bosses are generated here
	/// </summary>
	public Tournament GenerateTournament(RestrictionType restrictionType, bool available)
	{
		Tournament newTournament = new Tournament();

		newTournament.restriction = restrictionType;
		if (newTournament.restriction == RestrictionType.None)
		{
			// The integer Range excludes its upper bound, so this picks Level, BladeType or
			// Spirit.
			newTournament.restriction = (RestrictionType)UnityEngine.Random.Range(1, 4);
		}
		
		var playerTops = new List<string>();
		var topLevel = 0;
		for (var i = 0; i < PlayerSaveDataManager.Instance.mBladeSlots.Count; i++)
		{
			string playerTop = BladeManager.Instance.GetBladeTop(PlayerSaveDataManager.Instance.GetBladeSlot(i).mTop).PartName;
			playerTops.Add(playerTop);
			// topLevel ends as the highest top part level across all blade slots.
			topLevel = Mathf.Max(PlayerSaveDataManager.Instance.GetBladeSlotTopPartLevel(i), topLevel);
		}
		
		var newTops = new List<string>();
		for (var i = 0; i < BladeManager.Instance.GetNumBladeTops(); i++)
		{
			var top = BladeManager.Instance.GetBladeTop(i).PartName;
			if (!playerTops.Contains(top)) newTops.Add(top);
		}
		
		//Spirit Level
		int bossLevel = UnityEngine.Random.Range(1, topLevel+1);
		// When the best top part is level 1, bossLevel can only be 1, so an available tournament
		// gets a blade-type restriction instead of a level one.
		if (available && topLevel == 1 && newTournament.restriction == RestrictionType.Level) newTournament.restriction = RestrictionType.BladeType;
		switch (newTournament.restriction)
		{
			case RestrictionType.Level:
				// An unavailable level tournament requires one level above the player's best,
				// capped at 5; for example, a best of 2 gives 3.
				if (!available) bossLevel = Mathf.Min(5, topLevel + 1);
				newTournament.requiredLevel = bossLevel;
				break;
			case RestrictionType.BladeType:
				newTournament.requiredType = (Ability.AbilityType)UnityEngine.Random.Range(0, 4);
				break;
			case RestrictionType.Spirit:
				// An unavailable spirit tournament prefers tops the player does not own, and falls
				// back to the player's own tops when none are left.
				var tops = (!available && newTops.Count > 0) ? newTops : playerTops;
				newTournament.requiredSpirit = tops[UnityEngine.Random.Range(0, tops.Count)];
				break;
		}
		
		newTournament.boss = BladeManager.Instance.GetRandomBlade(bossLevel);
		// Two to four opponents, since the upper bound is excluded.
		newTournament.opponents = new BladeDescription[UnityEngine.Random.Range(2, 5)];
		newTournament.nameVariant = UnityEngine.Random.Range(0, namePool.Length);
		
		for (var i = 0; i < newTournament.opponents.Length; i++)
			newTournament.opponents[i] = BladeManager.Instance.GetRandomBlade(bossLevel);
		
		// Example: boss level 3 gives an entry cost of 600; with 3 opponents the currency reward
		// is 2400 and the experience reward is 1200.
		newTournament.entryCost = 300 + (bossLevel * 100);
		newTournament.currencyReward = newTournament.entryCost * (newTournament.opponents.Length + 1);
		newTournament.experienceReward = newTournament.currencyReward / 2;
		return newTournament;
	}
	
	public Tournament[] GetChallenges()
	{
		// Returns null.
		return null;
	}
	#endregion
}
