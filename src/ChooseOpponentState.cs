/*
 * Shows a second selection room used to build the single-player opponent. StartState opens the
 * dialog, spawns the room at z = 99, moves its focus child, aims the camera there and sets up the
 * blade on slot 0. Play fades out and sends a CreateBlade message for index 1, with the parts
 * shown and the levels picked in the dialog. GoBack returns to single-player setup.
 */
using UnityEngine;

public class ChooseOpponentState : BaseState
{
    private GameObject mBladeSelectRoom = null;
    private Transform mRoomFocus;
    private ChooseBlade mChooseBlade;

    private ChooseOpponentDialog mChooseOpponentDialog;

    public bool mPlaySelected;

    public ChooseOpponentState()
    {
    }

    public override void Update(float dTime)
    {
        
    }

    public override void StartState(int parameter)
    {
        mChooseOpponentDialog = (ChooseOpponentDialog)DialogManager.Instance.Show("ChooseOpponentDialog");

        UIManager.Instance.FadeIn(true, true, 0.5f, null);

        mBladeSelectRoom = GameObject.Instantiate(Resources.Load<GameObject>("ChooseBlades/BladeSelectRoom_Opponent"));

        mRoomFocus = mBladeSelectRoom.transform.GetChild(0);

        mBladeSelectRoom.transform.position = new Vector3(0.0f, 0.0f, 99.0f);
        mRoomFocus.localPosition = new Vector3(0.0f, 0.22f, 0.38f);

        CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, mRoomFocus, null, 0.0f, new Vector3(0.0f, 0.38f, 101.41f), new Vector3(0.2211087f, 180.0f, 0.0f));

        mChooseBlade = mBladeSelectRoom.GetComponent<ChooseBlade>();

        // Starts on slot 0 with the vertical animation style, then separates the blade.
        mChooseBlade.Initialize(mRoomFocus, ChooseBladeAnimator.AnimationStyle.VERTICAL, 0, true);
        mChooseBlade.SeparateBlade();
    }
    

    public override void EndState()
    {
    }

    /// <summary>
    /// Levels are read from the dialog's selectors before Hide, and parts from mChooseBlade before
    /// Destroy; this method itself switches no state.
    /// </summary>
    public void FadeOutFinished()
    {
        CameraManager.Instance.KillCamera();

        int topLevel = mChooseOpponentDialog.topLevelSelect.Level;
        int middleLevel = mChooseOpponentDialog.middleLevelSelect.Level;
        int bottomLevel = mChooseOpponentDialog.bottomLevelSelect.Level;

        DialogManager.Instance.Hide("ChooseOpponentDialog");

        BladePartId topPart = null;
        BladePartId middlePart = null;
        BladePartId bottomPart = null;

        mChooseBlade.GetNames(ref topPart, ref middlePart, ref bottomPart);

        mChooseBlade.Destroy();
        GameObject.Destroy(mBladeSelectRoom);

        // Index 1 is the opponent, matching index 0 for the offline player in ChooseBladesState.
        NetworkMessageManager.Instance.SendMessage((ushort)NetworkMessageType.CreateBlade, new CreateBladeMessage(1, topPart, middlePart, bottomPart, topLevel, middleLevel, bottomLevel), true);
    }

    public void Play()
    {
        mChooseBlade.DisableInput();
        UIManager.Instance.FadeOut(true, true, 0.25f, FadeOutFinished);
    }

    public void GoBack()
    {
        mChooseBlade.DisableInput();
        UIManager.Instance.FadeOut(true, true, 0.25f, FadeOutForGoBackFinished);
    }

    /// <summary>
    /// Only the room object is destroyed here, and parameter -1 is passed to single-player setup.
    /// </summary>
    public void FadeOutForGoBackFinished()
    {
        CameraManager.Instance.KillCamera();

        DialogManager.Instance.Hide("ChooseOpponentDialog");

        GameObject.Destroy(mBladeSelectRoom);

        GameStateManager.Instance.SwitchToState(BaseState.StateType.SINGLEPLAYERSETUP, -1);
    }

    public ChooseBlade GetChooseBlade()
    {
        return mChooseBlade;
    }
}
