/*
 * Drives a UI fill bar, and optionally a button, from a live value chosen by Source. The value is
 * a stat of player 1's local blade or player 2's remote blade, or whether the player has passed a
 * win count. Each Update reads it through GetValue, maps it from 0..1 onto StartFill..EndFill and
 * writes it to the Image fill. The three animated sources share lastHitPoints, animatedValue,
 * animationStart and counter, so the shown value trails behind sudden changes instead of jumping.
 */
using UnityEngine;
using UnityEngine.UI;

public class Filler : MonoBehaviour {
	public const float ANIMATION_TIME = 0.4f;
	public const float ANIMATION_DELAY = 0.8f;
	/// <summary>
	/// A damage trail lasts this long in total: it holds for 0.8 s, then eases for 0.4 s.
	/// </summary>
	public const float ANIMATION_TOTAL = ANIMATION_TIME + ANIMATION_DELAY;

	public enum FillSource {
		Spirit,
		HitPoints,
		Ability1,
		SpiritDamage,
		Win1,
		Win2,
		AnimatedHitPoints,
		AnimatedSpiritDamage,
		AnimatedHitPointIncrease,
		Win3,
	}

	public int Player = 1;
	public FillSource Source;
	public bool AllOrNothing;
	public float StartFill = 0;
	public float EndFill = 1;

	/// <summary>
	/// Null until the first animated read, so that read snaps straight to the current value instead
	/// of animating from an older one.
	/// </summary>
	private float? lastHitPoints;
	private float animationStart;
	private float animatedValue;
	private float counter;

	private Image image;
	private Button button;

	/// <summary>
	/// Player 1 maps to the local blade and 2 to the remote one; any other number gives null, which
	/// GetValue turns into 0.
	/// </summary>
	private BeyBlade GetBlade () {
		if (Player == 1) {
			return BladeManager.Instance.GetLocalBlade();
		} else if (Player == 2) {
			return BladeManager.Instance.GetRemoteBlade();
		} else {
			return null;
		}
	}

	private float GetValue () {
		BeyBlade blade = GetBlade();
		if (blade == null) {
			return 0;
		}

		float value;

		switch (Source) {
		case FillSource.Spirit:
			return blade.Attributes.GetSpirit();
		case FillSource.HitPoints:
			return blade.Attributes.GetHitPoints();
		case FillSource.Ability1:
			return blade.Attributes.GetAbilityCharge();
		case FillSource.SpiritDamage:
			// Inverted so the bar empties as spirit damage grows.
			return 1 - blade.Attributes.GetSpiritDamage();
		// The win slots fill completely once the player's win count passes 0, 1 or 2 respectively.
		case FillSource.Win1:
			return MatchManager.Instance.GetPlayerWins(Player) > 0 ? 1f : 0f;
		case FillSource.Win2:
			return MatchManager.Instance.GetPlayerWins(Player) > 1 ? 1f : 0f;
		case FillSource.Win3:
			return MatchManager.Instance.GetPlayerWins(Player) > 2 ? 1f : 0f;
		case FillSource.AnimatedHitPoints:
			value = blade.Attributes.GetHitPoints();
			if (blade.GetState() == BeyBlade.BeyBladeState.DYING) {
				value = 0;
			}
			// Capped at 0.865, so full health never draws past that fraction of the bar.
			value = Mathf.Min(0.865f, value);
			if (!lastHitPoints.HasValue) {
				animatedValue = value;
				animationStart = animatedValue;
				counter = 0;
			} else if (value < lastHitPoints.Value) {
				if (counter <= 0) {
					animationStart = lastHitPoints.Value;
					animatedValue = lastHitPoints.Value;
					counter = ANIMATION_TOTAL;
				} else {
					animationStart = animatedValue;
					counter = ANIMATION_TOTAL;
				}
			} else {
				// A rise, or a finished trail, snaps to the new value. Otherwise the trail counts
				// down, holding while counter is at least 0.4 and then easing cubically toward
				// value. Example: 0.8 dropping to 0.5 sets counter to 1.2; 0.9 s later counter is
				// 0.3 and t = 0.75³ ≈ 0.42, so the bar shows 0.5 + 0.3 × 0.42 ≈ 0.63.
				if (value >= animatedValue || counter <= 0) {
					animatedValue = value;
					animationStart = value;
					counter = 0f;
				} else {
					counter -= Time.deltaTime;
					if (counter < ANIMATION_TIME) {
						float t = Mathf.Pow(counter / ANIMATION_TIME, 3);
						animatedValue = value + (animationStart - value) * t;
					}
				}
			}
			lastHitPoints = value;
			return animatedValue;
		// Mirror of the hit-point trail for increases: a rise eases up from the old value over 0.4
		// s with no hold, while drops snap.
		case FillSource.AnimatedHitPointIncrease:
			value = blade.Attributes.GetHitPoints();
			if (!lastHitPoints.HasValue) {
				animatedValue = value;
				animationStart = animatedValue;
				counter = 0;
			} else if (value > lastHitPoints.Value) {
				if (counter <= 0) {
					animationStart = lastHitPoints.Value;
					animatedValue = lastHitPoints.Value;
					counter = ANIMATION_TIME;
				} else {
					animationStart = animatedValue;
					counter = ANIMATION_TIME;
				}
			} else {
				if (value <= animatedValue || counter <= 0) {
					animatedValue = value;
					animationStart = value;
					counter = 0f;
				} else {
					counter -= Time.deltaTime;
					float t = Mathf.Pow(counter / ANIMATION_TIME, 3);
					animatedValue = value + (animationStart - value) * t;
				}
			}
			lastHitPoints = value;
			return animatedValue;
		// Same trail as AnimatedHitPoints, applied to inverted spirit damage and without the 0.865
		// cap.
		case FillSource.AnimatedSpiritDamage:
			value = 1 - blade.Attributes.GetSpiritDamage();
			if (!lastHitPoints.HasValue) {
				animatedValue = value;
				animationStart = animatedValue;
				counter = 0;
			} else if (value < lastHitPoints.Value) {
				if (counter <= 0) {
					animationStart = lastHitPoints.Value;
					animatedValue = lastHitPoints.Value;
					counter = ANIMATION_TOTAL;
				} else {
					animationStart = animatedValue;
					counter = ANIMATION_TOTAL;
				}
			} else {
				if (value >= animatedValue || counter <= 0) {
					animatedValue = value;
					animationStart = value;
					counter = 0f;
				} else {
					counter -= Time.deltaTime;
					if (counter < ANIMATION_TIME) {
						float t = Mathf.Pow(counter / ANIMATION_TIME, 3);
						animatedValue = value + (animationStart - value) * t;
					}
				}
			}
			lastHitPoints = value;
			return animatedValue;
		default:
			return 0;
		}
	}

	private void Start () {
		// Either component may be missing; Update checks both before using them.
		image = GetComponent<Image>();
		button = GetComponent<Button>();
	}

	private void Update () {
		float value = GetValue();
		// AllOrNothing shows an empty bar until the raw value reaches 1. The mapping then turns,
		// for example with StartFill 0.2 and EndFill 0.8, a raw 0.5 into 0.5 and a raw 1 into 0.8.
		if (value < 1 && AllOrNothing) {
			value = 0;
		}
		value = StartFill + (EndFill - StartFill) * value;
		if (image) {
			image.fillAmount = value;
		}
		if (button) {
			// Compares the mapped value, so an EndFill below 1 keeps the button disabled.
			button.enabled = value >= 1;
		}
	}
}
