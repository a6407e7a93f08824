using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel of the blade room with the shown blade's spirit and its battle record.
/// </summary>
public class BladeRoomHistoryPanelController : MonoBehaviour
{
    [SerializeField]
    private SpiritThumbsController spiritThumb;
    [SerializeField]
    private Text winsText;
    [SerializeField]
    private Text lossesText;
    [SerializeField]
    private Text drawsText;

    private string _currentSpirit = string.Empty;

    /// <summary>
    /// The spirit thumb id shown; empty until one is shown after Init.
    /// </summary>
    public string CurrentSpirit
    {
        get { return _currentSpirit; }
    }

    public void Init()
    {
        _currentSpirit = string.Empty;
        spiritThumb.Close();
    }

    public void Exit()
    {
        spiritThumb.Close();
    }

    public void Open()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void UpdateSpirit(string spiritThumbId)
    {
        _currentSpirit = spiritThumbId;
        spiritThumb.Close();
        spiritThumb.Init(spiritThumbId);
        spiritThumb.Open(true);
    }

    public void UpdateContent(PlayerSaveDataManager.BladeSlot slot)
    {
        winsText.text = slot.mWins.ToString();
        lossesText.text = slot.mLosses.ToString();
        drawsText.text = slot.mDraws.ToString();
    }
}
