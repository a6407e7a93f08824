/*
 * Turns the time left until a given date, measured against local now, into whole seconds plus
 * zero-padded day, hour, minute and second strings held in a TimeStamp.
 */
using UnityEngine;


public class TimerUtility
{
	public TimerUtility ()
	{}

	static public TimeStamp GetTimeRemaining(System.DateTime date) {

		System.DateTime now = System.DateTime.Now;
		System.TimeSpan ts = date.Subtract(now);
		TimeStamp res = new TimeStamp ();
		res.timeRemaining = (int)ts.TotalSeconds;

		int days = (int)ts.TotalDays;
		if (days > 9) {
			res.days = days.ToString();
		} else {
			if (days > 0) {
				res.days = "0" + days.ToString ();
			} else {
				res.days = "00";
			}
		}
		// Each unit is the truncated total minus the larger units already taken. For 1 d 2 h 3 min
		// 4 s, TotalHours 26.05 gives hours 2, then minutes 3 and seconds 4. Zero or below, as for
		// a past date, becomes "00", and days above 99 keep all their digits.
		int hours = (int)ts.TotalHours - days * 24;

			if (hours > 9) {
				res.hours = hours.ToString ();
			} else {
			if(hours > 0){
				res.hours = "0" + hours.ToString ();
			}else{
				res.hours = "00";
			}
			}
		int minutes = (int)ts.TotalMinutes - (1440 * days + 60 * hours);
			if (minutes > 9) {
				res.minutes = minutes.ToString ();
			} else {
			if(minutes > 0){
				res.minutes = "0" + minutes.ToString ();
			}else{
				res.minutes = "00";
			}
			}

		int seconds = (int)ts.TotalSeconds - (3600 * hours + 86400 * days + 60 * minutes);
			if (seconds > 9) {
				res.seconds = seconds.ToString ();
			} else {
				if(seconds > 0){
					res.seconds = "0" + seconds.ToString ();
				}else{
					res.seconds = "00";
				}
			}
		
		return res;
	}

}

public class TimeStamp
{
	public int timeRemaining;
	public string days;
	public string hours;
	public string minutes;
	public string seconds;

	public TimeStamp(){}

}
