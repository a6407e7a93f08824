/*
 * Runs a timing mini-game. A dot spins around a circle, one target arc at a time fades in ahead of
 * it, and the player must click while a 24-degree window around the dot overlaps that arc. Update
 * advances the dot, steps each Target's state machine and activates a random target whenever none
 * is live. HandleClick forwards a click to every target. Targets report back through RecordHit and
 * RecordMiss, which move the shared speed between MinSpeed and MaxSpeed and add to the score.
 * Enter resets targets, angle, speed and score for each session.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class SpiritMiniGame : DialogController
{
	public Image Dot;
	public Image Area1;
	public Image Area2;
	public Image Area3;
	public Image Area4;
	private RectTransform dotRect;

	/// <summary>
	/// Dot rotation in degrees. Update only decreases it, so after the modulo it stays in (-360,
	/// 0].
	/// </summary>
	private float angle;
	private float currentSpeed;
	/// <summary>
	/// Sum of per-hit rewards, each equal to currentSpeed / MinSpeed at the moment of the hit.
	/// </summary>
	private float score;

	public float MinSpeed = 200f;
	public float MaxSpeed = 440f;
	public float SpeedIncrement = 40f;

	private List<Target> targets = new List<Target>();

	public enum State
	{
		Active,
		Inactive,
		Appearing,
		Hit,
		Missed
	};

	/// <summary>
	/// One hittable arc. Its edges sit at angle - maxAngle and angle - minAngle, so its width is
	/// maxAngle - minAngle degrees.
	/// </summary>
	public class Target
	{
		private const float QUICK_TRANSITION = 0.25f;
		private const float SLOW_TRANSITION = 0.5f;

		private SpiritMiniGame parent;
		private RectTransform rectTransform;
		private bool wasTouching;

		public State State { get; private set; }

		private Image image;

		private float angle;
		private float minAngle;
		private float maxAngle;
		private float stateCounter;

		private static readonly Color COLOR_NORMAL = new Color(1f, 1f, 1f);
		private static readonly Color COLOR_OVER = new Color(152.0f/255f, 247.0f/255f, 252.0f/255f);
		/// <summary>
		/// Hit and missed colors have zero alpha, which HandleTransition reads as a fade-out toward
		/// that tint.
		/// </summary>
		private static readonly Color COLOR_HIT = new Color(0.25f, 1f, 0.25f, 0f);
		private static readonly Color COLOR_MISSED = new Color(0.4f, 0.4f, 0.4f, 0f);

		public Target(SpiritMiniGame parent, Image image, float minAngle, float maxAngle)
		{
			this.parent = parent;
			this.image = image;
			this.rectTransform = this.image.GetComponent<RectTransform>();
			this.minAngle = minAngle;
			this.maxAngle = maxAngle;
		}

		public void Activate(float minAngle, float maxAngle)
		{
			this.State = State.Appearing;
			this.stateCounter = 0;
			this.image.color = Color.clear;
			this.image.gameObject.SetActive(true);
			// Puts the arc's lower edge (angle - this.maxAngle) 45 to 135 degrees past the
			// window's upper edge. For example, a window max of 12 and a random value of 0.5 put
			// the lower edge at 102.
			this.angle = maxAngle + this.maxAngle + 90f * UnityEngine.Random.value + 45f;
			this.rectTransform.localEulerAngles = new Vector3(0, 0, angle);
			// Cleared so a fresh target cannot be counted as missed before the window has reached
			// it.
			wasTouching = false;
		}

		/// <summary>
		/// The counter accumulates frame time; once it passes the transition length, the state
		/// changes and the final color is set exactly. Before that, alpha follows the target color:
		/// alpha 0 means fade out (1 - t/transition), anything else fades in. For example, 0.1 s
		/// into a 0.25 s transition gives alpha 0.4 fading in, or 0.6 fading out.
		/// </summary>
		public void HandleTransition(State nextState, Color color,
			float transition)
		{
			this.stateCounter += Time.deltaTime;

			if(this.stateCounter > transition)
			{
				this.State = nextState;
				this.stateCounter = 0;
				this.image.color = color;
			}
			else
			{
				float alpha;
				
				if(color.a == 0)
				{
					alpha = 1f - this.stateCounter/transition;
				}
				else
				{
					alpha = this.stateCounter/transition;
				}

				this.image.color =
					new Color(color.r, color.g, color.b, alpha);
			}
		}
	
		/// <summary>
		/// Signs that differ mean the angle lies between the edges on some arc, and the half-width
		/// test picks the short one. For Area2 at angle 100 (edges 75 and 125, half-width 25),
		/// query 90 gives -15 and 35, so true. Query 280 gives 155 and -155: the signs differ, but
		/// both exceed 25, so false.
		/// </summary>
		public bool IsAngleContained(float angle)
		{
			float diff = (this.maxAngle - this.minAngle) / 2f;
			float d1 = Mathf.DeltaAngle(angle, this.angle-this.maxAngle);
			float d2 = Mathf.DeltaAngle(angle, this.angle-this.minAngle);

			return (Mathf.Sign(d1) != Mathf.Sign(d2)) &&
				(Mathf.Abs(d1) < diff || Mathf.Abs(d2) < diff);
		}

		public bool IsAnglePassed(float angle)
		{
			float d1 = Mathf.DeltaAngle(angle, this.angle-this.maxAngle);
			float d2 = Mathf.DeltaAngle(angle, this.angle-this.minAngle);

			return d1 < 0 && d2 < 0;
		}

		public void Update(float minAngle, float maxAngle)
		{
			switch(this.State)
			{
			case State.Appearing:
				// Transition from nothing into the normal color
				HandleTransition(State.Active, COLOR_NORMAL, QUICK_TRANSITION);
				break;
			case State.Missed:
				// Spirit was missed, do the shooting thing
				HandleTransition(State.Inactive, COLOR_MISSED, QUICK_TRANSITION);

				break;
			case State.Hit:
				// Spirit was hit, do the shooting thing
				HandleTransition(State.Inactive, COLOR_HIT, SLOW_TRANSITION);
				break;
			case State.Active:
				// Testing only the window's two edges is enough, because every arc (26 to 108
				// degrees) is wider than the 24-degree window.
				if(IsAngleContained(minAngle) || IsAngleContained(maxAngle))
				{
					wasTouching = true;
					image.color = COLOR_OVER;
				}
				else if(wasTouching)
				{
					// The window overlapped earlier and has now left without a click, which counts
					// as a miss. Zeroing the counter starts the fade-out from full opacity.
					this.State = State.Missed;

					parent.RecordMiss();

					stateCounter = 0;
				}
				else
				{
					image.color = COLOR_NORMAL;
				}
				break;
			}
		}

		public void Click(float minAngle, float maxAngle)
		{
			// Only an active target reacts, so clicks while the target is appearing or fading cost
			// nothing. A click outside the window while active is a miss.
			if(this.State == State.Active)
			{
				if(IsAngleContained(minAngle) || IsAngleContained(maxAngle))
				{
					this.State = State.Hit;

					parent.RecordHit();
				}
				else
				{
					this.State = State.Missed;

					parent.RecordMiss();
				}

				this.stateCounter = 0;
			}
		}

		public void Reset()
		{
			image.gameObject.SetActive(false);
			this.State = State.Inactive;
			this.stateCounter = 0;
		}
	}

	// Use this for initialization
	void Start ()
	{
		this.dotRect = Dot.GetComponent<RectTransform>();

		// Arc bounds relative to each target's angle, giving widths of 26, 50, 77 and 108 degrees.
		targets.Add(new Target(this, Area1, -15f, 11f));
		targets.Add(new Target(this, Area2, -25f, 25f));
		targets.Add(new Target(this, Area3, -36f, 41f));
		targets.Add(new Target(this, Area4, -54f, 54f));

		foreach(Target target in targets)
		{
			target.Reset();
		}

		currentSpeed = MinSpeed;
	}

	public override void Enter()
	{
		base.Enter();

		foreach(Target target in targets)
		{
			target.Reset();
		}

		this.angle = 0f;
		this.currentSpeed = MinSpeed;
		score = 0;

		this.Entered();
	}

	// Update is called once per frame
	void Update ()
	{
		// The dot turns in the negative direction at currentSpeed degrees per second. C# % keeps
		// the sign, so angle stays in (-360, 0].
		angle -= Time.deltaTime * currentSpeed;
		angle = angle % 360f;
		dotRect.localEulerAngles = new Vector3(0, 0, angle);

		float min = angle-12f;
		float max = angle+12f;

		// Counted before each target's Update, so a target that finishes fading this frame still
		// counts and the next one appears a frame later. A new target is activated only when none
		// is live, so at most one is live at a time.
		int liveTargets = 0;

		foreach(Target target in targets)
		{
			if(target.State != State.Inactive)
			{
				liveTargets++;
			}

			target.Update(min, max);
		}

		if(liveTargets == 0)
		{
			targets[UnityEngine.Random.Range(0, targets.Count)].
				Activate(min, max);
		}
	}

	public void RecordHit()
	{
		// With the defaults, the reward is 1 at speed 200 and 2.2 at 440. Speed climbs 40 per hit,
		// so six straight hits take 200 to the 440 cap.
		score += currentSpeed / MinSpeed;

		currentSpeed += SpeedIncrement;
		currentSpeed = Mathf.Min(currentSpeed, MaxSpeed);
	}

	public void RecordMiss()
	{
		// The mirror of RecordHit, clamped at MinSpeed; the score is left unchanged.
		currentSpeed -= SpeedIncrement;
		currentSpeed = Mathf.Max(currentSpeed, MinSpeed);
	}

	public float GetScore()
	{
		return score;
	}

	public void HandleClick()
	{
		// Same window as Update, built from the dot angle of the last frame.
		float min = angle-12f;
		float max = angle+12f;

		foreach(Target target in targets)
		{
			target.Click(min, max);
		}
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);

		this.Exited();
	}
}
