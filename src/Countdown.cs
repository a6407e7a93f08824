/*
 * Shows the time left until the SetTarget time as two-digit days, hours, minutes and seconds,
 * refreshed each frame, and all zeros once that time has passed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Countdown : MonoBehaviour {

	public Text days;
	public Text hours;
	public Text minutes;
	public Text seconds;

	DateTime targetTime;

	public void SetTarget(DateTime targetTime)
	{
		this.targetTime = targetTime;
	}

	void Update()
	{
		if (targetTime < DateTime.Now) {
			days.text = hours.text = minutes.text = seconds.text = "00";
		} else {
			TimeSpan delta = targetTime - DateTime.Now;
			days.text = delta.Days.ToString ("00");
			hours.text = delta.Hours.ToString ("00");
			minutes.text = delta.Minutes.ToString ("00");
			seconds.text = delta.Seconds.ToString ("00");
		}
	}
}
