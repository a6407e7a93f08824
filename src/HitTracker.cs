/*
 * Shows floating damage numbers for one player's blade: one for lost hit points and one for lost
 * burst resistance, read as 1 minus spirit damage. Each frame compares both readings with the
 * previous frame. Any loss is added in hundredths to a running total, and a 1.2 s counter
 * restarts. The total stays on screen, animated by ApplyAnimation, until the counter runs out
 * without a new loss, and then it clears.
 */
using UnityEngine;
using UnityEngine.UI;

public class HitTracker : MonoBehaviour {
	public const float ANIMATION_DELAY = 1.2f;
	public const float ANIMATE_IN = 0.25f;
	public const float ANIMATE_OUT = 0.25f;

	public int Player = 1;
	public Text Damage;
	public Text BurstDamage;

	private CanvasGroup damageCanvas;
	private CanvasGroup burstDamageCanvas;

	private float? lastHitPoints;
	private float? lastBurstHitPoints;
	private float counter;
	private float burstCounter;
	private bool firstBurst;
	private int damage;
	private int burstDamage;

	// Use this for initialization
	void OnEnable () {
		// Null readings make the first frame after enabling a baseline, so damage taken earlier is
		// never counted. Damage and BurstDamage need a CanvasGroup.
		lastHitPoints = null;
		lastBurstHitPoints = null;
		counter = 0;
		damage = 0;
		burstCounter = 0;
		burstDamage = 0;
		firstBurst = true;
		damageCanvas = Damage.GetComponent<CanvasGroup>();
		burstDamageCanvas = BurstDamage.GetComponent<CanvasGroup>();
	}

	private BeyBlade GetBlade () {
		if (Player == 1) {
			return BladeManager.Instance.GetLocalBlade();
		} else if (Player == 2) {
			return BladeManager.Instance.GetRemoteBlade();
		} else {
			return null;
		}
	}

	/// <summary>
	/// During the first ANIMATE_IN seconds after a hit (counter above 0.95), the alpha rises and
	/// the scale settles from 1.2 to 1. The last 0.25 s shrink and fade the text out as t² and t⁴.
	/// At t = 0.5 the intro gives scale 1.15 and alpha ≈ 0.94.
	/// </summary>
	private static void ApplyAnimation (Text text, CanvasGroup canvas, float counter, bool showIntro=true) {
		float intro = (ANIMATION_DELAY - ANIMATE_IN);
		if (showIntro && counter > intro) {
			float t = 1 - (counter - intro)/ANIMATE_IN;
			float scale = 1.2f - (Mathf.Pow(t, 2) * 0.2f);
			canvas.alpha = 1 - Mathf.Pow(1-t, 4);
			text.rectTransform.localScale = new Vector3(scale,scale,1f);
		} else if (counter < ANIMATE_IN) {
			float t = (counter/ANIMATE_IN);
			float scale = Mathf.Pow(t, 2);
			canvas.alpha = Mathf.Pow(t, 4);
			text.rectTransform.localScale = new Vector3(scale,scale,1f);
		} else {
			canvas.alpha = 1;
			text.rectTransform.localScale = new Vector3(1f, 1f, 1f);
		}
	}

	// Update is called once per frame
	void Update () {
		BeyBlade blade = GetBlade();
		if (blade == null) {
			return;
		}

		float hitPoints = blade.Attributes.GetHitPoints();
		if (lastHitPoints.HasValue && hitPoints < lastHitPoints.Value) {
			// Example: a drop from 0.75 to 0.5 adds 25. A hit inside the window adds to the shown
			// total and replays the intro.
			damage += Mathf.FloorToInt((lastHitPoints.Value - hitPoints)*100);
			counter = ANIMATION_DELAY;
		}
		lastHitPoints = hitPoints;

		float burstHitPoints = 1 - blade.Attributes.GetSpiritDamage();
		if (lastBurstHitPoints.HasValue && burstHitPoints < lastBurstHitPoints.Value) {
			firstBurst = burstDamage == 0;
			burstDamage += Mathf.FloorToInt((lastBurstHitPoints.Value - burstHitPoints)*100);
			burstCounter = ANIMATION_DELAY;
		}
		lastBurstHitPoints = burstHitPoints;

		// Running out zeroes the total, so the text hides on that same frame.
		if (counter > 0) {
			counter -= Time.deltaTime;
			if (counter <= 0) {
				damage = 0;
				counter = 0;
			}
		}

		if (burstCounter > 0) {
			burstCounter -= Time.deltaTime;
			if (burstCounter <= 0) {
				burstDamage = 0;
				burstCounter = 0;
			}
		}

		if (damage == 0) {
			damageCanvas.alpha = 0;
		} else {
			Damage.text = "-" + damage;
			ApplyAnimation(Damage, damageCanvas, counter);
		}

		if (burstDamage == 0) {
			burstDamageCanvas.alpha = 0;
		} else {
			BurstDamage.text = "-" + burstDamage;
			// Burst numbers skip the intro and appear at full size at once.
			ApplyAnimation(BurstDamage, burstDamageCanvas, burstCounter, false);
		}
	}
}
