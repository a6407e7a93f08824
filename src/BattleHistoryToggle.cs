using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Switch in the battle history header between the player's own battles (off) and the spirit
/// track battles (on).
/// </summary>
public class BattleHistoryToggle : MonoBehaviour
{
    [SerializeField] private Toggle toggle;
    [SerializeField] private BattleHistoryDialog dialog;

    /// <summary>
    /// Starts on the player's own battles; the dialog shows those itself on entry.
    /// </summary>
    public void Init()
    {
        toggle.onValueChanged.RemoveListener(OnValueChanged);
        toggle.isOn = false;
        toggle.onValueChanged.AddListener(OnValueChanged);
    }

    private void OnValueChanged(bool spiritBattles)
    {
        if (spiritBattles)
            dialog.ShowSpiritBattles();
        else
            dialog.ShowMyBattles();
    }
}
