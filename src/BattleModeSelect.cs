using UnityEngine;

/// <summary>
/// Overlay of the blade room's play button: a battle against the computer, the weekly tournament,
/// or the local multiplayer lobby. Dispatches "close" whenever it closes.
/// </summary>
public class BattleModeSelect : MonoBehaviour
{
    [SerializeField]
    private GameObject modeButtons;
    [SerializeField]
    private JoinMultiplayerGame joinMultiplayer;

    private EventDispatcher _dispatch = null;

    public EventDispatcher Dispatch
    {
        get
        {
            if (_dispatch == null)
                _dispatch = new EventDispatcher();
            return _dispatch;
        }
    }

    public void Init()
    {
        gameObject.SetActive(false);
    }

    public void Open()
    {
        gameObject.SetActive(true);
        modeButtons.SetActive(true);
    }

    /// <summary>
    /// Also closes the lobby; it does not stop searching for hosts, since the lobby closes this
    /// itself when a connection is made.
    /// </summary>
    public void Close()
    {
        if (joinMultiplayer.gameObject.activeSelf)
        {
            joinMultiplayer.Close();
        }

        gameObject.SetActive(false);

        Dispatch.DispatchEvent(EventDispatcher.CLOSE);
    }

    public void SinglePlayer()
    {
        Close();
        ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).Play();
    }

    public void Tournament()
    {
        Close();
        ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).ShowTournaments();
    }

    public void Multiplayer()
    {
        modeButtons.SetActive(false);
        joinMultiplayer.Open();
    }

    /// <summary>
    /// Back button handler: leaving the lobby stops the search it started.
    /// </summary>
    public void Back()
    {
        if (joinMultiplayer.gameObject.activeSelf)
        {
            joinMultiplayer.StopClient();
        }

        Close();
    }
}
