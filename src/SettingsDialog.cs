/*
 * Slides the settings panel into view and routes its close and clear-data buttons.
 */
using UnityEngine;

public class SettingsDialog : DialogController 
{
    [SerializeField]
    private GameObject panelContainer;

    [SerializeField]
    private ClearDataConfirmation clearDataConfirmation;

    private BasicTween slideTween;

    public override void Enter()
    {
        base.Enter();
        // The panel rises from 800 units below to its resting position over 0.35 seconds with an
        // exponential ease-out. Update applies the tween only while the dialog is entered.
        slideTween = new BasicTween(-800f, 0f, 0.35f, new EaseFuntion(Ease.ExpoEaseOut), 0f);
        panelContainer.transform.localPosition = Vector3.up * slideTween.value;
        Entered();
    }

    private void Update()
    {
        if(IsEntered)
            panelContainer.transform.localPosition = Vector3.up * slideTween.Update();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    public void OnClose()
    {
        // Closing returns the game to the intro state and hides this dialog by name.
        GameStateManager.Instance.SwitchToState(BaseState.StateType.INTRO, 0);
        DialogManager.Instance.Hide("SettingsDialog", null);
    }

    public void OnClearDataClick()
    {
        clearDataConfirmation.Open();
    }


}
