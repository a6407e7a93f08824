using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// XP meter of one part on the results screen. It fills from the part's XP before the match to
/// its XP after, one level at a time: each level reached switches the results model to "levelUp",
/// and the results screen rebuilds and refills the meter when it returns.
/// Dispatches "open" once opened and "complete" once full.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class MatchResultsMeter : MonoBehaviour
{
    private const float FILL_TIME = 1f;

    [SerializeField]
    private Text partNameText;
    [SerializeField]
    private Text levelText;
    [SerializeField]
    private Text xpText;
    [SerializeField]
    private Image meterFill;

    public EventDispatcher dispatch = new EventDispatcher();

    [HideInInspector]
    public bool complete;

    private BladePart part;
    private int currentXP;
    private int endXP;
    private int level;

    private BasicTween fillTween;
    private int fillTarget;
    private bool filling;

    private float openDelay;
    private bool opening;

    public void Init(BladePart part, int gainedXP, int partXP)
    {
        this.part = part;
        endXP = partXP;
        currentXP = partXP - gainedXP;
        level = PlayerSaveDataManager.GetLevelFromExpPoints(currentXP);
        complete = false;
        filling = false;
        opening = false;

        partNameText.text = part.PartName.ToUpper();
        xpText.text = "+" + gainedXP.ToString("#,##0");
        ShowProgress(currentXP);

        GetComponent<CanvasGroup>().alpha = 0f;
    }

    /// <summary>
    /// Shows the meter after delay seconds, then dispatches "open".
    /// </summary>
    public void Open(float delay)
    {
        openDelay = delay;
        opening = true;
    }

    /// <summary>
    /// Builds the fill from the current XP up to the next level, or to the final XP if no level
    /// lies between.
    /// </summary>
    public void BuildMeterTween()
    {
        fillTarget = endXP;

        if (level < 5 && PlayerSaveDataManager.GetExpAtLevel(level + 1) <= endXP)
        {
            fillTarget = PlayerSaveDataManager.GetExpAtLevel(level + 1);
        }

        fillTween = new BasicTween(currentXP, fillTarget, FILL_TIME, new EaseFuntion(Ease.QuartEaseOut), 0f);
    }

    /// <summary>
    /// Starts the fill; build makes a new fill first, otherwise the one built last is used.
    /// </summary>
    public void FillMeter(bool build)
    {
        if (build)
        {
            BuildMeterTween();
        }

        filling = true;
    }

    void Update()
    {
        if (opening)
        {
            openDelay -= Time.deltaTime;

            if (openDelay <= 0f)
            {
                opening = false;
                GetComponent<CanvasGroup>().alpha = 1f;
                dispatch.DispatchEvent("open");
            }
        }

        if (filling)
        {
            float xp = fillTween.Update();

            if (xp >= fillTarget || fillTween.IsComplete)
            {
                filling = false;
                currentXP = fillTarget;

                bool levelUp = level < 5 && PlayerSaveDataManager.GetExpAtLevel(level + 1) <= currentXP;

                if (levelUp)
                {
                    level++;
                }

                ShowProgress(currentXP);

                if (currentXP >= endXP)
                {
                    complete = true;
                    dispatch.DispatchEvent("complete");
                }

                if (levelUp)
                {
                    MatchResultModel model = MatchResultModel.Instance;
                    model.CurrentLevelUpPart = part;
                    model.CurrentLevelUpPartLevel = level;
                    model.State = "levelUp";
                }
            }
            else
            {
                ShowProgress(xp);
            }
        }
    }

    /// <summary>
    /// The fill is the share of the current level's XP span reached; the top level shows full.
    /// </summary>
    private void ShowProgress(float xp)
    {
        levelText.text = level.ToString();

        if (level >= 5)
        {
            meterFill.fillAmount = 1f;
            return;
        }

        float start = PlayerSaveDataManager.GetExpAtLevel(level);
        float end = PlayerSaveDataManager.GetExpAtLevel(level + 1);
        meterFill.fillAmount = Mathf.Clamp01((xp - start) / (end - start));
    }
}
