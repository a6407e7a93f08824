/*
 * Picks a random score at Start and raises Done on the frame in which its timer passes three
 * seconds.
 */
using UnityEngine;

public class PlaceholderMinigame : Minigame
{
	float timer;
    float score;
	
    public override float GetScore() { return score; }
	
	void Start() {
		timer = 0;
		
		// Generate random score
		int rand = Random.Range(0, 10);
		// Out of 0 to 9: 0 gives 0.25 (1 in 10), 1 to 3 give 0.5 (3 in 10), 4 to 7 give 0.75 (4 in
		// 10), and 8 to 9 give 1.0 (2 in 10).
		if (rand == 0)
			score = 0.25f;
		else if (rand >= 1 && rand <= 3)
			score = 0.5f;
		else if (rand >= 4 && rand <= 7)
			score = 0.75f;
		else if (rand >= 8 && rand <= 9)
			score = 1.0f;
	}
	
	void Update() {
		if (timer < 3 && timer + Time.deltaTime > 3)
			FireDone();
		timer += Time.deltaTime;
	}
}
