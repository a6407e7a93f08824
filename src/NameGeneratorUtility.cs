/*
 * Holds two fixed lists of 13 words each and returns a word by index or at random. The random
 * versions also output the chosen index. Callers can keep that index and later get the same word
 * back with GetFirstName or GetSecondName.
 */
using UnityEngine;
using System.Collections.Generic;

public class NameGeneratorUtility
{
	public enum NameType {
		First,
		Second
	}
	static List<string> firstNameList = new List<string>() { "Super", "Ultra", "Unstoppable", "Glorious", "Outstanding", "Divine", "Sensational", "Superb", 
		"Marvelous", "Magificent", "Smashing", "Epic", "Elite" };
	static List<string> secondNameList = new List<string>() { "Ripper", "Scythe", "Sickle", "Blade", "Dagger", "Sabre", "Inferno", "Flare", "Blaze", 
		"Magma", "Iron", "Destroyer", "Warrior" };

	public static string GetRandomFirstName(out int value)
	{
		// The integer Random.Range excludes its upper bound, so value runs from 0 to 12 here.
		value = Random.Range(0, firstNameList.Count);
		return firstNameList[value];
	}

	public static string GetRandomSecondName(out int value)
	{
		value = Random.Range(0, secondNameList.Count);
		return secondNameList[value];
	}

	public static string GetFirstName(int value)
	{
		return firstNameList[value];
	}
	
	public static string GetSecondName(int value)
	{
		return secondNameList[value];
	}
}
