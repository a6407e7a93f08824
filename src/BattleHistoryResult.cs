using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One battle row of the battle history: the two tops, their levels, the date and a burst mark.
/// </summary>
public class BattleHistoryResult : MonoBehaviour
{
    /// <summary>
    /// The result codes PlayerSaveDataManager stores in BladeBattle.Result. They are compared
    /// with that int, so they are int constants rather than an enum.
    /// </summary>
    public static class ResultType
    {
        public const int WIN = 0;
        public const int BURST = 1;
        public const int TIE = 2;
        public const int LOSS = 3;
        public const int SPIRIT_TAKEOVER = 4;
    }

    [SerializeField] private Text playerText;
    [SerializeField] private Text opponentText;
    [SerializeField] private Text levelText;
    [SerializeField] private Text opponentLevelText;
    [SerializeField] private Text dateText;
    [SerializeField] private GameObject burstIcon;

    private bool _win;
    private bool _burst;

    /// <summary>
    /// A win or a win by burst.
    /// </summary>
    public bool Win
    {
        get { return _win; }
    }

    /// <summary>
    /// Only a win by burst; a loss by burst does not count.
    /// </summary>
    public bool Burst
    {
        get { return _burst; }
    }

    public void Init(PlayerSaveDataManager.BladeBattle battle, string topPartName, int bladeSlot)
    {
        _win = battle.Result == ResultType.WIN || battle.Result == ResultType.BURST;
        _burst = battle.Result == ResultType.BURST;

        playerText.text = BladeManager.Instance.GetTopPartName(topPartName).ToUpper();
        opponentText.text = BladeManager.Instance.GetTopPartName(battle.OpponentTop.ObjectName).ToUpper();
        levelText.text = battle.Level.ToString();
        opponentLevelText.text = battle.OpponentLevel.ToString();
        dateText.text = battle.TimeStamp.ToString("dd/MM/yy HH:mm");

        // Either side bursting is marked on the row.
        burstIcon.SetActive(battle.Result == ResultType.BURST || battle.Result == ResultType.SPIRIT_TAKEOVER);
    }

    /// <summary>
    /// The dialog slides and fades the row in itself, so opening only shows it.
    /// </summary>
    public void Open(float delay, bool autoOpen, int index)
    {
        gameObject.SetActive(true);
    }
}
