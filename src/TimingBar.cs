/*
 * Runs a timing-bar minigame in which a lit indicator sweeps along a row of cells and the player
 * taps to stop it, ideally on the highlighted max cell. Update moves through phases in order: a
 * start delay, an intro where the background fills and cells flicker in, the sweep, and a short
 * hold after the tap before FireDone. Click commits whichever cell is lit, and that cell's power
 * becomes the score. The nested Cell class owns each cell's graphics, its fade-in animation and
 * the fading of its indicator. Start must build the cells before Reset runs, because Reset walks
 * the cell list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TimingBar : Minigame {
	private const float SLIDE_TIME = 1.0f;
	private const float INTRO_TIME = 1.0f;
	private const float CELL_DELAY = 0.05f;

	private const float CELL_ANIMATION_TIME = 0.5f;
	private const float DECAY_TIME = 0.25f;
	private const float DECAY_START = 0.5f;

	public GameObject TutorialPrompt;
	public Image Background;
	public GameObject CellTemplate;
	public GameObject MaxCell;

	public GameObject PerfectFeedback;
	public GameObject EarlyFeedback;
	public GameObject LateFeedback;

	public float CellOffset = 17.0f;
	public int TicksAtMax = 4;
	public int MaxPosition = 22;
	public int MaxCells = 8;
	public int CellCount = 25;
	public float GameTime = 1.5f;
	public float Speed = 2.0f;

	public float Delay;
	public float DoneTime = 0.75f;

	private bool clicked = false;
	private float time = 0.0f;
	private float wait = 0.0f;
	private bool done = false;
	private float doneCounter = 0.0f;
	private float introTimer = 0.0f;
	private float score = 0.0f;
	private int lastIndex = 0;
	private List<Cell> cells = new List<Cell>();
	private bool waitingForTap;

	/// <summary>
	/// Counts as tutorial if the base class says so, or in single-player while the bar tutorial
	/// flag is still unset.
	/// </summary>
	protected override bool IsInTutorial() {
		if (base.IsInTutorial()) return true;
		return 
			!NetworkConnectionManager.Instance.IsMultiplayer() &&
			!PlayerSaveDataManager.Instance.HasCompletedTutorialPart(TutorialFlags.BarMinigame);
	}

	/// <summary>
	/// InitializeCells must come before Reset, which resets every cell in the list.
	/// </summary>
	void Start() {
		TutorialPrompt.SetActive(false);
		waitingForTap = false;
		InitializeCells();
		Reset();
	}

	/// <summary>
	/// Builds the cell list, with the MaxCell object inserted at list position MaxPosition. Cells
	/// from MaxPosition onward are placed MaxCells slots further right, leaving room for the wider
	/// max graphic. Trigger is the slot divided by CellCount + MaxCells, so cells appear left to
	/// right as the background fills. With the defaults, cells.Count ends up as 26, and MaxCell
	/// sits at list index 22 with trigger 22/33.
	/// </summary>
	private void InitializeCells() {
		float total = CellCount + MaxCells;

		for (int i = 0; i < CellCount; ++i) {
			int index = i;
			if (i >= MaxPosition) index += MaxCells;
			// MaxCell gets power 1.0 and distance 0, and is added before the regular cell at this
			// slot so it comes first in the list.
			if (i == MaxPosition) cells.Add(new Cell(MaxCell, 1.0f, i / total, 0));

			// Distance is negative for early cells, and shifted to start at 1 for late cells, so
			// that 0 belongs only to MaxCell.
			int distance = i - MaxPosition;
			float power = 0.5f;
			switch (distance) {
				// The two cells just before the max are worth 0.75, and every other regular cell
				// is worth 0.5.
				case -2: power = 0.75f; break;
				case -1: power = 0.75f; break;
			}
			GameObject cellObject = GameObject.Instantiate(CellTemplate);
			cellObject.transform.SetParent(CellTemplate.transform.parent, false);
			
			float offset = index * CellOffset;
			RectTransform rect = cellObject.GetComponent<RectTransform>();
			rect.localPosition = new Vector3(offset, 0.0f, 0.0f);

			cells.Add(new Cell(cellObject, power, index / total, distance >= 0 ? distance + 1 : distance));
		}
		CellTemplate.SetActive(false);
	}

	void Update () {
		foreach (Cell cell in cells) cell.Update();
		if (wait < Delay) {
			wait += Time.deltaTime;
		}
		else if (introTimer < SLIDE_TIME + CELL_ANIMATION_TIME) {
			introTimer += Time.deltaTime;
			Background.fillAmount = EasingFunctions.CubicEaseInOut(Mathf.Clamp01(introTimer / SLIDE_TIME));
			foreach (Cell cell in cells) {
				if (cell.Trigger <= Background.fillAmount) cell.Show();
			}
		}
		else if (!clicked) {
			// While the tutorial waits for a tap, time is frozen, which holds the indicator on the
			// max cell.
			if (!waitingForTap) time += Time.deltaTime;
			
			// Clearing every indicator each frame leaves at most one cell toggled, and that is the
			// cell Click will commit.
			foreach (Cell cell in cells) {
				cell.SetIndicator(false);
			}

			if (time < GameTime) {
				// Speed is the exponent on the time fraction, so with Speed 2 the sweep starts
				// slowly and then speeds up.
				float ratio = Mathf.Pow(Mathf.Clamp01(time / GameTime), Speed);
				// The max cell is held for TicksAtMax steps by adding TicksAtMax - 1 virtual steps
				// after it. With the defaults, trueMax is 29. A ratio of 0.8 gives step 23, which
				// is held at 22. A ratio of 0.9 gives 26, minus 3, so cell 23 (distance 1). The
				// highest reachable step, 28, maps to 25, the last cell.
				int emptyCount = TicksAtMax - 1;
				int trueMax = cells.Count + emptyCount;
				int target = Mathf.FloorToInt(ratio * trueMax);
				if (target > MaxPosition) {
					if (target < MaxPosition + emptyCount) {
						target = MaxPosition;
					} else {
						target -= emptyCount;
					}
				}

				// Cells skipped over in a single frame are switched on and off at once, so each
				// one still starts its indicator fade.
				for (int i = lastIndex; i < target; ++i) {
					cells[i].SetIndicator(true);
					cells[i].SetIndicator(false);
				}
				lastIndex = target;
				cells[target].SetIndicator(true);
				if (IsInTutorial() && cells[target].Distance == 0 && !waitingForTap) {
					waitingForTap = true;
					TutorialPrompt.SetActive(true);
				}
			}
			else {
				// If time runs out, the turn is committed automatically; the indicators were
				// cleared above, so no cell is lit.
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

	public void Click() {
		if (!clicked) {
			clicked = true;
			TutorialPrompt.SetActive(false);
			// The tutorial flag is saved as soon as the player taps, whatever the result.
			if (IsInTutorial()) {
				PlayerSaveDataManager.Instance.CompletedTutorialPart(TutorialFlags.BarMinigame);
				PlayerSaveDataManager.Instance.SavePlayerData();
			}

			bool hit = false;
			// Every cell is asked to commit, but only a toggled one reacts. Its distance picks the
			// feedback: 0 is perfect, negative is early, and positive is late.
			foreach (Cell cell in cells) {
				if (cell.Commit()) {
					hit = true;
					score = cell.GetPower();

					if (cell.Distance == 0) {
						PerfectFeedback.SetActive(true);
					}
					else if (cell.Distance < 0) {
						EarlyFeedback.SetActive(true);
					}
					else {
						LateFeedback.SetActive(true);
					}
				}
			}

			if (!hit) {
				LateFeedback.SetActive(true);
				// With no lit cell the score falls back to 0.25.
				score = 0.25f;
			}
		}
	}

	public override float GetScore() {
		return score;
	}

	/// <summary>
	/// Returns every timer, feedback object and cell to its starting state so the minigame can be
	/// replayed.
	/// </summary>
	public void Reset() {
		clicked = false;
		waitingForTap = false;
		time = 0.0f;
		wait = 0.0f;
		score = 0.0f;
		done = false;
		doneCounter = 0.0f;
		introTimer = 0.0f;
		Background.fillAmount = 0.0f;
		PerfectFeedback.SetActive(false);
		EarlyFeedback.SetActive(false);
		LateFeedback.SetActive(false);
		foreach (Cell cell in cells) cell.Reset();
		lastIndex = 0;
	}

	/// <summary>
	/// Holds one cell's images and state. The cell fades in after Show, stays fully lit while
	/// toggled, and fades out after it is untoggled.
	/// </summary>
	private class Cell {
		private Flicker flicker;
		private Image border;
		private Image filler;
		private Image indicator;
		private GameObject hit;

		public Cell(GameObject gameObject, float power, float trigger, int distance) {
			this.Trigger = trigger;
			this.flicker = gameObject.GetComponent<Flicker>();
			// A random seed keeps the cells from flickering in step with each other.
			this.flicker.Seed = UnityEngine.Random.value * 10000.0f;
			this.power = power;
			this.border = gameObject.transform.Find("Border").GetComponent<Image>();

			// Filler is optional. MaxCell may not have one, so every use of filler checks for
			// null.
			var fillerTransform = gameObject.transform.Find("Filler");
			if (fillerTransform != null) {
				this.filler = fillerTransform.GetComponent<Image>();
				// The filler's alpha equals the cell's power, so higher-value cells look more
				// solid.
				filler.color = new Color(66.0f / 255.0f, 179.0f / 255.0f, 1.0f, power);
			}
			this.hit = gameObject.transform.Find("Hit").gameObject;
			this.indicator = gameObject.transform.Find("Indicator").GetComponent<Image>();
			this.Distance = distance;
		}

		public float Trigger { get; private set; }
		public int Distance { get; private set; }

		public void Update() {
			if (animating) {
				animateTimer += Time.deltaTime;
				if (animateTimer >= CELL_DELAY) {
					// After CELL_DELAY, the flicker floor rises from 0 to 1 over
					// CELL_ANIMATION_TIME along a fourth-power curve, so the cell settles into a
					// steady glow.
					flicker.MinValue = Mathf.Pow(Mathf.Clamp01((animateTimer - CELL_DELAY) / CELL_ANIMATION_TIME), 4.0f);
					flicker.MaxValue = 1.0f;
				}
				if (animateTimer >= (CELL_DELAY + CELL_ANIMATION_TIME)) {
					animating = false;
				}
			}

			// Once untoggled, the indicator's alpha drops from 0.5 to 0 over DECAY_TIME, leaving a
			// short trail behind the sweep.
			if (!toggled && toggleTimer > 0.0f) {
				toggleTimer -= Time.deltaTime;
				var ratio = Mathf.Clamp01(toggleTimer / DECAY_TIME);
				indicator.color = new Color(1.0f, 1.0f, 1.0f, 0.5f * ratio);
			}
		}

		public void Show() {
			if (!animating) {
				animating = true;
			}
		}

		/// <summary>
		/// Switching off only has an effect on a cell that was on, which keeps repeated false calls
		/// from restarting the decay.
		/// </summary>
		public void SetIndicator(bool toggled) {
			if (toggled) {
				this.toggled = true;
				indicator.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			}
			else if (this.toggled) {
				this.toggled = false;
				indicator.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
				toggleTimer = DECAY_TIME;
			}
		}

		/// <summary>
		/// Hides the indicator and filler and shows the hit graphic, but only for the toggled cell.
		/// </summary>
		public bool Commit() {
			if (toggled) {
				indicator.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
				hit.SetActive(true);
				if(filler != null)
					filler.gameObject.SetActive(false);
				return true;
			}
			else {
				return false;
			}
		}

		public void Reset() {
			animating = false;
			animateTimer = 0.0f;
			flicker.MinValue = 0.0f;
			flicker.MaxValue = 0.0f;
			indicator.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			toggled = false;
			toggleTimer = 0.0f;
			hit.SetActive(false);
			if (filler != null) {
				filler.gameObject.SetActive(true);
			}
		}

		public float GetPower() {
			return power;
		}

		private bool animating = false;
		private float animateTimer = 0.0f;
		private bool toggled = false;
		private float toggleTimer = 0.0f;
		private float power;
	}
	
}
