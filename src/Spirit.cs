/*
 * Shows a spirit as a sequence of skeleton animations framed by a top and bottom bar, while
 * holding a slow-motion request on TimingManager. OnInitialized builds the bars once, hides every
 * skeleton and lays the bars out retracted. OnUpdate advances a timed state machine from Intro
 * (bars slide in) through Waiting and Appearing (appear and flash animations) to Idle. The effect
 * stays in Idle until TriggerAttack starts Finishing, which reaches Done after BAR_DROP seconds.
 * IsAlive is false only in Done, which lets the pool kill and reuse the instance.
 */
using System;
using UnityEngine;

public class Spirit : Effect
{
    public bool SwitchSide;
    public bool FromIntro;

    public SkeletonAnimation FlashAnimation;
    public SkeletonAnimation AppearAnimation;
    public SkeletonAnimation IdleAnimation;
    public string FlashAnimationName = "Flash";
    public string AppearAnimationName = "Attack";
    public string IdleAnimationName = "Idle";
    public Material TintMaterial;
    public float SpiritHeight = 10;
    private const float INITIAL_DELAY = 0.6f;
    private const float BAR_DROP = 0.3f;
    private const float SPIRIT_DELAY = 0.3f;
    private const float SPIRIT_OVERLAP = 0.25f;

    private float time;
    private State state;

    private bool initialized;
    private SpriteRenderer topBar;
    private SpriteRenderer bottomBar;
    private Action complete;

    private TimingManager.Token slowMotionToken;

    private static Vector3[] barStates = new Vector3[]{ new Vector3(1, 1, 1),
                                                        new Vector3(-1, -1, 1),
                                                        new Vector3(1, -1, 1),
                                                        new Vector3(-1, 1, 1)};

    protected override void OnInitialized()
    {
        // Reset on every Initialize, and PlayEffect runs Initialize, so a caller must set
        // SwitchSide after playing the effect.
        SwitchSide = false;
        if(!initialized)
        {
            // Created once per instance; the bars survive recycling as children of this transform.
            topBar = Instantiate(Resources.Load<SpriteRenderer>("Spirits/TopBar"));
            topBar.transform.SetParent(transform);
            bottomBar = Instantiate(Resources.Load<SpriteRenderer>("Spirits/BottomBar"));
            bottomBar.transform.SetParent(transform);
            initialized = true;
        }
        if (FlashAnimation != null)
        {
            FlashAnimation.skeleton.SetToSetupPose();
            // All skeletons start transparent, and OnUpdate raises each alpha to 1 as its
            // animation starts.
            FlashAnimation.skeleton.a = 0f;
            FlashAnimation.loop = false;
        }
        AppearAnimation.skeleton.SetToSetupPose();
        AppearAnimation.skeleton.a = 0f;
        AppearAnimation.loop = false;

		UnityEngine.Color color = BladeManager.Instance.GetLocalBlade().Top.UIColor1;

		if (TintMaterial != null) 
		{
			TintMaterial.SetColor ("_Color", color);
		}
        

        IdleAnimation.skeleton.SetToSetupPose();
        IdleAnimation.skeleton.a = 0f;
        IdleAnimation.loop = false;

        time = 0;
        state = State.Intro;
        Layout(0);

        // Requests a factor of 0.05. The token is released on the first update when FromIntro is
        // set, and otherwise by TriggerAttack.
        slowMotionToken = TimingManager.Instance.ModifyTime(0.05f);
    }

    private void Layout(float barExtension)
    {
        // The cube root eases the slide: an extension of 0.5 becomes about 0.794, which leaves
        // barExtensionNeg at about 0.206.
        barExtension = Mathf.Pow(barExtension, 0.33333334f);
        float barExtensionNeg = 1 - barExtension;

        // Make sure we compute the range using the UICamera (settings are stored there) not the current camera 
        float ratio = (float)Screen.width / Screen.height;
        // Compute the ratio required such that the top bar has a width equal to the width of the camera.
        // Normal screen would need to compress the width so it has a ratio of 3:4
        float requiredRatio = ratio / 0.75f; // (1920/1080) / (3/4) = (16/9) * (4/3)
        float size = UIManager.Instance.UICamera.orthographicSize;
        float height = size * 2;
        float width = height * ratio;
        float requiredHeight = SpiritHeight * requiredRatio;
        // These reduce to requiredScale = 1.5 * size / SpiritHeight and requiredWidth =
        // SpiritHeight / 0.75, so only requiredHeight depends on aspect. With size 5 and
        // SpiritHeight 10 on 1920x1080: requiredHeight 23.7, requiredScale 0.75, spillOver 3.33.
        float requiredScale = width / requiredHeight;
        float requiredWidth = height / requiredScale;
        float spillOver = Mathf.Abs(requiredWidth - SpiritHeight);
        Vector3 topBarSize = topBar.sprite.bounds.size;
        Vector3 bottomBarSize = bottomBar.sprite.bounds.size;
        float centerOfExcess = spillOver / 2 ;
        float centerOfEachBar = spillOver / 4;
        // Each bar is scaled to centerOfExcess tall. With the numbers above, the top bar sits at y
        // 10.83 when fully extended and 11.67 at extension 0, and the bottom bar at -0.83 and
        // -1.67.
        topBar.transform.localPosition = new Vector3(requiredHeight / 2, SpiritHeight + centerOfEachBar + (centerOfEachBar * barExtensionNeg), 0.01f);
        topBar.transform.localScale = new Vector3(requiredHeight / topBarSize.x, centerOfExcess / topBarSize.y, 0);
        bottomBar.transform.localPosition = new Vector3(requiredHeight / 2, -centerOfEachBar  - (centerOfEachBar * barExtensionNeg), -0.01f);
        bottomBar.transform.localScale = new Vector3(requiredHeight / bottomBarSize.x, centerOfExcess / bottomBarSize.y, 0);
        //Scale and placement of the spirit.
        //Default orientation is that the bottom of the spirit is right of the screen, so only apply the width correction, since we're on Landscape mode.
        gameObject.transform.localScale = new Vector3(SwitchSide ? -requiredScale : requiredScale, requiredScale, 1);
        // x lands at -width/2, or at +width/2 when SwitchSide mirrors the spirit. y in the example
        // is -5 + 1.67 * 0.75 = -3.75.
        gameObject.transform.localPosition = new Vector3((SwitchSide ? (width) : 0) - (size * ratio), -size + centerOfExcess * requiredScale, 1);//Start at the edge of the Camera, as the spirit is mirrored, go to the right, and adjust to the height of the camera.
    }

    protected override void OnKilled()
    {
        // Clears the animations so a recycled instance starts with none set.
        IdleAnimation.AnimationName = null;
        AppearAnimation.AnimationName = null;
        if (FlashAnimation != null)
        {
            FlashAnimation.AnimationName = null;
        }
    }

    private static Color SetAlpha(Color color, float alpha)
    {
        return new Color(color.r, color.g, color.b, alpha);
    }

    private void SetState(State newState)
    {
        state = newState;
        time = 0;
    }

    protected override void OnUpdate()
    {
        time += Time.deltaTime;
        // FromIntro skips the 0.6 s wait before the bars move.
        float delay = FromIntro ? 0f : INITIAL_DELAY; 
        if (FromIntro && slowMotionToken != null)
        {
            slowMotionToken.Dispose();
            slowMotionToken = null;
        }
        switch(state)
        {
            case State.Intro:
                if (time > delay)
                {
                    // With the default delay, time 0.75 gives delta 0.15 and so Layout(0.5). Past
                    // 0.3 s the bars snap fully in.
                    float delta = (time - delay);
                    if(delta > BAR_DROP)
                    {
                        Layout(1);
                        SetState(State.Waiting);
                    }
                    else
                    {
                        Layout(delta / BAR_DROP);
                    }
                }
                break;
            case State.Waiting:
                // time was reset on entering Waiting, so this is a further 0.3 s pause.
                if(time >  BAR_DROP)
                {
                    SetState(State.Appearing);
                    AppearAnimation.AnimationName = AppearAnimationName;
                    AppearAnimation.skeleton.a = 1f;
                    if (FlashAnimation != null)
                    {
                        FlashAnimation.AnimationName = FlashAnimationName;
                        FlashAnimation.skeleton.a = 1f;
                    }
                }
                break;
            case State.Appearing:
                // Idle starts 0.25 s after the appear animation and overlaps it.
                if (time > SPIRIT_OVERLAP)
                {
                    SetState(State.Idle);
                    IdleAnimation.AnimationName = IdleAnimationName;
                    IdleAnimation.skeleton.a = 1f;
                }
                break;
            case State.Idle:
                // Hides the appear skeleton once its non-looping animation has left track 0.
                if (AppearAnimation.state.GetCurrent(0) == null)
                {
                    AppearAnimation.skeleton.a = 0;
                }
                break;
            case State.Finishing:
                if (time > BAR_DROP)
                {
                    SetState(State.Done);
                }
                break;
        }
        base.OnUpdate();
    }

    public void TriggerAttack()
    {
        // Works from any state: it hides the idle skeleton, retracts the bars and ends the slow
        // motion at once.
        SetState(State.Finishing);
        IdleAnimation.skeleton.a = 0;
        Layout(0);

        if (slowMotionToken != null)
        {
            slowMotionToken.Dispose();
            slowMotionToken = null;
        }
    }

    public override bool IsAlive()
    {
        // Ignores the base particle, animator and simulator checks.
        return state != State.Done;
    }

    private enum State
    {
        Intro, Appearing, Waiting, Idle, Finishing, Done
    }
}
