/*
 * Ends a three-circle timing minigame by firing done once, when all three HitTimers report done;
 * the score is always 1.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TimingCircles : Minigame {
	public HitTimer Circle1;
	public HitTimer Circle2;
	public HitTimer Circle3;	
	
	private bool isDone;
	
	// Use this for initialization
	void Start () {
		
	}

	void Update() {
		if (!isDone && Circle1.IsDone() && Circle2.IsDone() && Circle3.IsDone()) {
			isDone = true;
			FireDone();
		}
	}
	
	public override float GetScore() {
		return 1f;
	}
}
