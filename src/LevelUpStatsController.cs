using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One stat row of the level-up screen: the current amount, and a second bar that fills up to the
/// amount at the new level.
/// </summary>
public class LevelUpStatsController : MonoBehaviour
{
	[SerializeField] Image currentFill;
	[SerializeField] Image newFill;

	private float currentAmount;
	private float newAmount;
	private BasicTween fillTween;

	public void Init(float currentAmount, float newAmount)
	{
		this.currentAmount = currentAmount;
		this.newAmount = newAmount;

		currentFill.fillAmount = currentAmount;
		newFill.fillAmount = currentAmount;
		fillTween = null;
	}

	/// <summary>
	/// The new bar grows from the current amount after fuse seconds.
	/// </summary>
	public void FillMeter(float fuse)
	{
		fillTween = new BasicTween(currentAmount, newAmount, 0.75f, new EaseFuntion(Ease.QuartEaseOut), fuse);
		newFill.fillAmount = fillTween.value;
	}

	void Update()
	{
		if (fillTween != null)
		{
			newFill.fillAmount = fillTween.Update();
		}
	}
}
