/*
 * Shows a stat as three fill bars: the base value, a green gain or a red loss, each easing toward
 * its target.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStatBar : MonoBehaviour
{
	public Text StatName;
	public Image RedFillBar;
	public Image GreenFillBar;
	public Image NormalFillBar;
	private float targetNormalFill;
	private float targetGreenFill;
	private float targetRedFill;

	private void Start(){}

	private void Update(){
		// Each fill moves 20 percent of the remaining gap per frame, so the easing speed follows
		// the frame rate.
		NormalFillBar.fillAmount += (targetNormalFill - NormalFillBar.fillAmount) * 0.2f;
		GreenFillBar.fillAmount += (targetGreenFill - GreenFillBar.fillAmount) * 0.2f;
		RedFillBar.fillAmount += (targetRedFill - RedFillBar.fillAmount) * 0.2f;
	}

	public void SetName(string statName){
		StatName.text = statName;
	}

	public void SetValue(float baseVal, float diffValue, bool animate = true){
		// Inputs are doubled, so 0.5 fills a bar. With a base of 0.3, a diff of +0.1 sets normal
		// 0.6 and green 0.8, while -0.1 sets normal 0.4 and red 0.6.
		baseVal *= 2f;
		diffValue *= 2f;

		if( diffValue > 0){
			targetNormalFill = baseVal;
			targetGreenFill = baseVal + diffValue;
			targetRedFill = 0;
		}else if( diffValue < 0){
			targetNormalFill = baseVal + diffValue;
			targetGreenFill = 0;
			targetRedFill = baseVal;
		}else{
			targetNormalFill = baseVal;
			targetGreenFill = 0;
			targetRedFill = 0;
		}

		if(!animate){
			NormalFillBar.fillAmount = targetNormalFill;
			GreenFillBar.fillAmount = targetGreenFill;
			RedFillBar.fillAmount = targetRedFill;
		}
	}
}
