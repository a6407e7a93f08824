/*
 * Runs a timing minigame with 100 ticks spaced 3.6 degrees around a circle and a line whose angle
 * falls by Speed degrees per second. InitializeGame clears every tick, marks three ranges as
 * targets and restarts the fade-in. While HoldDown is in effect, until Release, every tick the
 * line passes gets toggled once. The score is the number of target ticks hit minus two thirds for
 * each other tick hit, floored at zero and divided by the number of targets, and it is shown in
 * Filler.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CompleteTheCircle : MonoBehaviour {
    public float Speed = 180;
    public const float FADE_IN = 0.75f;

    public Image LineTexture;
    public Image TickTexture;
    public Image Filler;

    private List<Tick> ticks = new List<Tick>();

    float angle = 0;
    RectTransform line;

    bool isDown;
    int activeCount;
    float score;

    float aliveTime;
    bool started;
    CanvasGroup canvasGroup;

    static readonly Color TARGET_COLOR = new Color(0.5f, 0.5f, 0.5f);
    static readonly Color ACTIVE_COLOR = new Color(0.59607846f, 0.96862745f, 0.9882353f);
    static readonly Color INACTIVE_COLOR = Color.clear;
    static readonly Color MISS_COLOR = new Color(0.49803922f, 0.32156864f, 0.32156864f);

    void Awake() {
        //instantiate ticks
        for (int i = 0; i < 100; i++)
        {
            Image image = Instantiate(TickTexture);
            image.transform.SetParent(this.gameObject.transform, false);
            // Tick i sits at 3.6 * i degrees, so the 100 ticks fill the whole 360.
            image.GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, 3.6f * i);
            image.gameObject.SetActive(true);

            Tick tick = new Tick(image);
            ticks.Add(tick);
        }

        //create the line
        Image lineImage = Instantiate(LineTexture);
        lineImage.transform.SetParent(this.gameObject.transform, false);
        lineImage.gameObject.SetActive(true);
        line = lineImage.GetComponent<RectTransform>();

        canvasGroup = GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// resets the game so it can be played again.
    /// </summary>
    public void InitializeGame()
    {
        isDown = false;

        //initalize ticks
        foreach (Tick t in ticks)
        {
            t.Initialize(false);
        }

        // With no overlap, these give 45 targets: indices 65 to 84, 35 to 49 and 10 to 19.
        ActivateRange(15, 20);
        ActivateRange(50, 15);
        ActivateRange(80, 10);

        //prepare animation
        angle = FADE_IN * Speed;
        // The line starts FADE_IN * Speed degrees up and falls Speed degrees per second, so it
        // reaches 0 just as the fade-in ends; with Speed 180 it starts at 135.
        started = false;
        aliveTime = 0;
        canvasGroup.alpha = 0;

        UpdateScore();
    }
    /// <summary>
    /// activates a range of ticks counter clockwise from start.
    /// </summary>
    /// <param name="start">index of first tick</param>
    /// <param name="count">number of active ticks including the first</param>
    public void ActivateRange(int start, int count)
    {
        for (int i = 0; i < count; i++)
        {
            //reverse dir
            ticks[99 - (i + start) % 100].Initialize(true);
        }
        // activeCount is counted again over every tick, so overlapping ranges are not counted
        // twice.
        activeCount = 0;
        foreach (Tick tick in ticks)
        {
            if (tick.IsActive) activeCount++;
        }
    }

    public void HoldDown()
    {
        isDown = true;
    }

    public void Release()
    {
        isDown = false;
    }

    /// <summary>
    /// Returns the score when the player has finished.
    /// </summary>
    public float GetScore()
    {
        return score;
    }

    void UpdateScore()
    {
        float numerator = 0;
        foreach (Tick tick in ticks)
        {
            if (tick.IsToggled)
            {
                // Example: hitting all 45 targets plus 3 other ticks gives 45 - 2 = 43, so the
                // score is 43 / 45, about 0.96.
                numerator += tick.IsActive ? 1 : -2 / 3.0f;
            }
        }
        numerator = Mathf.Max(numerator, 0);
        score = numerator / activeCount;
        Filler.fillAmount = score;
    }

    void Update()
    {
        if (!started)
        {
            aliveTime += Time.deltaTime;
            if (aliveTime > FADE_IN)
            {
                started = true;
                canvasGroup.alpha = 1;
            }
            else
            {
                canvasGroup.alpha = aliveTime / FADE_IN;
            }
        }

        // The index is taken before the line moves, so the walk below covers every tick crossed
        // this frame, even at high speed.
        int previousIndex = Mathf.FloorToInt(angle / 3.6f); ;
        angle -= Speed * Time.deltaTime;
        while (angle < 0) angle += 360;
        // The line is drawn half a tick, 1.8 degrees, behind its angle.
        line.localEulerAngles = new Vector3(0, 0, angle - 1.8f);

        int index = Mathf.FloorToInt(angle / 3.6f);
        bool gotTick = false;
        if (isDown)
        {
            int i = previousIndex;
            // This walks down from previousIndex to index, toggling each tick after stepping.
            // Example: from 1 to 98 it toggles 0, 99 and 98, and not 1, which the previous frame's
            // walk covered.
            while (i != index)
            {
                i--;
                while (i < 0) i += 100;//((-1 % 100) give - not + like we want so we follow up with this
                if (ticks[i].Toggle()) gotTick = true;
            }
        }

        // The score is worked out again only when a tick was newly toggled, since toggling an
        // already toggled tick changes nothing.
        if (gotTick) UpdateScore();
    }

    /// <summary>
    /// One tick image, with whether it is a target (IsActive) and whether the line has passed it
    /// while held (IsToggled); each change sets its color from these two flags.
    /// </summary>
    private class Tick
    {
        private Image image;
        private RectTransform rectTransform;

        public Tick(Image tick)
        {
            image = tick;
            rectTransform = tick.GetComponent<RectTransform>();
        }

        public bool IsActive { get; private set; }
        public bool IsToggled { get; private set; }

        public void Initialize(bool isActive)
        {
            IsActive = isActive;
            IsToggled = false;
            UpdateColor();
        }

        /// <summary>
        /// Mark the tick as toggled
        /// </summary>
        /// <returns>false if the tick was already toggled</returns>
        public bool Toggle()
        {
            if (!IsToggled)
            {
                IsToggled = true;
                UpdateColor();
                return true;
            }
            return false;
        }

        private void UpdateColor()
        {
            if (IsActive)
            {
                image.color = IsToggled ? ACTIVE_COLOR : TARGET_COLOR;
            }
            else
            {
                image.color = IsToggled ? MISS_COLOR : INACTIVE_COLOR;
            }
        }
    }
}
