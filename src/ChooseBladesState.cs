/*
 * Runs the blade selection screen. StartState resets match, AI and blades, spawns the selection
 * room, aims the camera at the room's focus child, picks which slot to show, registers the
 * multiplayer-start handler and opens the dialog. Each action method saves the current slot and
 * locks input. If the blade is already fused it fades out at once; otherwise it starts fusing and
 * raises a flag that Update polls until fusing ends. The fade-out callbacks kill the camera, hide
 * the dialog, destroy the room and switch to the next state, while EndState only removes the
 * network handler.
 */
using UnityEngine;

public class ChooseBladesState : BaseState
{

    /// <summary>
    /// Set from the dialog that Show returns in StartState. The fade callbacks clear it, so
    /// FadeOutForMultiplayerFinished has to use it before clearing it.
    /// </summary>
    private ChooseBladeDialog mChooseBladeDialog;

    /// <summary>
    /// Spawned in StartState from a resource and destroyed by every fade callback before the state
    /// changes.
    /// </summary>
    private GameObject mBladeSelectRoom = null;
    /// <summary>
    /// First child of the room; the camera follows it and ChooseBlade is initialised with it.
    /// </summary>
    private Transform mRoomFocus;
    private ChooseBlade mChooseBlade;

    /// <summary>
    /// Slot to reopen when StartState gets a negative parameter. Each fade callback except the
    /// avatar-track one stores the slot that was showing.
    /// </summary>
    private int mPreviousSlot;

    /// <summary>
    /// Pending-action flags: an action method sets one when it has to wait for the blade to fuse,
    /// and Update clears it and starts the matching fade once IsFused is true.
    /// </summary>
    public bool mPlaySelected;
    public bool mTournamentSelected;
    public bool mMultiplayerSelected;
    public bool mShowHistorySelected;
    public bool mShowStoreSelected;
    public bool mGoBackSelected;
    public bool mShowScanSelected;

    /// <summary>
    /// True only after PlayTutorial; it makes FadeOutFinished add a random opponent and launch,
    /// instead of going to single-player setup.
    /// </summary>
    public bool mTutorial;

    public ChooseBladesState()
    {
    }

    /// <summary>
    /// Each flag is tested separately every frame and cleared before its fade starts, so each
    /// request starts one fade. Play and multiplayer fade over 2 seconds here, longer than the 0.25
    /// seconds used when the blade was already fused.
    /// </summary>
    public override void Update(float dTime)
    {
        if (mPlaySelected && mChooseBlade != null && mChooseBlade.IsFused())
        {
            mPlaySelected = false;

            UIManager.Instance.FadeOut(true, true, 2.0f, FadeOutFinished);
        }

        if (mTournamentSelected && mChooseBlade != null && mChooseBlade.IsFused())
        {
            mTournamentSelected = false;

            UIManager.Instance.FadeOut(true, true, 0.25f, FadeOutForTournamentFinished);
        }

        if (mMultiplayerSelected && mChooseBlade != null && mChooseBlade.IsFused())
        {
            mMultiplayerSelected = false;

            UIManager.Instance.FadeOut(true, true, 2.0f, FadeOutForMultiplayerFinished);
        }

        if (mShowHistorySelected && mChooseBlade != null && mChooseBlade.IsFused())
        {
            mShowHistorySelected = false;

            UIManager.Instance.FadeOut(true, true, 0.5f, FadeOutForHistoryFinished);
        }

        if (mShowStoreSelected && mChooseBlade != null && mChooseBlade.IsFused())
        {
            mShowStoreSelected = false;

            UIManager.Instance.FadeOut(true, true, 0.5f, FadeOutForStoreFinished);
        }

        if (mShowScanSelected && mChooseBlade != null && mChooseBlade.IsFused())
        {
            mShowScanSelected = false;
            
            UIManager.Instance.FadeOut(true, true, 0.5f, FadeOutForScanFinished);
        }

        if (mGoBackSelected && mChooseBlade != null && mChooseBlade.IsFused())
        {
            mGoBackSelected = false;
            
            UIManager.Instance.FadeOut(true, true, 0.5f, FadeOutForGoBackFinished);
        }
    }

    /// <summary>
    /// Managers are reset first, then the room is built. The network handler is registered only
    /// after mChooseBlade is initialised, because HandleStartMultiplayerGameMessage reads from it.
    /// </summary>
    public override void StartState(int parameter)
    {
        MatchManager.Instance.NewMatch();
        AIBrain.Instance.StopMatch();
        BladeManager.Instance.ClearBlades();
        ArenaManager.Instance.ShowArena(false);
        UIManager.Instance.FadeIn(true, true, 0.5f, null);

        mBladeSelectRoom = GameObject.Instantiate(Resources.Load<GameObject>("ChooseBlades/BladeSelectRoom"));

        mRoomFocus = mBladeSelectRoom.transform.GetChild(0);

        // The room sits at z = 100; the camera below is placed at z = 101.20 and turned 180
        // degrees about y so it faces back toward the room.
        mBladeSelectRoom.transform.position = new Vector3(0.0f, 0.0f, 100.0f);

        CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, mRoomFocus, null, 0.0f, new Vector3(0.0f, 0.18f, 101.20f), new Vector3(354.32f, 180.0f, 0.0f));

        mChooseBlade = mBladeSelectRoom.GetComponent<ChooseBlade>();

        //if this is the first time we are playing, force them to pick the first blade
        if (PlayerSaveDataManager.Instance.HasCompletedTutorialPart(TutorialFlags.FirstBattle) == false)
        {
            // Until the first-battle tutorial step is done, the shown slot is forced to the slot
            // holding blade 1002, whatever the caller passed.
            parameter = PlayerSaveDataManager.Instance.GetBladeSlotIndex(1002);
        }
        //else if this is a return and a new parameter wasn't specified, show the player's current blade
        else if (parameter < 0 && PlayerSaveDataManager.Instance.CurrentBlade >= 0)
        {
            // A negative parameter means no slot was asked for, so the saved current blade
            // replaces mPreviousSlot. If CurrentBlade is also negative, mPreviousSlot keeps its
            // last value.
            mPreviousSlot = PlayerSaveDataManager.Instance.CurrentBlade;
        }

        // Example: parameter -1 with CurrentBlade 3 opens slot 3; parameter 5 opens slot 5 and
        // leaves mPreviousSlot unchanged.
        mChooseBlade.Initialize(mRoomFocus, ChooseBladeAnimator.AnimationStyle.HORIZONTAL, (parameter < 0) ? mPreviousSlot : parameter);

        // Paired with the unregister call in EndState.
        NetworkMessageManager.Instance.RegisterMessageHandler((ushort)NetworkMessageType.StartMultiplayerGame, new StateChangeMessage(), HandleStartMultiplayerGameMessage);

        mChooseBladeDialog = (ChooseBladeDialog)DialogManager.Instance.Show("ChooseBladeDialog");
    }

    /// <summary>
    /// Starts the multiplayer path when the start message arrives. On a client, the arena is first
    /// set from the message's parameter; then the peer saves its slot and fades out, either at once
    /// or after fusing, as Play does.
    /// </summary>
    public void HandleStartMultiplayerGameMessage(NetworkMessageBase msg)
    {
        if (NetworkConnectionManager.Instance.IsMultiplayer())
        {
            if (NetworkConnectionManager.Instance.IsClient())
            {
                var setLevelMessage = (StateChangeMessage)msg;
                ArenaManager.Instance.SetCurrentArena(setLevelMessage.mParameter);
            }
        }


        PlayerSaveDataManager.Instance.CurrentBlade = mChooseBlade.GetCurrentSlot();
        PlayerSaveDataManager.Instance.SavePlayerData();
        mChooseBlade.DisableInput();
        mTutorial = false;
        // The fade takes zero seconds when the blade is already fused; otherwise Update starts a 2
        // second fade once fusing ends.
        if (mChooseBlade.IsFused()) UIManager.Instance.FadeOut(true, true, 0.0f, FadeOutForMultiplayerFinished);
        else
        {
            mChooseBlade.FuseBlade(true, null);
            mMultiplayerSelected = true;
        }
    }

    /// <summary>
    /// Only the network handler is removed here; the room and dialog are torn down by the fade
    /// callbacks.
    /// </summary>
    public override void EndState()
    {
        NetworkMessageManager.Instance.UnregisterMessageHandler((ushort)NetworkMessageType.StartMultiplayerGame);
    }

    /// <summary>
    /// Leaves for a match. Part ids and their saved levels are read from mChooseBlade before it and
    /// the room are destroyed, so that order must stay.
    /// </summary>
    public void FadeOutFinished()
    {
        CameraManager.Instance.KillCamera();

        mChooseBladeDialog = null;
        DialogManager.Instance.Hide("ChooseBladeDialog");

        BladePartId topPart = null;
        BladePartId middlePart = null;
        BladePartId bottomPart = null;

        MatchManager.Instance.SetLocalPlayerBladeSlot(mChooseBlade.GetCurrentSlot());
        mChooseBlade.GetNames(ref topPart, ref middlePart, ref bottomPart);
        // Levels are looked up in the save data by each part's ObjectName.
        int topLevel = PlayerSaveDataManager.Instance.GetBladeTopLevel(topPart.ObjectName);
        int middleLevel = PlayerSaveDataManager.Instance.GetBladeMiddleLevel(middlePart.ObjectName);
        int bottomLevel = PlayerSaveDataManager.Instance.GetBladeBottomLevel(bottomPart.ObjectName);

        mPreviousSlot = mChooseBlade.GetCurrentSlot();

        mChooseBlade.Destroy();
        GameObject.Destroy(mBladeSelectRoom);

        // The player index in CreateBladeMessage depends on the role: the server announces its
        // blade as 0 and a client as 1, so the two peers fill different indexes.
        if (NetworkConnectionManager.Instance.IsMultiplayer())
        {
            if (NetworkConnectionManager.Instance.IsServer())
            {
                NetworkMessageManager.Instance.SendMessage((ushort)NetworkMessageType.CreateBlade, new CreateBladeMessage(0, topPart, middlePart, bottomPart, topLevel, middleLevel, bottomLevel), true);
            }
            else
            {
                NetworkMessageManager.Instance.SendMessage((ushort)NetworkMessageType.CreateBlade, new CreateBladeMessage(1, topPart, middlePart, bottomPart, topLevel, middleLevel, bottomLevel), true);
            }
        }
        else
        {
            // Offline, the local blade takes index 0.
            NetworkMessageManager.Instance.SendMessage((ushort)NetworkMessageType.CreateBlade, new CreateBladeMessage(0, topPart, middlePart, bottomPart, topLevel, middleLevel, bottomLevel), true);

            if (mTutorial)
            {
                BladePartId firstPart = null;
                BladePartId secondPart = null;
                BladePartId thirdPart = null;
                // The tutorial opponent gets random parts but reuses the player's three levels, as
                // index 1.
                BladeManager.Instance.GetRandomParts(ref firstPart, ref secondPart, ref thirdPart);

                NetworkMessageManager.Instance.SendMessage((ushort)NetworkMessageType.CreateBlade, new CreateBladeMessage(1, firstPart, secondPart, thirdPart, topLevel, middleLevel, bottomLevel), true);

                // Goes straight to launch with parameter 2, skipping single-player setup.
                GameStateManager.Instance.SwitchToState(BaseState.StateType.LAUNCH, 2);
            }
            else
            {
                GameStateManager.Instance.SwitchToState(BaseState.StateType.SINGLEPLAYERSETUP, 0);
            }
        }
    }

    /// <summary>
    /// Same teardown and part reads as FadeOutFinished, but no CreateBlade message is sent and the
    /// tournament menu follows.
    /// </summary>
    public void FadeOutForTournamentFinished()
    {
        CameraManager.Instance.KillCamera();

        mChooseBladeDialog = null;
        DialogManager.Instance.Hide("ChooseBladeDialog");

        BladePartId topPart = null;
        BladePartId middlePart = null;
        BladePartId bottomPart = null;

        MatchManager.Instance.SetLocalPlayerBladeSlot(mChooseBlade.GetCurrentSlot());
        mChooseBlade.GetNames(ref topPart, ref middlePart, ref bottomPart);
        int topLevel = PlayerSaveDataManager.Instance.GetBladeTopLevel(topPart.ObjectName);
        int middleLevel = PlayerSaveDataManager.Instance.GetBladeMiddleLevel(middlePart.ObjectName);
        int bottomLevel = PlayerSaveDataManager.Instance.GetBladeBottomLevel(bottomPart.ObjectName);

        mPreviousSlot = mChooseBlade.GetCurrentSlot();

        mChooseBlade.Destroy();
        GameObject.Destroy(mBladeSelectRoom);

        GameStateManager.Instance.SwitchToState(BaseState.StateType.TOURNAMENTMENU, 0);
    }

    /// <summary>
    /// Reads no parts; only the slot goes to MatchManager. The dialog's host panel is closed before
    /// the reference is dropped, and the state switch is not sent over the network.
    /// </summary>
    public void FadeOutForMultiplayerFinished()
    {
        CameraManager.Instance.KillCamera();

        mChooseBladeDialog.ShowHostMultiplayer(false, false);

        mChooseBladeDialog = null;
        DialogManager.Instance.Hide("ChooseBladeDialog");

        MatchManager.Instance.SetLocalPlayerBladeSlot(mChooseBlade.GetCurrentSlot());

        mPreviousSlot = mChooseBlade.GetCurrentSlot();

        mChooseBlade.Destroy();
        GameObject.Destroy(mBladeSelectRoom);

        GameStateManager.Instance.SwitchToStateNonNetworked(BaseState.StateType.BATTLEINTRO, 0);
    }

    /// <summary>
    /// The shown slot is handed to the history state as its parameter; no fade-in is started here.
    /// </summary>
    public void FadeOutForHistoryFinished()
    {
        CameraManager.Instance.KillCamera();

        mChooseBladeDialog = null;
        DialogManager.Instance.Hide("ChooseBladeDialog");

        int slot = mChooseBlade.GetCurrentSlot();

        mPreviousSlot = slot;

        mChooseBlade.Destroy();
        GameObject.Destroy(mBladeSelectRoom);

        GameStateManager.Instance.SwitchToState(BaseState.StateType.BATTLE_HISTORY, slot);
    }

    public void FadeOutForStoreFinished()
    {
        CameraManager.Instance.KillCamera();

        mChooseBladeDialog = null;
        DialogManager.Instance.Hide("ChooseBladeDialog");

        int slot = mChooseBlade.GetCurrentSlot();

        mPreviousSlot = slot;

        mChooseBlade.Destroy();
        GameObject.Destroy(mBladeSelectRoom);

        // The store state is entered first and then faded in over half a second.
        GameStateManager.Instance.SwitchToState(BaseState.StateType.STORE, slot);
        UIManager.Instance.FadeIn(true, true, 0.5f, null);
    }

    /// <summary>
    /// Like the store path, scan gets the slot and a fade-in after the switch, here over 0.25
    /// seconds.
    /// </summary>
    public void FadeOutForScanFinished()
    {
        CameraManager.Instance.KillCamera();

        mChooseBladeDialog = null;
        DialogManager.Instance.Hide("ChooseBladeDialog");

        int slot = mChooseBlade.GetCurrentSlot();

        mPreviousSlot = slot;

        mChooseBlade.Destroy();
        GameObject.Destroy(mBladeSelectRoom);

        GameStateManager.Instance.SwitchToState(BaseState.StateType.SCAN, slot);
        UIManager.Instance.FadeIn(true, true, 0.25f, null);
    }

    /// <summary>
    /// Returns to the intro state with the slot, then fades in.
    /// </summary>
    public void FadeOutForGoBackFinished()
    {
        CameraManager.Instance.KillCamera();

        mChooseBladeDialog = null;
        DialogManager.Instance.Hide("ChooseBladeDialog");

        int slot = mChooseBlade.GetCurrentSlot();

        mPreviousSlot = slot;

        mChooseBlade.Destroy();
        GameObject.Destroy(mBladeSelectRoom);

        GameStateManager.Instance.SwitchToState(BaseState.StateType.INTRO, slot);
        UIManager.Instance.FadeIn(true, true, 0.25f, null);
    }

    public int GetCurrentBladeUnlockCost()
    {
        return mChooseBlade.GetCurrentBladeUnlockCost();
    }

    /// <summary>
    /// Saves the shown slot as the current blade, so StartState's CurrentBlade branch reopens it on
    /// the next visit. The fade waits until fusing has finished.
    /// </summary>
    public void Play()
    {
        PlayerSaveDataManager.Instance.CurrentBlade = mChooseBlade.GetCurrentSlot();
        PlayerSaveDataManager.Instance.SavePlayerData();
        mChooseBlade.DisableInput();
        mTutorial = false;
        if (mChooseBlade.IsFused()) UIManager.Instance.FadeOut(true, true, 0.25f, FadeOutFinished);
        else
        {
            mChooseBlade.FuseBlade(true, null);
            mPlaySelected = true;
        }
    }

    /// <summary>
    /// Same pattern as Play, ending in the tournament menu.
    /// </summary>
    public void ShowTournaments()
    {
        PlayerSaveDataManager.Instance.CurrentBlade = mChooseBlade.GetCurrentSlot();
        PlayerSaveDataManager.Instance.SavePlayerData();
        mChooseBlade.DisableInput();
        mTutorial = false;
        if (mChooseBlade.IsFused()) UIManager.Instance.FadeOut(true, true, 0.25f, FadeOutForTournamentFinished);
        else
        {
            mChooseBlade.FuseBlade(true, null);
            mTournamentSelected = true;
        }
    }

    /// <summary>
    /// Unlike the other actions, it neither stores the current slot nor waits for fusing. It sets
    /// mTutorial so that FadeOutFinished builds the tutorial match.
    /// </summary>
    public void PlayTutorial()
    {
        PlayerSaveDataManager.Instance.SavePlayerData();
        mChooseBlade.DisableInput();
        mTutorial = true;
        UIManager.Instance.FadeOut(true, true, 0.25f, FadeOutFinished);
    }

    /// <summary>
    /// Leaves mTutorial as it was; FadeOutForHistoryFinished does not read it.
    /// </summary>
    public void ShowHistory()
    {
        PlayerSaveDataManager.Instance.CurrentBlade = mChooseBlade.GetCurrentSlot();
        PlayerSaveDataManager.Instance.SavePlayerData();
        mChooseBlade.DisableInput();
        if (mChooseBlade.IsFused()) UIManager.Instance.FadeOut(true, true, 0.25f, FadeOutForHistoryFinished);
        else
        {
            mChooseBlade.FuseBlade(true, null);
            mShowHistorySelected = true;
        }
    }

    /// <summary>
    /// Fades at once without locking input; the slot is saved in the callback, after the fade.
    /// </summary>
    public void ShowAvatarTrackResults()
    {
        UIManager.Instance.FadeOut(true, true, 0.25f, FadeOutForAvatarTrackResultsFinished);
    }

    private void FadeOutForAvatarTrackResultsFinished()
    {
        PlayerSaveDataManager.Instance.CurrentBlade = mChooseBlade.GetCurrentSlot();
        PlayerSaveDataManager.Instance.SavePlayerData();

        CameraManager.Instance.KillCamera();

        mChooseBladeDialog = null;
        DialogManager.Instance.Hide("ChooseBladeDialog");

        mChooseBlade.Destroy();
        GameObject.Destroy(mBladeSelectRoom);

        // Passes parameter -1; mPreviousSlot is not updated on this path.
        GameStateManager.Instance.SwitchToState(BaseState.StateType.AVATARTRACKRESULTS, -1);
    }

    public void ShowScanBlade()
    {
        PlayerSaveDataManager.Instance.CurrentBlade = mChooseBlade.GetCurrentSlot();
        PlayerSaveDataManager.Instance.SavePlayerData();
        mChooseBlade.DisableInput();
        if (mChooseBlade.IsFused()) UIManager.Instance.FadeOut(true, true, 0.25f, FadeOutForScanFinished);
        else
        {
            mChooseBlade.FuseBlade(true, null);
            mShowScanSelected = true;
        }
    }

    /// <summary>
    /// Fades straight out without fusing the blade first.
    /// </summary>
    public void ShowStore()
    {
        PlayerSaveDataManager.Instance.CurrentBlade = mChooseBlade.GetCurrentSlot();
        PlayerSaveDataManager.Instance.SavePlayerData();
        mChooseBlade.DisableInput();
        UIManager.Instance.FadeOut(true, true, 0.25f, FadeOutForStoreFinished);
    }

    public void GoBack()
    {
        PlayerSaveDataManager.Instance.CurrentBlade = mChooseBlade.GetCurrentSlot();
        PlayerSaveDataManager.Instance.SavePlayerData();
        mChooseBlade.DisableInput();
        if (mChooseBlade.IsFused()) UIManager.Instance.FadeOut(true, true, 0.25f, FadeOutForGoBackFinished);
        else
        {
            mChooseBlade.FuseBlade(true, null);
            mGoBackSelected = true;
        }
    }
    
    public bool IsBladeLocked()
    {
        return mChooseBlade.IsCurrentBladeLocked();
    }

    public int GetCurrentBladeSlotIndex()
    {
        return mChooseBlade.GetCurrentSlot();
    }

    public ChooseBlade GetChooseBlade()
    {
        return mChooseBlade;
    }
}
