using UnityEngine;

/// <summary>
/// Level-up screen of the match results, opened when the results model switches to "levelUp":
/// the part that levelled up, spinning in front of its glow, with its stats at the new level.
/// Continue switches the model back to "results".
/// </summary>
public class MatchResultsLevelUpScreen : MonoBehaviour
{
    [SerializeField]
    private LevelUpPartController partController;
    [SerializeField]
    private LevelUpPartGlowController glow;
    [SerializeField]
    private LevelUpStats stats;

    private GameObject partObject;
    private bool _open;

    public bool IsOpen
    {
        get { return _open; }
    }

    public void Init()
    {
        gameObject.SetActive(false);
        _open = false;
    }

    /// <summary>
    /// Shows a copy of the model's level-up part, so the blade on the results scene keeps its own.
    /// </summary>
    public void Open()
    {
        if (_open)
        {
            Close();
        }

        gameObject.SetActive(true);

        BladePartId id = MatchResultModel.Instance.CurrentLevelUpPart.GetBladePartId();

        switch (id.PartType)
        {
            case BladeManager.BladePartType.TOP:
                partObject = BladeManager.Instance.GetBladeTopObj(id);
                break;
            case BladeManager.BladePartType.MIDDLE:
                partObject = BladeManager.Instance.GetBladeMiddleObj(id);
                break;
            default:
                partObject = BladeManager.Instance.GetBladeBottomObj(id);
                break;
        }

        LevelUpPartObject levelUpPart = partObject.GetComponent<LevelUpPartObject>();
        if (levelUpPart == null)
        {
            levelUpPart = partObject.AddComponent<LevelUpPartObject>();
        }

        partController.Open(levelUpPart, 0.25f);
        glow.Open(0.25f);
        stats.Open();

        _open = true;
    }

    public void Close()
    {
        partController.Close();
        glow.Close();

        if (partObject != null)
        {
            Destroy(partObject);
            partObject = null;
        }

        gameObject.SetActive(false);
        _open = false;
    }

    /// <summary>
    /// Continue button handler; the results dialog closes this screen on the change.
    /// </summary>
    public void Continue()
    {
        MatchResultModel.Instance.State = "results";
    }
}
