using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Headline of the level-up screen: the part's name and its new level.
/// </summary>
public class LevelUpStatsHeadline : MonoBehaviour
{
	[SerializeField] Text levelText;
	[SerializeField] Text partNameText;

	public void Init(int level, string partName)
	{
		levelText.text = level.ToString();
		partNameText.text = partName.ToUpper();
	}
}
