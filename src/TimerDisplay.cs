/*
 * Shows a countdown to an end time in hours, minutes and seconds, refreshed each frame after Init.
 * Once the remaining time is negative it shows zeros and reports Complete. Close stops the updates
 * and clears that flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TimerDisplay : MonoBehaviour {
	[SerializeField]
	private Text hoursText;
	[SerializeField]
	private Text minutesText;
	[SerializeField]
	private Text secondsText;

	private DateTime endTime;
	private bool init = false;
	private bool _complete;
	public bool Complete {
		get {
			return _complete;
		}
	}

	public void Init(DateTime endTime) {
		this.endTime = endTime;
		init = true;
	}

	public void Close() {
		init = false;
		_complete = false;
	}

	private void Update() {
		if(!init) {
			return;
		}
		TimeStamp timestamp = TimerUtility.GetTimeRemaining(endTime);
		// Complete is recomputed every frame, so a later end time passed to Init clears it again.
		if(timestamp.timeRemaining < 0) {
			hoursText.text = "00";
			minutesText.text = "00";
			secondsText.text = "00";
			_complete = true;
		} else {
			_complete = false;
			hoursText.text = timestamp.hours;
			minutesText.text = timestamp.minutes;
			secondsText.text = timestamp.seconds;
		}
	}
}
