/*
 * Runs a shrinking-ring timing minigame in which the player taps while the indicator ring's scale
 * is within a target window. Update waits for Delay, then spins the background during an intro
 * while the foreground flickers in. The shrinking starts once the intro passes GAME_START, so it
 * overlaps the rest of the intro. GetRawScore turns the current scale into a score, Click locks it
 * in and shows feedback, and FireDone follows DoneTime later.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimingRing : Minigame {
	private const float SPIN_TIME = 1.0f;
	private const float FLICKER_START = 0.5f;
	private const float INTRO_TIME = 1.0f;
	private const float GAME_START = 0.5f;

	public GameObject TutorialPrompt;
	public Image Indicator;
	public GameObject Active;
	public GameObject Success;
	public GameObject Fail;
	public GameObject Background;
	public GameObject Foreground;

	public GameObject PerfectFeedback;
	public GameObject EarlyFeedback;
	public GameObject LateFeedback;

	public float StartScale = 6.0f;
	public float TotalTime = 3.0f;
	public float ScaleSpeed = 2.0f;
	public float OpacitySpeed = 3.0f;
	public float MaxScale = 1.23f;
	public float MinScale = 0.735f;
	public float AbsoluteMaxScale = 2.0f;
	public float AbsoluteMinScale = 0.6f;
	public float DoneTime = 0.75f;

	public float Delay;
	
	private bool clicked = false;
	private float time = 0.0f;
	private float score = 0.0f;
	
	private float wait;
	
	private bool done;
	private float doneCounter;
	private float introTimer = 0.0f;
	private bool waitingForTap;
	private RectTransform backgroundRect;
	private Flicker foregroundFlicker;

	/// <summary>
	/// Counts as tutorial if the base class says so, or in single-player while the ring tutorial
	/// flag is still unset.
	/// </summary>
	protected override bool IsInTutorial() {
		if (base.IsInTutorial()) return true;
		return 
			!NetworkConnectionManager.Instance.IsMultiplayer() &&
			!PlayerSaveDataManager.Instance.HasCompletedTutorialPart(TutorialFlags.RingMinigame);
	}
	
	void Start() {
		TutorialPrompt.SetActive(false);
		backgroundRect = Background.GetComponent<RectTransform>();
		foregroundFlicker = Foreground.GetComponent<Flicker>();
		Reset();
	}
	
	void Update () {
		if (wait < Delay) {
			wait += Time.deltaTime;
		}
		else if (introTimer < INTRO_TIME) {
			introTimer += Time.deltaTime;
			float angle = EasingFunctions.QuadraticEaseInOut(Mathf.Clamp01(introTimer / INTRO_TIME)) * 360.0f;
			backgroundRect.localEulerAngles = new Vector3(0.0f, 0.0f, angle);
			if (introTimer < FLICKER_START) {
				foregroundFlicker.MinValue = 0.0f;
				foregroundFlicker.MaxValue = 0.0f;
			}
			else {
				// In the second half of the intro, the flicker ceiling rises first and the floor
				// follows, reaching full brightness at the end of the intro.
				float ratio = (introTimer - FLICKER_START) / FLICKER_START;
				foregroundFlicker.MinValue = Mathf.Clamp01((ratio - 0.5f) * 2.0f);
				foregroundFlicker.MaxValue = Mathf.Clamp01(ratio * 2.0f);
			}
		}
		
		// This is a separate if, not an else, so the game runs while the spin is still finishing.
		if (introTimer > GAME_START) {
			if (!clicked) {
				time += Time.deltaTime;
			
				float ratio = Mathf.Pow(time / TotalTime, ScaleSpeed);
				ratio = Mathf.Min(1.0f, ratio);
			
				// Scale shrinks from StartScale - 1 to 0. With the defaults, it starts at 5, and
				// at t = 1.5 s the ratio is (1.5/3)^2 = 0.25, giving 3.75.
				float scale = (1.0f - ratio) * (StartScale - 1.0f);
				// In the tutorial, the ring stops at scale 1, inside the perfect window, and the
				// prompt is shown.
				if (IsInTutorial()) {
					if (!waitingForTap && scale <= 1.0f) {
						waitingForTap = true;
						TutorialPrompt.SetActive(true);
					}
					scale = Mathf.Max(scale, 1.0f);
				}
				Indicator.transform.localScale = new Vector3(scale, scale, scale);

				float opacity = Mathf.Min(1.0f, ratio);
				opacity = Mathf.Pow(opacity, OpacitySpeed);
				Color color = Indicator.color;
				Indicator.color = new Color(color[0], color[1], color[2], opacity);

				// Reaching scale 0 forces a click, which GetRawScore scores as 0.25.
				if (scale <= 0.0f) {
					Click();
				}
			}
			else if (clicked && !done) {
				doneCounter += Time.deltaTime;
				if (doneCounter >= DoneTime) {
					done = true;
					FireDone();
				}
			}
		}
	}
	
	/// <summary>
	/// Sorts an off-window score into two bands, 0.75 near the window and 0.5 further away.
	/// </summary>
	private float ScaleRatio(float ratio) {
		return ratio > 0.5f ? 0.75f : 0.5f;
	}

	/// <summary>
	/// Recomputes the scale from time, the same way Update does. It returns 1 inside [MinScale,
	/// MaxScale] and 0.25 at 0. Otherwise it scales the distance against the absolute limits: scale
	/// 0.7 gives (0.7-0.6)/0.135 ≈ 0.74, which scores 0.75. Scale 3 clamps to 0, which scores 0.5.
	/// </summary>
	public float GetRawScore() {
		float ratio = Mathf.Pow(time / TotalTime, ScaleSpeed);
		ratio = Mathf.Min(1.0f, ratio);
			
		float scale = (1.0f - ratio) * (StartScale - 1.0f);
		if (scale <= 0.0f) {
			return 0.25f;
		}
		else if (scale >= MinScale && scale <= MaxScale) {
			return 1.0f;
		}
		else if (scale < MinScale) {
			return ScaleRatio(Mathf.Clamp01((scale - AbsoluteMinScale) / (MinScale - AbsoluteMinScale)));
		}
		else {
			return ScaleRatio(Mathf.Clamp01((AbsoluteMaxScale - scale) / (AbsoluteMaxScale - MaxScale)));
		}		
	}
	
	public void SetOpacity(float value) {
		Color color = Indicator.color;
		Indicator.color = new Color(color[0], color[1], color[2], value);
	}
	
	public void Click() {
		// During the tutorial, taps are ignored until the prompt has appeared.
		if (!clicked && (!IsInTutorial() || waitingForTap)) {
			clicked = true;
			TutorialPrompt.SetActive(false);
			score = GetRawScore();
			// IsInTutorial is checked here, before the flag is saved below, so a tutorial tap
			// always counts as a perfect 1.0.
			if (score >= 1.0f || IsInTutorial()) {
				SetActive(Success);
				PerfectFeedback.SetActive(true);
				score = 1.0f;
			}
			else {
				SetActive(Fail);
				float ratio = Mathf.Pow(time / TotalTime, ScaleSpeed);
				ratio = Mathf.Min(1.0f, ratio);

				float scale = (1.0f - ratio) * (StartScale - 1.0f);
				// A miss below scale 1 means the ring shrank too far (late); at scale 1 or above,
				// the tap came too soon (early).
				if (scale < 1.0f) {
					LateFeedback.SetActive(true);
				}
				else {
					EarlyFeedback.SetActive(true);
				}
			}

			if (IsInTutorial()) {
				PlayerSaveDataManager.Instance.CompletedTutorialPart(TutorialFlags.RingMinigame);
				PlayerSaveDataManager.Instance.SavePlayerData();
			}
		}
	}

	/// <summary>
	/// Shows only whichever of Active, Success and Fail matches the argument, and skips any that
	/// are unassigned.
	/// </summary>
	public void SetActive(GameObject activeObject) {
		if (Active != null) {
			Active.SetActive(Active == activeObject);
		}
		if (Success != null) {
			Success.SetActive(Success == activeObject);
		}
		if (Fail != null) {
			Fail.SetActive(Fail == activeObject);
		}
	}

	public void Reset() {
		clicked = false;		
		time = 0.0f;		
		wait = 0.0f;
		done = false;
		doneCounter = 0.0f;
		introTimer = 0.0f;
		PerfectFeedback.SetActive(false);
		EarlyFeedback.SetActive(false);
		LateFeedback.SetActive(false);
		SetOpacity(0.0f);
		SetActive(Active);
	}
	
	public override float GetScore() {
		return score;
	}
}
