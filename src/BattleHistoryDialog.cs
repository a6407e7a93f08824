/*
 * Shows the battle record of one blade slot as a scrolling list of win, loss and draw panels, with
 * level-up panels placed between them. Enter reads the slot from the current BattleHistoryState,
 * builds the panels and fills the summary stats. After that, the My Battles / Spirit Battles
 * header switches lists by clearing the content and building it again. BuildResults places each
 * panel at a y offset that keeps decreasing and then sizes the content rect to fit them all. Each
 * frame, Update lays the summary icons and texts out in one row from their current widths.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BattleHistoryDialog : DialogController
{
    /// <summary>
    /// Battles for bladeSlot, kept so that OnBattleHistoryChange can rebuild the My Battles list.
    /// </summary>
    public List<PlayerSaveDataManager.BladeBattle> battles;
    public int bladeSlot;

    [SerializeField] RectTransform contentRect;
    [SerializeField] GameObject winPrefab;
    [SerializeField] GameObject lossPrefab;
    [SerializeField] GameObject drawPrefab;
    [SerializeField] GameObject levelUpPrefab;

    [SerializeField] GameObject statsContainer;
    [SerializeField] GameObject trophyIcon;
    [SerializeField] GameObject burstIcon;
    [SerializeField] Text winPercent;
    [SerializeField] Text burstPercent;
    [SerializeField] Text battleCount;

    [SerializeField] BattleHistoryToggle toggle;
    [SerializeField] CanvasGroup myBattlesIcon;
    [SerializeField] CanvasGroup spiritBattlesIcon;

    [SerializeField] GameObject noHistory;

    /// <summary>
    /// Components of the result panels from the last BuildResults; the percentage stats are counted
    /// from this list, which is empty after a rebuild with null battles.
    /// </summary>
    List<BattleHistoryResult> results;

    /// <summary>
    /// Vertical gaps in UI units: contentBuffer is the padding at the top and bottom of the list,
    /// and contentMargin is the gap between panels.
    /// </summary>
    float resultSpacing = 102;
    float contentBuffer = 8.0f;
    float contentMargin = 5.0f;
    /// <summary>
    /// Tracks which list the header shows; Show methods act only on a real change.
    /// </summary>
    bool showingSpiritBattles = false;

	public override void Enter()
    {
        base.Enter();

        toggle.Init();
        
        bladeSlot = ((BattleHistoryState)GameStateManager.Instance.GetCurrentState()).BladeSlot;

        battles = PlayerSaveDataManager.Instance.GetBladeSlot(bladeSlot).mBattles;

        ClearResults();

        // Builds the list once here so that the stats below can be counted from results.
        BuildResults(battles, bladeSlot);

        if (results.Count == 0)
        {
            statsContainer.SetActive(false);
        }
        else
        {
            statsContainer.SetActive(true);
        }

        string text = Translator.Instance.Token("battle_history_last_battle");

        // With more than one result, the plural text has its "#num_battles" marker replaced by the
        // count, capped at 25: with 30 results the text shows 25. The text must contain the
        // marker, or strings[1] will not exist.
        if (results.Count > 1)
        {
            text = Translator.Instance.Token("battle_history_last_battles");
            
            string[] token = new string[] { "#num_battles" };
            string[] strings = text.Split(token, System.StringSplitOptions.None);

            text = strings[0] + Mathf.Min(25, results.Count) + strings[1];
        }

        battleCount.text = text;
        
        winPercent.text = GetWinPercent() + "%";
        burstPercent.text = GetBurstPercent() + "%";

        // Setting the flag to true first makes ShowMyBattles take its branch, which sets the
        // header icons and clears and rebuilds the My Battles list.
        showingSpiritBattles = true;
        ShowMyBattles();

        Entered();
	}

    public void Update()
    {
        // Places the trophy, win %, burst icon and burst % left to right after the battle count,
        // using each element's sizeDelta width. There is a gap of 25 between groups and 10 between
        // an icon and its text. For example, with the count at x 0 and 200 wide, the trophy goes
        // to 225; if the trophy is 40 wide, the win % goes to 275.
        float battleCountWidth = battleCount.GetComponent<RectTransform>().sizeDelta.x;

        float textMargin = 25;
        float groupMargin = 10;

        float trophyWidth = trophyIcon.GetComponent<RectTransform>().sizeDelta.x;
        float winPercentWidth = winPercent.GetComponent<RectTransform>().sizeDelta.x;
        float burstWidth = burstIcon.GetComponent<RectTransform>().sizeDelta.x;
        float burstPercentWidth = burstPercent.GetComponent<RectTransform>().sizeDelta.x;

        float trophyLoc = battleCount.transform.localPosition.x + battleCountWidth + textMargin;
        float winPercentLoc = trophyLoc + trophyWidth + groupMargin;
        float burstLoc = winPercentLoc + winPercentWidth + textMargin;
        float burstPercentLoc = burstLoc + burstWidth + groupMargin;

        trophyIcon.transform.localPosition = new Vector3(trophyLoc, trophyIcon.transform.localPosition.y, 0);
        winPercent.transform.localPosition = new Vector3(winPercentLoc, winPercent.transform.localPosition.y, 0);
        burstIcon.transform.localPosition = new Vector3(burstLoc, burstIcon.transform.localPosition.y, 0);
        burstPercent.transform.localPosition = new Vector3(burstPercentLoc, burstPercent.transform.localPosition.y, 0);
    }

    #region Results    
    public void BuildResults(List<PlayerSaveDataManager.BladeBattle> battles, int bladeSlot)
    {
        results = new List<BattleHistoryResult>();

        // Null battles, as passed for spirit battles, shows the no-history panel and leaves
        // results empty.
        if (battles == null)
        {
            contentRect.gameObject.SetActive(false);
            noHistory.SetActive(true);
            return;
        }
       
        contentRect.gameObject.SetActive(true);
        noHistory.SetActive(false);

        string topPartName = PlayerSaveDataManager.Instance.GetBladeSlot(bladeSlot).mTop.ObjectName;
        // previousLevel starts at the part's current level, so panels are added for levels above
        // the level of the first battle.
        int previousLevel = PlayerSaveDataManager.Instance.GetBladeSlotTopPartLevel(bladeSlot);

        int index = 0;
        float yPosition = -contentBuffer;

        for (int i = 0; i < battles.Count; i++)
        {
            GameObject resultPrefab;

            // SPIRIT_TAKEOVER is shown with the loss panel; anything other than LOSS,
            // SPIRIT_TAKEOVER or TIE uses the win panel.
            if (battles[i].Result == BattleHistoryResult.ResultType.LOSS || battles[i].Result == BattleHistoryResult.ResultType.SPIRIT_TAKEOVER)
                resultPrefab = lossPrefab;
            else if (battles[i].Result == BattleHistoryResult.ResultType.TIE)
                resultPrefab = drawPrefab;
            else
                resultPrefab = winPrefab;

            // Play back any level-ups that happened since the last battle
            int battleLevel = battles[i].Level;
            // Adds one level-up panel for each level between this battle's level and the one
            // before it, counting down. For example, with previousLevel 5 and a battle at level 3,
            // panels for 5 and 4 are added before the battle panel; equal or higher levels add
            // none.
            while (battleLevel < previousLevel)
            {
                GameObject levelUpObject = GameObject.Instantiate(levelUpPrefab);
                BattleHistoryLevelUp levelUp = levelUpObject.GetComponent<BattleHistoryLevelUp>();

                levelUp.SetLevel(previousLevel);
                AddResultPanel(index, yPosition, levelUpObject);
                yPosition -= contentMargin + levelUp.GetComponent<RectTransform>().sizeDelta.y;

                ++index;
                --previousLevel;
            }

            previousLevel = battleLevel;
            
            GameObject resultObject = GameObject.Instantiate(resultPrefab);
            BattleHistoryResult result = resultObject.GetComponent<BattleHistoryResult>();
            result.Init(battles[i], topPartName, bladeSlot);

            AddResultPanel(index, yPosition, resultObject);
            yPosition -= contentMargin + result.GetComponent<RectTransform>().sizeDelta.y;
            results.Add(result);

            // Staggers each result's opening by 0.08 seconds per battle index; level-up panels are
            // not counted in that index.
            result.Open(i * 0.08f, true, i);

            ++index;
        }


        // Turns the running offset into the content height. For two panels 100 tall, y = -8 - 105
        // - 105 = -218, so the height is 218 - 5 + 8 = 221: padding of 8, then 100, a gap of 5,
        // 100, and padding of 8.
        contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, -yPosition - contentMargin + contentBuffer);
        contentRect.localPosition = new Vector3(0, 0, 0);
    }

    void AddResultPanel(int index, float yPosition, GameObject result)
    {
        float animationDelay = 0.025f;

        RectTransform resultRectTransform = result.GetComponent<RectTransform>();
        resultRectTransform.SetParent(contentRect);
        resultRectTransform.localScale = contentRect.localScale;

        // Set Position
        Vector3 finalPosition = new Vector3(0, yPosition, 0);
        // Each panel slides up 100 units into place while fading in, delayed 0.025 seconds per
        // list index so that the rows cascade.
        Vector3 initialPosition = new Vector3(0, finalPosition.y - 100, 0);

        result.AnimatePositionTo(finalPosition, .33f, EaseMode.Out, EaseType.Exponential, initialPosition, index * animationDelay);
        result.AnimateAlphaTo(1.0f, .33f, EaseMode.Out, EaseType.Exponential, 0f, index * animationDelay);  
    }

    void AddLevelUpPanel(int index, BattleHistoryLevelUp levelUpPanel)
    {
        RectTransform levelUpRectTransform = levelUpPanel.GetComponent<RectTransform>();
        levelUpRectTransform.SetParent(contentRect);
        levelUpRectTransform.localPosition = new Vector3(0, index * -resultSpacing, 0);
        levelUpRectTransform.localScale = contentRect.localScale;
    }

    #endregion

    #region Header
    public void ShowMyBattles()
    {
        if (showingSpiritBattles)
        {
            showingSpiritBattles = false;

            spiritBattlesIcon.alpha = 0.5f;
            myBattlesIcon.alpha = 1f;

            OnBattleHistoryChange(BattleHistoryType.MY_BATTLES);
        }
    }

    public void ShowSpiritBattles()
    {
        if (!showingSpiritBattles)
        {
            showingSpiritBattles = true;

            spiritBattlesIcon.alpha = 1f;
            myBattlesIcon.alpha = 0.5f;

            OnBattleHistoryChange(BattleHistoryType.SPIRIT_TRACK_BATTLES);
        }
    }
    #endregion

    #region Navigation
    public void ClosePressed()
    {
        // Goes back one state and hides this dialog by its registered name.
        GameStateManager.Instance.GoBack(-1);
        DialogManager.Instance.Hide("BattleHistory", null);
    }
    #endregion

    #region Lifecycle
	public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        ClearResults();
        Exited();
	}

    void ClearResults()
    {
        // Destroys every child of the content rect, both result and level-up panels, and scrolls
        // back to the top.
        foreach (Transform child in contentRect.transform)
        {
            GameObject.Destroy(child.gameObject);
        }

        contentRect.localPosition = new Vector3(0, 0, 0);
    }
    #endregion

    #region Button Controllers
    public void OnBattleHistoryChange(string battleHistoryType)
    {
        ClearResults();
        
        // Any type other than these two constants only clears the list.
        if (battleHistoryType == BattleHistoryType.MY_BATTLES)
            BuildResults(battles, bladeSlot);
        if (battleHistoryType == BattleHistoryType.SPIRIT_TRACK_BATTLES)
            BuildResults(null, -1);
    }
    #endregion

    #region Calculations
    int GetWinPercent()
    {
        // Returns 0 with no results so that it never divides by zero; otherwise it gives wins as a
        // share of the results, rounded down. For example, 2 wins in 3 gives 66.
        if (results.Count == 0) return 0;

        float totalBattles = 0;
        float totalWins = 0;

        for (int i = 0; i < results.Count; i++)
        {
            var result = results[i];

            if (result.Win)
            { totalWins++; }
            
            totalBattles++;
        }

        float percent = totalWins / totalBattles;
        return Mathf.FloorToInt(percent*100);
    }

    int GetBurstPercent()
    {
        // Same rules as GetWinPercent, but counting bursts: 1 burst in 4 results gives 25.
        if (results.Count == 0) return 0;

        float totalBattles = 0;
        float totalBursts = 0;

        for (int i = 0; i < results.Count; i++)
        {
            var result = results[i];

            if (result.Burst)
            { totalBursts++; }

            totalBattles++;
        }

        float percent = totalBursts / totalBattles;
        return Mathf.FloorToInt(percent * 100);
    }
    #endregion
}

/// <summary>
/// String keys passed to OnBattleHistoryChange by the header buttons.
/// </summary>
public static class BattleHistoryType
{
    public static string MY_BATTLES = "myBattles";
    public static string SPIRIT_TRACK_BATTLES = "spiritTrackBattles";
}
