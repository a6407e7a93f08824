/*
 * Holds one tournament's restriction, rewards, optional expiry, boss and opponent blades.
 * GenerateTitle builds its display title, and Save and Load map each field to a named field of a
 * save record. Load reads back exactly the names Save writes. The opponent count is stored first,
 * so Load can size the array before reading Opponent0 up to the last index. An expiry is written
 * only when one exists, behind a flag that Load checks.
 */
using System;

public class Tournament
{
	public bool completed = false;
	public int nameVariant;

	public int entryCost;
	public int currencyReward;
	public int experienceReward;

	/// <summary>
	/// Of the restriction values, only Level and BladeType change the title; Spirit and None add
	/// nothing there.
	/// </summary>
	public TournamentManager.RestrictionType restriction = TournamentManager.RestrictionType.None;
	public Ability.AbilityType requiredType;
	public string requiredSpirit;
	public int requiredLevel = 0;
	public DateTime? expires = null;

	public BladeDescription boss;
	public BladeDescription[] opponents;
	
	public Tournament() { }
	
	public Tournament(SaveLoadManager.SaveLoadRecord record) { Load(record); }
	
	public string GenerateTitle(string separator)
	{
		// Example: with separator " - ", a Level restriction, requiredLevel 3 and nameVariant 0,
		// the title is the boss top name in capitals followed by " - LEVEL 3 - BATTLE".
		string title = BladeManager.Instance.GetTopPartName(boss.Top.ObjectName).ToUpper();
		switch (restriction)
		{
			case TournamentManager.RestrictionType.Level:
				title += String.Format("{0}LEVEL {1}", separator, requiredLevel);
				break;
			case TournamentManager.RestrictionType.BladeType:
				switch (requiredType)
				{
					case ( Ability.AbilityType.ATTACK ):
						title += String.Format("{0}ATTACK", separator);
						break;
					case ( Ability.AbilityType.DEFEND ):
						title += String.Format("{0}DEFENSE", separator);
						break;
					case ( Ability.AbilityType.STAMINA ):
						title += String.Format("{0}STAMINA", separator);
						break;
					// Any type other than the three named ones is shown as BALANCE.
					default:
						title += String.Format("{0}BALANCE", separator);
						break;
				}
				break;
		}
		title += String.Format("{0}{1}", separator, TournamentManager.Instance.GetNameVariant(nameVariant));
		return title;
	}
	
	#region IO
	
	public void Save(SaveLoadManager.SaveLoadRecord record)
	{
		record.GetSaveLoadField("Completed", true).Boolean = completed;
		record.GetSaveLoadField("NameVariant", true).Integer = nameVariant;
		
		record.GetSaveLoadField("EntryCost", true).Integer = entryCost;
		record.GetSaveLoadField("CurrencyReward", true).Integer = currencyReward;
		record.GetSaveLoadField("ExperienceReward", true).Integer = experienceReward;
		
		// The byte-backed enum is widened to an int here; Load narrows it back through byte.
		record.GetSaveLoadField("Restriction", true).Integer = (byte)restriction;
		record.GetSaveLoadField("RequiredType", true).Integer = (int)requiredType;
		// A null spirit is written as an empty string.
		record.GetSaveLoadField("RequiredSpirit", true).String = requiredSpirit ?? string.Empty;
		record.GetSaveLoadField("RequiredLevel", true).Integer = requiredLevel;
		// The flag is written on every save, so Load can tell whether an Expires field exists.
		record.GetSaveLoadField("HasExpiration", true).Boolean = expires.HasValue;
		if (expires.HasValue) record.GetSaveLoadField("Expires", true).Date = expires.Value;
		
		// boss and opponents must be set before saving.
		boss.Save(record.GetSaveLoadField("Boss", true));

		record.GetSaveLoadField("OpponentCount", true).Integer = opponents.Length;
		
		for (var i = 0; i < opponents.Length; i++)
		{
			opponents[i].Save(record.GetSaveLoadField("Opponent"+i, true));
		}
	}
	
	public void Load(SaveLoadManager.SaveLoadRecord record)
	{
		completed = record.GetSaveLoadField("Completed", true).Boolean;
		nameVariant = record.GetSaveLoadField("NameVariant", true).Integer;

		entryCost = record.GetSaveLoadField("EntryCost", true).Integer;
		currencyReward = record.GetSaveLoadField("CurrencyReward", true).Integer;
		experienceReward = record.GetSaveLoadField("ExperienceReward", true).Integer;
		
		restriction = (TournamentManager.RestrictionType)(byte)record.GetSaveLoadField("Restriction", true).Integer;
		requiredType = (Ability.AbilityType)record.GetSaveLoadField("RequiredType", true).Integer;
		requiredSpirit = record.GetSaveLoadField("RequiredSpirit", true).String;
		requiredLevel = record.GetSaveLoadField("RequiredLevel", true).Integer;
		// Without the flag, expires keeps its current value, which is null on a freshly
		// constructed instance.
		if (record.GetSaveLoadField("HasExpiration", true).Boolean) expires = record.GetSaveLoadField("Expires", true).Date;
		
		boss = new BladeDescription(record.GetSaveLoadField("Boss", true));
		// The stored count sizes the array, and the loop reads each Opponent field by index.
		opponents = new BladeDescription[record.GetSaveLoadField("OpponentCount", true).Integer];
		
		for (var i = 0; i < opponents.Length; i++)
		{
			opponents[i] = new BladeDescription(record.GetSaveLoadField("Opponent" + i, true));
		}
	}
	#endregion
}
