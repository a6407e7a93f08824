/*
 * Shows end-of-match rewards and then plays them out over time. Init reads the shared match result
 * into a currency panel, two bonus panels and three part meters, and must run before Open because
 * Open and the fill chain use the meter list it builds. Open shows the screen, starts the bonus
 * panels and the continue button tween, and opens the meters with staggered delays. The last
 * meter's "open" event starts filling the first meter, and each "complete" event starts the next
 * one in turn. Update slides the continue button once the screen is open. It also replaces the
 * starting coin count with the saved total after a fixed delay.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MatchResultsScreen : MonoBehaviour {
    /// <summary>
    /// Seconds after Init before Update switches the currency panel from the starting count to the
    /// saved total.
    /// </summary>
    private const float CURRENCY_DELAY = 1.2f;
    [SerializeField]
    private Text headlineText;
    [SerializeField]
    private SnappyButton continueButton;
    [SerializeField]
    private MatchResultsMeter topMeter;
    [SerializeField]
    private MatchResultsMeter middleMeter;
    [SerializeField]
    private MatchResultsMeter bottomMeter;
    [SerializeField]
    private MatchResultsBonusPanel coinBonusPanel;
    [SerializeField]
    private MatchResultsBonusPanel xpBonusPanel;
    [SerializeField]
    private CurrencyPanel currencyPanel;

    private BasicTween continueButtonTween;

    private MatchResultModel model;

    private List<MatchResultsMeter> meters;
    private int currentFillingMeter;

    public float openDelay = 0.75f;
    public float continueButtonEaseTime = 0.35f;
    public float continueButtonFuse = 2f;
    public float bonusPanelFuse = 1f;

    private bool _open;

    private bool currencyUpdated;
    private float currencyDelayTimer;

    public void Init() {
        model = MatchResultModel.Instance;
        currencyUpdated = false;
        currencyDelayTimer = CURRENCY_DELAY;

        // The starting count leaves out this match's coins, so the later jump shows them arriving.
        // For example, 500 saved points with 120 match coins starts the panel at 380, and Update
        // then sets it to 500.
        int displayCoins = PlayerSaveDataManager.Instance.GetNumPoints() - model.Coins;
        currencyPanel.Init(displayCoins);

        coinBonusPanel.Init(model.Coins + model.BonusCoins, model.BonusCoins);

        xpBonusPanel.Init(model.XP + model.BonusXP, model.BonusXP);

        meters = new List<MatchResultsMeter>();
        meters.Add(topMeter);
        meters.Add(middleMeter);
        meters.Add(bottomMeter);
        currentFillingMeter = 0;

        headlineText.text = Translator.Instance.Token( model.Result.headlineID );

        // Each meter gets its part, the XP to add (the result's XP for that part plus bonus XP)
        // and the part's current XP.
        topMeter.Init(model.CurrentBeyBlade.Top, model.Result.topXP + model.BonusXP, model.TopXP);
        middleMeter.Init(model.CurrentBeyBlade.Middle, model.Result.middleXP + model.BonusXP, model.MiddleXP);
        bottomMeter.Init(model.CurrentBeyBlade.Bottom, model.Result.bottomXP + model.BonusXP, model.BottomXP);

        _open = false;
    }

    public void Open(bool hasOpened = false) {
        gameObject.SetActive(true);

        coinBonusPanel.Open(bonusPanelFuse);
        xpBonusPanel.Open(bonusPanelFuse + .2f);

        // The button eases from y -100 to 65 over continueButtonEaseTime, after a wait of
        // continueButtonFuse. Its position is set right away so it starts below the screen.
        continueButtonTween = new BasicTween(-100f, 65f, continueButtonEaseTime, new EaseFuntion(Ease.ExpoEaseOut), continueButtonFuse);
        continueButton.transform.localPosition = new Vector3(0f, continueButtonTween.value, 0f);

        // Meters open and the listener is attached only while the screen is not already open.
        // Close clears _open, so a later Open runs this again.
        if (!_open) {
            MatchResultsMeter last = meters[0];
            // With the default openDelay the meters open at 0.75, 0.95 and 1.15 seconds. The last
            // one opens last, so only its "open" event is listened for.
            float delay = openDelay;
            for (int i = 0; i < meters.Count; i++) {
                meters[i].Open(delay);
                last = meters[i];
                delay += .2f;
            }

            last.dispatch.AddEventListener("open", OnMetersOpen);
        }

        _open = true;
    }

    public void Update() {
        if (_open) {
            float buttonY = continueButtonTween.Update();
            continueButton.transform.localPosition = new Vector3(0f, buttonY, 0f);
        }

        // This timer starts at Init and runs whether or not the screen is open.
        if (currencyDelayTimer > 0) {
            currencyDelayTimer -= Time.deltaTime;
        }
        else if (!currencyUpdated) {
            currencyUpdated = true;
            currencyPanel.Coins = PlayerSaveDataManager.Instance.GetNumPoints();
        }
    }

    private void OnMetersOpen() {
        // Detaches from the last meter, where Open attached this handler.
        meters[meters.Count - 1].dispatch.RemoveEventListener("open", OnMetersOpen);

        FillMeter( meters[0] );
    }

    private void FillMeter(MatchResultsMeter meter) {
        meter.FillMeter(true);
        meter.dispatch.AddEventListener("complete", OnMeterFillComplete);
    }

    private void OnMeterFillComplete() {
        // The listener is removed from the meter that just finished before the index moves on.
        meters[currentFillingMeter].dispatch.RemoveEventListener("complete", OnMeterFillComplete);

        if (currentFillingMeter < meters.Count) {
            currentFillingMeter++;
        }

        // The chain runs 0 to 1 to 2. After the third meter the index equals Count (3) and filling
        // stops.
        if (currentFillingMeter < meters.Count) {
            FillMeter( meters[currentFillingMeter] );
        }
    }

    public void Close() {
        gameObject.SetActive(false);
        _open = false;
    }

    /// <summary>
    /// Detaches both handlers from every meter, whichever meter they were attached to.
    /// </summary>
    public void Kill() {
        foreach (MatchResultsMeter meter in meters) {
            meter.dispatch.RemoveEventListener("open", OnMetersOpen);
            meter.dispatch.RemoveEventListener("complete", OnMeterFillComplete);
        }
    }

    /// <summary>
    /// Rebuilds and refills the current meter, unless it is complete or every meter has filled,
    /// after the level-up screen returns.
    /// </summary>
    public void OnReturnFromLevelUp() {
        // The index check matters because the index equals Count once every meter has filled.
        if (currentFillingMeter < meters.Count && !meters[currentFillingMeter].complete) {
            meters[currentFillingMeter].BuildMeterTween();
            meters[currentFillingMeter].FillMeter(false);
        }
    }

    public bool IsOpen {
        get { return _open; }
    }
}
