/*
 * Checks tween timing on the shared PlayerLoop: a fuse or start delay holds the start value, the
 * run ends exactly on the target, and completion fires once per run. PlayerLoop.Reset comes first
 * in each test so timing left by other tests does not carry over. The last test checks that a fade
 * started from another fade's callback still calls its own callback.
 */
using UnityEngine;
using Xunit;

public class TweenTests
{
    [Fact]
    public void BasicTweenWaitsForItsFuseEndsOnItsEndValueAndCompletesOnce()
    {
        PlayerLoop.Reset();
        // Runs 0 to 10 over 0.5 s after a 0.25 s fuse; the update counts below assume a fixed
        // step, with 14 inside the fuse, 44 inside the run and 54 past its end.
        BasicTween tween = new BasicTween(0f, 10f, 0.5f, Ease.QuartEaseIn, 0.25f);
        int completions = 0;
        tween.AddEventListener(EventDispatcher.COMPLETE, () => completions++);

        for (int i = 0; i < 14; i++) tween.Update();
        Assert.False(tween.HasStarted);
        Assert.Equal(0f, tween.value);

        for (int i = 0; i < 30; i++) tween.Update();
        Assert.True(tween.HasStarted);
        Assert.False(tween.IsComplete);
        // QuartEaseIn moves slowly at first, so the value can lie anywhere in this range here but
        // must not have reached 10.
        Assert.InRange(tween.value, 5f, 9.9f);

        for (int i = 0; i < 10; i++) tween.Update();
        Assert.True(tween.IsComplete);
        Assert.Equal(10f, tween.value);
        Assert.Equal(1, completions);

        // Reset rewinds it to run again from the start.
        tween.Reset();
        Assert.Equal(0f, tween.value);
        // 46 updates cover the fuse and the run again, and the count of 2 shows the event fires
        // once for each run.
        for (int i = 0; i < 46; i++) tween.Update();
        Assert.Equal(10f, tween.value);
        Assert.Equal(2, completions);
    }

    [Fact]
    public void AnimateScaleToHoldsItsStartThroughTheDelayAndEndsOnTheTarget()
    {
        PlayerLoop.Reset();
        GameObject card = new GameObject("Card");
        // The start scale of 4 is given explicitly, with a 0.25 s delay before the 0.5 s run.
        card.AnimateScaleTo(new Vector3(1f, 1f, 1f), 0.5f, EaseMode.InOut, EaseType.Cubic, new Vector3(4f, 4f, 1f), startTime: 0.25f);

        PlayerLoop.Wait(0.2f);
        // At 0.2 s the delay still holds the start value.
        Assert.Equal(4f, card.transform.localScale.x);

        PlayerLoop.Wait(0.45f);
        // At 0.65 s the run is underway, so the scale lies strictly between the two ends.
        Assert.InRange(card.transform.localScale.x, 1f + 1e-4f, 4f - 1e-4f);

        PlayerLoop.Wait(0.1f);
        // At 0.75 s the run has ended, and the scale sits exactly on the target.
        Assert.Equal(1f, card.transform.localScale.x);
    }

    [Fact]
    public void OverAndBackPassesTheTargetBeforeSettlingOnIt()
    {
        PlayerLoop.Reset();
        GameObject ball = new GameObject("EnergyBall");
        ball.transform.localScale = Vector3.zero;
        // OverAndBack with Out is expected to pass the target before it settles on it.
        ball.AnimateScaleTo(new Vector3(1f, 1f, 1f), 0.5f, EaseMode.Out, EaseType.OverAndBack, null, 0f);

        float largest = 0f;
        // The largest scale over 40 steps catches the overshoot, which a check at the end alone
        // would miss.
        for (int i = 0; i < 40; i++) { PlayerLoop.Step(); largest = Mathf.Max(largest, ball.transform.localScale.x); }
        Assert.True(largest > 1.05f);
        Assert.Equal(1f, ball.transform.localScale.x);
    }

    [Fact]
    public void AFadeStartedWhenAnotherEndsCallsItsOwnCallback()
    {
        new GameStart();
        bool faded = false;
        // The inner FadeIn starts from inside the FadeOut's callback and must still call its own
        // callback within the second of waiting.
        UIManager.Instance.FadeOut(true, true, 0.2f, () => UIManager.Instance.FadeIn(true, true, 0.2f, () => faded = true));
        PlayerLoop.Wait(1);
        Assert.True(faded);
    }
}
