using UnityEngine;

/// <summary>
/// Bottom bar of the blade room. Choosing shows the room's buttons (play, history, store, scan);
/// modifying shows save and cancel instead, following the room model's state.
/// </summary>
public class BladeRoomBottomNavigation : MonoBehaviour
{
    [SerializeField]
    private GameObject chooseButtons;
    [SerializeField]
    private GameObject modifyButtons;

    private BladeRoomModel model;

    public void Init()
    {
        model = BladeRoomModel.Instance;
        model.AddEventListener(EventDispatcher.CHANGE, OnModelChange);

        OnModelChange();
    }

    public void Exit()
    {
        model.RemoveEventListener(EventDispatcher.CHANGE, OnModelChange);
    }

    private void OnModelChange()
    {
        chooseButtons.SetActive(model.State == "chooseBlade");
        modifyButtons.SetActive(model.State == "modifyBlade");
    }
}
