/*
 * Runs a timing minigame inside a dialog: a head sweeps out and back across an arc of cells, and
 * each tap on a lit cell raises a score in the range 0 to 1. The score is passed to the current
 * LaunchState as launch power. Start builds the cells and loads the sprite frames; Enter runs
 * PrepareGame, which resets everything for tutorial, scanning or normal mode. Ready reports the
 * player ready, and BeginMinigame sets lockedIn and intro. Update then plays the intro, asks
 * LaunchState to begin the countdown, and drives the sweep until time runs out. Tap is ignored
 * until lockedIn is set and the intro has finished.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class RipMiniGame : DialogController
{
	public GameObject Rules;
	public GameObject Prompt;
	public GameObject WaitingForOpponentPrompt;
	public GameObject TutorialPrompt;
	public GameObject LaunchInstructions;
	public GameObject ScanInstructions;
	public GameObject GetReady;

	public CanvasGroup PowerMeter;
	public RectTransform PowerCircle;
	public Flicker FlickerOn;
	public CanvasGroup CountDownFader;

	public Image CountDown;
	/// <summary>
	/// Number of cells placed on the arc; it also sets the indicator step in FindCell and the width
	/// of the TapNow fade window. It must be at least 2, because InitializeCells divides by
	/// CellCount - 1.
	/// </summary>
	public int CellCount = 29;
	public GameObject CellTemplate;
	public Image LeftCircleFiller;
	public Image RightCircleFiller;
	public Transform LeftBallRotator;
	public Transform RightBallRotator;
	public Image LeftBall;
	public Image RightBall;

	public GameObject MaxFill;
	public Image MaxAnimation;

	public GameObject LaunchButton;

	public GameObject EnergyBall;
	public RectTransform EnergyBallTarget;
	public Text RoundText;

	public GameObject HealthFlash;
	public GameObject Darkening;
	public SpriteSheet EnergyBurst;

	public GameObject PerfectFeedback;
	public GameObject FailedFeedback;

	public CanvasGroup TapNow;

	// Animation Stuff
	private float leftBallFrame;
	/// <summary>
	/// Starting at frame 1 keeps the right ball one frame ahead of the left ball in the looping
	/// electric ball sequence.
	/// </summary>
	private float rightBallFrame = 1.0f;
	private float circleFrame;
	/// <summary>
	/// A negative value means the one-shot max animation is idle; BeginMaxAnimation sets it to 0
	/// and Update advances it.
	/// </summary>
	private float maxFrame = -1.0f;

	// Intro Animation Stuff
	private bool intro;
	private float introTimer;
	private const float FADE_TIME = 0.6f;
	private const float TRANSITION_TIME = 0.3f;

	private const int SEQUENCE_FPS = 12;
	/// <summary>
	/// animatedScore moves by deltaTime / FILL_RATE each frame, so going from 0 to 1 takes 2
	/// seconds.
	/// </summary>
	private const float FILL_RATE = 2.0f;		// Time to complete circle.
	private const float FILL_MIN = 0.06f;
	private const float FILL_MAX = 0.95f;

	private const float HIT_FADE = 1.0f;
	
	/// <summary>
	/// Added to score on each hit. With 0.4, three hits give 0.4, 0.8, then 1.0 after SetScore
	/// clamps the value.
	/// </summary>
	public float MaxProgress = 0.4f;
	private const float SMALLER_SCALE = 0.85f;
	/// <summary>
	/// Half-width of the lit band at the start. With 29 cells, UpdateCellCount lights indices 6 to
	/// 22, which is 17 cells.
	/// </summary>
	private const int INITIAL_CELLS = 8;

	private const float CELL_ANIMATION_TIME = 0.5f;

	/// <summary>
	/// Seconds for position to go from 0 to 1; the head crosses the arc once in each half of that
	/// time.
	/// </summary>
	public float CycleTime = 2.0f;

	private const float CIRCLE_INTRO = 0.5f;
	private const float CELL_INTRO_START = 0.1f;
	private const float INTRO_TIME = 0.7f;


	/// <summary>
	/// Unwrapped total of position progress; the TapNow hint waits until it passes 1, meaning one
	/// full cycle has run.
	/// </summary>
	private float overallPosition;

	// Gameplay Stuff
	private float position;
	private float lastPosition;

	private bool lockedIn;

	private int cellCount;

	private List<Cell> cells = new List<Cell>();

	private bool minigameDone = false;

	public RectTransform countDownScale;
	/// <summary>
	/// Index of the countdown sprite last shown, so each number's audio cue plays only once, when
	/// the index changes.
	/// </summary>
	private int lastCountDownNum = -1;

	private Sprite[] electricBallFrames;
	private Sprite[] electricCircleFrames;
	private Sprite[] maxFillFrames;
	private Sprite[] countDownFrames;

	private float taps;
	private float score;
	private float animatedScore;

	private bool alreadyTapped = false;

	private int chargeLoopSound;
	/// <summary>
	/// Half of the cycle the head is in (0 on the outward sweep, 1 on the return); when it changes,
	/// alreadyTapped is cleared, allowing one tap per sweep.
	/// </summary>
	private int lastSection;


	/// <summary>
	/// The cells must exist before PrepareGame resets them, and the frames must be loaded before
	/// Update indexes into them.
	/// </summary>
	private void Start()
	{
		InitializeCells();
		InitializeAnimations();
		countDownScale = CountDown.GetComponent<RectTransform>();
		PrepareGame();
		lastCountDownNum = -1;
	}

	/// <summary>
	/// Loads the sprite sequences by 1-based index. Most names use four-digit padding, such as
	/// electricBall0001 to electricBall0006; the countdown names are unpadded, CountDown1 to
	/// CountDown3.
	/// </summary>
	private void InitializeAnimations()
	{
		// Electric ball
		electricBallFrames = new Sprite[6];

		for (int i = 0; i < electricBallFrames.Length; i++)
		{
			electricBallFrames[i] = Resources.Load<Sprite>(string.Format("UI/LaunchMeter/electricBall{0:0000}",(i+1)));
		}

		// Electric circle
		electricCircleFrames = new Sprite[3];

		for (int i = 0; i < electricCircleFrames.Length; i++)
		{
			electricCircleFrames[i] = Resources.Load<Sprite>(string.Format("UI/LaunchMeter/electricCircle{0:0000}",(i+1)));
		}

		// Max fill
		maxFillFrames = new Sprite[9];

		for (int i = 0; i < maxFillFrames.Length; i++)
		{
			maxFillFrames[i] = Resources.Load<Sprite>(string.Format("UI/LaunchMeter/max{0:0000}",(i+1)));
		}

		// Count down
		countDownFrames = new Sprite[3];

		for (int i = 0; i < countDownFrames.Length; i++)
		{
			countDownFrames[i] = Resources.Load<Sprite>(string.Format("UI/LaunchMeter/CountDown{0}",(i+1)));
		}

	}

	/// <summary>
	/// Clones the template CellCount times, spread evenly over a 97-degree arc centred on zero.
	/// With 29 cells the step is 97/28, about 3.46 degrees, running from -48.5 to +48.5. The
	/// template is hidden afterwards.
	/// </summary>
	private void InitializeCells()
	{
		float arc = 97f;
		float cellStep = arc / (CellCount - 1.0f);

		for (int i = 0; i < CellCount; i++)
		{
			GameObject go = Instantiate (CellTemplate);
			go.transform.SetParent(CellTemplate.transform.parent, false);
			float angle = (cellStep) * i - (arc/2f);
			RectTransform rt = go.GetComponent<RectTransform>();
			rt.localEulerAngles = new Vector3 (0, 0, angle);

			cells.Add (new Cell (go));

		}

		CellTemplate.SetActive (false);
	}

	/// <summary>
	/// Lights each cell whose distance from the centre index is at most newCellCount. With 29
	/// cells, pivot 14.5 gives a distance of |14 - i|, so 1 lights indices 13 to 15.
	/// </summary>
	private void UpdateCellCount(int newCellCount)
	{
		cellCount = newCellCount;

		float pivot = cells.Count / 2.0f;

		for (int i = 0; i < cells.Count; i++)
		{
			float pos = Mathf.Abs (pivot - i - 0.5f);
			cells[i].SetActive (pos <= newCellCount);
		}
	}

	/// <summary>
	/// Puts all gameplay state and UI back to the pre-launch look; it is called from both Start and
	/// Enter, so each entry starts a fresh round.
	/// </summary>
	private void PrepareGame()
	{
		TapNow.alpha = 0;

		overallPosition = 0;

		PerfectFeedback.SetActive(false);
		FailedFeedback.SetActive(false);
		minigameDone = false;
		alreadyTapped = false;
		lastSection = 0;

		lockedIn = false;

		animatedScore = 0f;
		score = 0f;
		taps = 0;

		introTimer = 0;

		position = 0f;
		lastPosition = 0f;

		// Even a fill of 0 shows the FILL_MIN sliver, but the fillers are deactivated just below
		// until the intro ends.
		SetCircleFill (0f);

		// Also sends a launch power of 0 to LaunchState when that is the current state.
		SetScore (0f);

		CountDown.sprite = null;
		CountDown.color = new Color(1, 1, 1, 0);
		CountDownFader.alpha = 0;

		LeftCircleFiller.gameObject.SetActive (false);
		RightCircleFiller.gameObject.SetActive (false);
		LeftBall.gameObject.SetActive (false);
		RightBall.gameObject.SetActive (false);

		PowerMeter.gameObject.SetActive (false);
		HealthFlash.SetActive (false);

		LaunchInstructions.SetActive (false);

		// Tutorial shows the rules, scanning shows scan instructions, and normal play shows the
		// prompt with the launch button.
		if (IsInTutorial())
		{
			Rules.SetActive (true);
			Prompt.SetActive (false);
			TutorialPrompt.SetActive (true);
			LaunchButton.SetActive (false);
			ScanInstructions.SetActive(false);
		}
		else if (IsScanning())
		{
			Rules.SetActive (false);
			Prompt.SetActive (false);
			TutorialPrompt.SetActive (true);
			LaunchButton.SetActive (false);
			ScanInstructions.SetActive(true);
		}
		else
		{
			Rules.SetActive (false);
			Prompt.SetActive (true);
			TutorialPrompt.SetActive (false);
			LaunchButton.SetActive (true);
			ScanInstructions.SetActive(false);
		}


		FlickerOn.MinValue = 0;
		FlickerOn.MaxValue = 0;

		RoundText.text = Translator.Instance.Token("battle_round") + " " + MatchManager.Instance.GetCurrentRound().ToString();

		RectTransform rt = EnergyBall.GetComponent<RectTransform>();
		rt.anchoredPosition = new Vector2 (0, 0);
		// Scale zero hides the energy ball until Tap grows it on every second hit.
		rt.localScale = new Vector3 (0f, 0f, 0f);

		AudioManager.Instance.PlayCue("Audio/Cues/RoundPrompt", 1000, true);
		AudioManager.Instance.PlayCue("Audio/Cues/ReadyPrompt", 2600, true);

		foreach (Cell c in cells)
		{
			c.Reset();
		}
	}

	/// <summary>
	/// Returns false when the current state is not a LaunchState; IsScanning below follows the same
	/// pattern.
	/// </summary>
	private bool IsInTutorial()
	{
		LaunchState state = GameStateManager.Instance.GetCurrentState() as LaunchState;

		if (state != null)
		{
			return state.IsInTutorial();
		}

		return false;
	}

	private bool IsScanning()
	{
		LaunchState state = GameStateManager.Instance.GetCurrentState() as LaunchState;
		
		if (state != null)
		{
			return state.IsScanning();
		}
		
		return false;
	}

	public void ContinueFromRules()
	{
		Rules.SetActive (false);
	}

	public override bool Initialize(string name)
	{
		base.Initialize (name);
	
		return true;
	}

	public override void Enter()
	{
		base.Enter ();

		PrepareGame ();
	
		Entered ();	
	}

	/// <summary>
	/// Clamping caps repeated MaxProgress additions at 1. Update then makes animatedScore chase
	/// this value for the visible fill.
	/// </summary>
	private void SetScore(float newScore)
	{
		newScore = Mathf.Clamp01 (newScore);

		score = newScore;

		LaunchState state = GameStateManager.Instance.GetCurrentState() as LaunchState;

		if (state != null)
		{
			state.SetLaunchPower(score);
		}
	}

	/// <summary>
	/// Restarts the nine-frame max sequence from frame 0. Update hides MaxAnimation after the last
	/// frame, while MaxFill stays on until KillMaxAnimation runs.
	/// </summary>
	private void BeginMaxAnimation()
	{
		MaxFill.SetActive (true);
		maxFrame = 0;
		MaxAnimation.sprite = maxFillFrames [0];
		MaxAnimation.gameObject.SetActive (true);
	}

	private void KillMaxAnimation()
	{
		MaxFill.SetActive (false);
	}

	/// <summary>
	/// Maps 0..1 onto 0.06..0.95 (0.06 + 0.89), splits that between the two half-fillers, and turns
	/// the balls to 180 * fill - 90 degrees. A ratio of 0 gives fillAmount 0.03 and -79.2 degrees;
	/// a ratio of 1 gives 0.475 and 81 degrees, with the left rotator mirrored.
	/// </summary>
	private void SetCircleFill(float fillRatio)
	{
		fillRatio = FILL_MIN + (fillRatio * 0.89f);

		LeftCircleFiller.fillAmount = fillRatio / 2f;
		RightCircleFiller.fillAmount = fillRatio / 2f;

		float angle = 180f * fillRatio - 90f;

		RightBallRotator.localEulerAngles = new Vector3 (0, 0, angle);
		LeftBallRotator.localEulerAngles = new Vector3 (0, 0, -angle);
	}

	public void SetLaunchPosition(float value)
	{
	}

	/// <summary>
	/// Returns true only until BeginMinigame locks the game in.
	/// </summary>
	public bool CanMove()
	{
		return !lockedIn;
	}

	/// <summary>
	/// Indices outside the list are ignored.
	/// </summary>
	private void SetCellAlpha(int index, float alpha)
	{
		if (index >= 0 && index < cells.Count)
		{
			cells[index].SetIndicatorAlpha (alpha);
		}
	}

	/// <summary>
	/// Negative offsets land one cell behind the head for each step, which draws a fading trail.
	/// </summary>
	private void SetIndicator(float position, int offsetCount, float value)
	{
		int closestIndex = FindCell (position, offsetCount);
		cells [closestIndex].SetIndicatorAlpha (value);
	}

	private void Update()
	{
		LaunchState state = GameStateManager.Instance.GetCurrentState() as LaunchState;

		// Converts the frame time into sprite frames at 12 per second; the modulo loops each
		// sequence.
		float dt = Time.deltaTime * SEQUENCE_FPS;

		circleFrame = (circleFrame + dt) % electricCircleFrames.Length;
		leftBallFrame = (leftBallFrame + dt) % electricBallFrames.Length;
		rightBallFrame = (rightBallFrame + dt) % electricBallFrames.Length;

		if (maxFrame >= 0)
		{
			maxFrame += dt;

			if (maxFrame >= maxFillFrames.Length)
			{
				maxFrame = -1f;
				MaxAnimation.gameObject.SetActive (false);
			}
			else
			{
				MaxAnimation.sprite = maxFillFrames [Mathf.FloorToInt(maxFrame)];
			}
		}

		LeftBall.sprite = electricBallFrames [Mathf.FloorToInt(leftBallFrame)];
		RightBall.sprite = electricBallFrames [Mathf.FloorToInt(rightBallFrame)];
		LeftCircleFiller.sprite = electricCircleFrames [Mathf.FloorToInt(circleFrame)];
		RightCircleFiller.sprite = electricCircleFrames [Mathf.FloorToInt(circleFrame)];

		// The clamp makes animatedScore land exactly on score, so the inequality check stops and
		// an exact 1.0 can be detected. Leaving 1.0 turns off the max fill, and reaching 1.0
		// starts the max animation.
		if (animatedScore != score)
		{
			float old = animatedScore;

			if (animatedScore > score)
			{
				animatedScore = Mathf.Clamp(animatedScore - (Time.deltaTime / FILL_RATE), score, 1.0f);
			}
			else
			{
				animatedScore = Mathf.Clamp(animatedScore + (Time.deltaTime / FILL_RATE), 0, score);
			}

			if (old == 1.0f)
			{
				KillMaxAnimation();
			}
			else if (animatedScore == 1.0f)
			{
				BeginMaxAnimation();
			}

			SetCircleFill (animatedScore);
		}

		// Once locked in, the cells animate then the meter animates
		if (lockedIn)
		{
			if(intro)
			{
				introTimer += Time.deltaTime;
				float introAnimatePos = Mathf.Clamp01 (introTimer / INTRO_TIME);

				// The circle scales in with an ease-out over CIRCLE_INTRO and fades in
				// quadratically. At 0.25 s the scale is 0.75 and the alpha 0.25.
				float circleScaleIntro = Mathf.Clamp01(introTimer / CIRCLE_INTRO);
				float circleScaleIntroPow = 1.0f - Mathf.Pow (1.0f - circleScaleIntro, 2);
				PowerCircle.localScale = new Vector2 (circleScaleIntroPow, circleScaleIntroPow);

				float circleFadeInPow = Mathf.Pow(circleScaleIntro,2);

				PowerCircle.gameObject.GetComponent<Image>().color = new Color(1, 1, 1, circleFadeInPow);
				FlickerOn.MinValue = Mathf.Pow (introAnimatePos, 3);
				FlickerOn.MaxValue = 1.0f;

				// Grows from 0 at 0.1 s to half the cell count at 0.7 s, showing cells from the
				// centre outward. With 29 cells at 0.4 s the step is 7.25, so indices 7 to 21 are
				// shown.
				float cellFadeInStep = Mathf.Clamp01((introTimer - CELL_INTRO_START) / (CIRCLE_INTRO + CELL_INTRO_START)) * cells.Count * (1.0f / 2.0f);

				float pivot = cells.Count / 2.0f;

				for (int i = 0; i < cells.Count; i++)
				{
					float v = Mathf.Abs(pivot - i - 0.5f);

					if (v < cellFadeInStep)
					{
						cells[i].Show ();
					}
				}

				// (cells.Count * 0.5) / cells.Count is always 0.5, so the intro length is 0.7 s
				// for any count. The countdown fader rises from 0.5 s to 0.7 s.
				float introLength = CIRCLE_INTRO + (cells.Count * 0.5f) / cells.Count + (CELL_INTRO_START*2) - 0.5f;
				float countDownFade = (introTimer - CIRCLE_INTRO) / (introLength - CIRCLE_INTRO);

				CountDownFader.alpha = Mathf.Pow( Mathf.Clamp01(countDownFade), 2);

				foreach (Cell c in cells)
				{
					c.Update ();
				}

				// When the intro ends, the meter fill and balls appear and the LaunchState
				// countdown begins.
				if (introTimer > introLength)
				{
					intro = false;

					LeftCircleFiller.gameObject.SetActive (true);
					RightCircleFiller.gameObject.SetActive (true);
					LeftBall.gameObject.SetActive (true);
					RightBall.gameObject.SetActive (true);

					if (state != null)
					{
						state.BeginCountdown();
					}

				}

			}
			else
			{
				float progress = Time.deltaTime / CycleTime;

				position = (position + progress) % 1.0f;
				overallPosition += progress;

				// Gives 0 in the first half of the cycle and 1 in the second.
				int newSection = Mathf.FloorToInt(position * 2.0f);

				if (newSection != lastSection)
				{
					alreadyTapped = false;
					lastSection = newSection;
				}

				// All indicators are cleared each frame before the five-cell trail is drawn again.
				foreach (Cell c in cells)
				{
					c.Update ();
					c.SetIndicatorAlpha (0);
				}

				SetIndicator (position, -4, 0.1f);
				SetIndicator (position, -3, 0.2f);
				SetIndicator (position, -2, 0.4f);
				SetIndicator (position, -1, 0.6f);
				SetIndicator (position, 0, 1.0f);

			

				float t;
				float f;

				// Count Down
				if (state != null)
				{
					// t counts down from 3 to 0 across chargeDuration. n picks the sprite and f is
					// the fraction left in the current third. s = (1-f)^0.2 grows each number from
					// small and faint to full size; at f = 0.5, s is about 0.87. The clamp maps t
					// = 3 to sprite 2 and a negative t to 0.
					t = state.GetTimeLeft() / (MatchManager.Instance.Rules().chargeDuration / 3.0f);
					int n = Mathf.FloorToInt(t);
					f = t - n;

					float s = Mathf.Pow(1.0f-f, 0.2f);
					countDownScale.localScale = new Vector3(s,s,1);
					CountDown.color = new Color(1,1,1, s);
					n = Mathf.Clamp(n, 0, countDownFrames.Length-1);

					CountDown.sprite = countDownFrames[n];

					if (n != lastCountDownNum)
					{
						AudioManager.Instance.PlayCue("Audio/Cues/LaunchSequence_Number", 0, true);

						if (n == 2)
						{
							AudioManager.Instance.PlayCue("Audio/Cues/LaunchSequence_CountdownBuild", 0, true);
						}

						if (n == 0)
						{
							AudioManager.Instance.PlayCue("Audio/Cues/LaunchSequence_EnergyBall", 2000, true);
						}

						lastCountDownNum = n;
					}

					int closestIndex = FindCell (position, 0, false);

					// The tap hint shows only before the first hit, after one full cycle and while
					// time remains. Within each half sweep it fades in and out over w =
					// 8/CellCount, about 0.276 with 29 cells. For example, sectionPosition 0.1
					// gives an alpha of about 0.36.
					if (taps == 0 && overallPosition > 1 && t > 0)
					{
						float sectionPosition = (position * 2.0f) % 1.0f;
						
						float w = (8.0f / CellCount);
						
						if (sectionPosition < w)
						{
							TapNow.alpha = sectionPosition / w;
						}
						else
						if (sectionPosition > (1.0f - w))
						{
							TapNow.alpha = 1.0f - ((sectionPosition - (1.0f-w)) / w);
						}
						else
						{
							TapNow.alpha = 1.0f;
						}
					}
					else
					{
						TapNow.alpha = 0;


					}

					// Runs once when time runs out: failure or perfect feedback for a score of
					// exactly 0 or 1, then the ball exit and fade-outs, and the charge loop cue
					// started in BeginMinigame is stopped.
					if (t <= 0f && !minigameDone)
					{
						minigameDone = true;

						if (score == 0)
						{
							FailedFeedback.SetActive(true);
						}
						else if (score == 1)
						{
							PerfectFeedback.SetActive(true);
						}

						if (IsScanning())
						{
							EnergyBall.FadeOut(0.33f, EaseMode.Out);
						}
						else
						{

							EnergyBall.AnimatePositionTo(EnergyBallTarget.position, 0.35f, EaseMode.Out);
							EnergyBall.AnimateScaleTo(new Vector3(0.15f, 0.15f, 1), 0.35f, EaseMode.Out);
							HealthFlash.SetActive(true);
						}
						PowerMeter.gameObject.FadeOut(0.33f, EaseMode.Out);
						Darkening.FadeOut(0.33f, EaseMode.Out, EaseType.Quadratic, 0.5f);
						AudioManager.Instance.StopCue(chargeLoopSound);
					}

				}
				else
				{
					// Without a LaunchState there is no countdown, so the number is hidden.
					CountDown.color = new Color(1,1,1,0);
					CountDown.sprite = null;
				}
			}

		}
	}

	/// <summary>
	/// Shifts position by offsetCount / (2 * CellCount), wraps it into [0,1), then folds it so the
	/// first half runs from cell 0 to the last cell and the second half runs back. With 29 cells,
	/// both 0.25 and 0.75 map to floor(14.5) = 14, the centre cell.
	/// </summary>
	private int FindCell(float position, int offsetCount, bool wrap = true)
	{
		position += offsetCount / (CellCount * 2.0f);

		while (position < 0)
		{
			position++;
		}

		while (position >= 1)
		{
			position--;
		}

		float adjustedPosition = position < 0.5f ? position * 2.0f : 1.0f - (position - 0.5f) * 2.0f;
		
		// At exactly position 0.5, adjustedPosition is 1, which is the last cell.
		return Mathf.Min(Mathf.FloorToInt(adjustedPosition * CellCount), CellCount - 1);
	}

	/// <summary>
	/// Ignored before lock-in, during the intro, or after a tap in the current half sweep. A miss
	/// also uses up the tap and shows the miss highlight through HandleTap.
	/// </summary>
	public void Tap()
	{
		if (!lockedIn || intro || alreadyTapped)
		{
			return;
		}

		alreadyTapped = true;
		int closestIndex = FindCell (position, 0) ;

		if (cells[closestIndex].HandleTap())
		{
			cells[closestIndex].Flash ();
			
			SetScore(score + MaxProgress);

			// Each hit narrows the lit band by one cell, but never below one.
			UpdateCellCount(Mathf.Max(cellCount-1, 1));

			taps += 1.0f;

			// Every second hit up to 8 plays a cue with the suffix taps/2 + 1 (hit 2 gives 2, hit
			// 8 gives 5) and grows the ball to taps/8, so 0.25, 0.5, 0.75, 1.
			if (taps % 2 == 0 && taps <= 8.0f)
			{
				AudioManager.Instance.PlayCue("Audio/Cues/LaunchSequence_MeterHit" + ((taps/2.0f)+1.0f), 0, true);

				float scale = taps / 8.0f;

				EnergyBall.AnimateScaleTo(new Vector3(scale, scale, scale), TRANSITION_TIME, EaseMode.Out, EaseType.OverAndBack, null, 0f);
				EnergyBurst.Stop();
				EnergyBurst.Play();
			}

		}
	}

	/// <summary>
	/// In scanning mode the instructions are skipped and the player goes straight to Ready.
	/// </summary>
	public void ShowInstructions()
	{
		if (IsScanning())
		{
			Ready();
		}
		else
		{
			TutorialPrompt.SetActive (false);
			LaunchInstructions.SetActive(true);

		
		}
	}

	public void DismissScanInstructions()
	{
		ScanInstructions.SetActive(false);
	}

	/// <summary>
	/// Unlike IsInTutorial, this casts directly, so the current state must be a LaunchState. The
	/// waiting prompt shows only if the remote player is not ready yet.
	/// </summary>
	public void Ready()
	{
		if (!lockedIn)
		{
			LaunchButton.SetActive(false);
			LaunchInstructions.SetActive (false);
			TutorialPrompt.SetActive (false);
			GetReady.SetActive(false);

			if (!((LaunchState)GameStateManager.Instance.GetCurrentState()).IsRemotePlayerReady())
			{
				WaitingForOpponentPrompt.SetActive(true);
			}

			((LaunchState)GameStateManager.Instance.GetCurrentState()).SetPlayerReady();
		}


	}

	/// <summary>
	/// The lockedIn guard makes repeat calls do nothing. The charge loop handle is stored so Update
	/// can stop it when time runs out.
	/// </summary>
	public void BeginMinigame()
	{
		if (!lockedIn)
		{
			AudioManager.Instance.PlayCue("Audio/Cues/LaunchSequence_MeterOpen", 0, true);
			AudioManager.Instance.PlayCue("Audio/Cues/LaunchChargeStart", 1000, true);

			chargeLoopSound = AudioManager.Instance.PlayCue("Audio/Cues/LaunchChargeLoop", 1000, true);
			AudioManager.Instance.SetPitch(chargeLoopSound, 0.5f);
			AudioManager.Instance.SetVolume(chargeLoopSound, 0.5f);

			intro = true;

			lockedIn = true;
			introTimer = 0f;
			PowerMeter.gameObject.SetActive(true);

			PowerMeter.alpha = 1;

			WaitingForOpponentPrompt.SetActive(false);
			Prompt.SetActive(false);
			GetReady.SetActive(true);

			MaxFill.SetActive(false);

			UpdateCellCount(INITIAL_CELLS);
			
			CountDownFader.alpha = 0;
		


		}

	}

	public override void Exit (bool terminate)
	{
		base.Exit (terminate);
		Exited ();
	}
	
	/// <summary>
	/// Wraps one cloned cell, which must have children named Active, Inactive, Indicator and
	/// Highlight. Active and Inactive show its lit state, Indicator draws the sweep trail, and
	/// Highlight shows hit or miss flashes.
	/// </summary>
	private class Cell
	{
		private Flicker flicker;
		private GameObject active;
		private GameObject inactive;
		private Image indicator;
		private Image highlight;

		private bool animating;
		private float animateTimer;

		private bool isActive;

		private float hitTimer;
		private float missTimer;

		public Cell(GameObject gameObject)
		{
			flicker =  gameObject.GetComponent<Flicker>();
			flicker.Seed = Random.value * 10000;
		
			active = gameObject.transform.Find ("Active").gameObject;
			inactive = gameObject.transform.Find ("Inactive").gameObject;
			indicator = gameObject.transform.Find ("Indicator").GetComponent<Image>();
			highlight = gameObject.transform.Find("Highlight").GetComponent<Image>();
		}

		/// <summary>
		/// While animating, the flicker minimum rises along (t/0.5)^4. A red miss highlight takes
		/// priority over a white hit highlight, and each fades over FADE_TIME.
		/// </summary>
		public void Update()
		{
			if (animating)
			{
				animateTimer += Time.deltaTime;
				flicker.MinValue = Mathf.Pow(Mathf.Clamp01(animateTimer / CELL_ANIMATION_TIME), 4);
				flicker.MaxValue = 1.0f;

				if (animateTimer >= CELL_ANIMATION_TIME)
				{
					animating = false;
				}
			}

			if (missTimer > 0.0f)
			{
				missTimer -= Time.deltaTime;
				highlight.color = new Color(1,43 / 255.0f,31 / 255.0f, Mathf.Clamp01(missTimer / FADE_TIME));
			}
			else
			if (hitTimer > 0.0f)
			{
				hitTimer -= Time.deltaTime;		
				highlight.color = new Color(1,1,1, Mathf.Clamp01(hitTimer / FADE_TIME));
			}
			else
			{
				highlight.color = Color.clear;
			}
		}

		public bool IsActive()
		{
			return isActive;
		}

		public void SetActive(bool isActive)
		{
			this.isActive = isActive;

			active.SetActive(isActive);
			inactive.SetActive(!isActive);
		}

		/// <summary>
		/// Only starts the animation; animateTimer continues from where it is, so a restart from
		/// zero relies on Reset clearing it.
		/// </summary>
		public void Show()
		{
			if (!animating)
			{
				animating = true;
			}
		}

		/// <summary>
		/// A tap on an unlit cell starts the miss highlight and cancels any hit highlight. The
		/// return value tells Tap whether it scored.
		/// </summary>
		public bool HandleTap()
		{
			if (!isActive)
			{
				hitTimer = 0;
				missTimer = FADE_TIME;
			}

			return isActive;
		}

		/// <summary>
		/// Only a lit cell flashes, which overrides any running miss highlight.
		/// </summary>
		public void Flash()
		{
			if (isActive)
			{
				hitTimer = FADE_TIME;
				missTimer = 0;
			}
		}

		/// <summary>
		/// Hides both the Active and Inactive children and sets the CanvasGroup alpha to 0, so the
		/// cell is blank until it is lit again.
		/// </summary>
		public void Reset()
		{
			animating = false;
			animateTimer = 0;
			hitTimer = 0;
			missTimer = 0;
			highlight.color = Color.clear;
			flicker.MinValue = 0;
			flicker.MaxValue = 0;
			isActive = false;
			SetIndicatorAlpha (0);

			flicker.gameObject.GetComponent<CanvasGroup>().alpha = 0.0f;

			active.SetActive (false);
			inactive.SetActive (false);

		}

		public void SetIndicatorAlpha(float alpha)
		{
			Color c = indicator.color;
			indicator.color = new Color(c.r, c.g, c.b, alpha);
		}
	}
}
