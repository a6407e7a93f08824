/*
 * Runs the in-battle HUD: on Enter it wires the music and SFX toggles, hides the pause overlay,
 * quit prompt and action buttons, fills in round and level labels, and builds a set of named
 * cameras for the camera dropdown. Each frame, Update fades the action buttons in or out as both
 * blades become active or stop being active, and counts the round timer down from 90. Pause,
 * resume and quit share one time token, so that time is only scaled once and is released on the
 * way out. Exit undoes the listeners and the camera override that Enter and SwitchCamera set up.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

public class BattleDialog : DialogController
{
    public Text RoundTime;
    public Text RoundText;
    public Text Player1;
    public Text Player2;

    public Dropdown CameraDropdown;

    public CanvasGroup ButtonContainer;

    public SpriteSheet AbilityActivator;
    public SpriteSheet SpiritActivator;

    public OverlayPanelController pauseOverlay;
    public PromptController confirmQuit;

    [SerializeField] ToggleSnappyButton musicButton;
    [SerializeField] ToggleSnappyButton sfxButton;

    /// <summary>
    /// Non-null only while a pause set up by PauseGame is in force; ResumeGame and Quit dispose it
    /// and set it back to null.
    /// </summary>
    TimingManager.Token pauseToken = null;

    /// <summary>
    /// Remembers the last visibility passed to a fade, so Update fades only when the state changes
    /// and not on every frame.
    /// </summary>
    bool wasShowingButtons = false;

    /// <summary>
    /// Builds a camera of the given type and gives it both targets and both parameter vectors; the
    /// single-target cameras below pass null and Vector3.zero for the unused pair.
    /// </summary>
    private static BaseCamera SetupCamera<TCamera>(Transform target0, Transform target1, Vector3 parameter0, Vector3 parameter1) where TCamera : BaseCamera, new()
    {
        TCamera cam = new TCamera();
        cam.SetTargets(target0, target1);
        cam.SetParams(parameter0, parameter1);
        return cam;
    }

    public override void Enter()
    {
        base.Enter();
        musicButton.Init();
        musicButton.Toggle(PlayerSaveDataManager.Instance.MusicEnabled);
        musicButton.dispatch.AddEventListener("click", onMusicClick);
        sfxButton.Init();
        sfxButton.Toggle(PlayerSaveDataManager.Instance.SFXEnabled);
        sfxButton.dispatch.AddEventListener("click", onSFXClick);
        pauseOverlay.Close();
        pauseOverlay.gameObject.SetActive(false);
        confirmQuit.Close();
        confirmQuit.gameObject.SetActive(false);
        // Buttons start invisible; Update fades them in once both blades are active.
        ButtonContainer.alpha = 0.0f;

        wasShowingButtons = false;

        BeyBlade localBlade = BladeManager.Instance.GetLocalBlade();
        RoundTime.text = "90";
        RoundText.text = Translator.Instance.Token("battle_round") + " " + MatchManager.Instance.GetCurrentRound();
        Player1.text = localBlade.Top.Level.ToString();

        BeyBlade remoteBlade = BladeManager.Instance.GetRemoteBlade();
        Player2.text = remoteBlade.Top.Level.ToString();

        // Assigning through the indexer overwrites earlier entries, so entering the dialog again
        // replaces the cameras instead of throwing on duplicate keys. "Auto" maps to null, and
        // passing null to the override is what Exit does to clear it.
        cameras["Auto"] = null;
        cameras["Follow"] = SetupCamera<FollowCamera>(localBlade.transform, null, new Vector3(4, 3, 0), Vector3.zero);
        cameras["Follow Behind"] = SetupCamera<FollowBehindCamera>(localBlade.transform, null, new Vector3(3, 2, 0), Vector3.zero);
        cameras["Frame"] = SetupCamera<FrameCamera>(localBlade.transform, remoteBlade.transform, new Vector3(0.5f, 0, 0), Vector3.zero);
        cameras["1st Person"] = SetupCamera<FirstPersonCamera>(localBlade.CenterEmitter, remoteBlade.CenterEmitter, new Vector3(1.5f, 0.75f, 0f), new Vector3(7, 3.5f, 0));
        cameras["Top Down"] = SetupCamera<TopDownCamera>(localBlade.CenterEmitter, remoteBlade.CenterEmitter, new Vector3(0f, 20, 0f), Vector3.zero);
        
        CameraDropdown.options.Clear();
        // Each option's text is a dictionary key, and SwitchCamera looks the camera back up by
        // that text.
        foreach (var c in cameras) CameraDropdown.options.Add(new Dropdown.OptionData() { text = c.Key });
        CameraDropdown.value = 0;

        Entered();
    }

    Dictionary<string, BaseCamera> cameras = new Dictionary<string, BaseCamera>();

    private void Update()
    {
        var blade = BladeManager.Instance.GetLocalBlade();
        var opp = BladeManager.Instance.GetRemoteBlade();

        // Both blades must exist and be ACTIVE; a missing blade counts as "hide".
        bool shouldShowButtons = blade != null && blade.GetState() == BeyBlade.BeyBladeState.ACTIVE && opp != null && opp.GetState() == BeyBlade.BeyBladeState.ACTIVE;
        
        if (shouldShowButtons && !wasShowingButtons)
        {
            ButtonContainer.gameObject.FadeIn(1f, EaseMode.In, EaseType.Quadratic, 0f);
            wasShowingButtons = true;
        }
        else if (!shouldShowButtons && wasShowingButtons)
        {
            ButtonContainer.gameObject.FadeOut(1f, EaseMode.Out, EaseType.Quadratic, 0f);
            wasShowingButtons = false;
        }

        // Shows whole seconds left, rounded up and never below zero. For example, a round time of
        // 12.3 gives 90 - 12.3 = 77.7, which becomes 78; past 90 seconds it shows 0.
        RoundTime.text = ((int)Mathf.Max(0, Mathf.Ceil(90f - MatchManager.Instance.GetRoundTime()))).ToString();
    }

    public void PauseGame()
    {
        // The null check keeps a second press from taking a second token while one is already
        // held.
        if (pauseToken == null)
            pauseToken = TimingManager.Instance.ModifyTime(0);

        pauseOverlay.Open();
    }

    public void ResumeGame()
    {
        if (pauseToken != null)
        {
            pauseToken.Dispose();
            pauseToken = null;
        }

        pauseOverlay.Close();
    }

    private void onMusicClick()
    {
        if (musicButton.IsOn)
        {
            MusicManager.Instance.Mute = false;
            AudioManager.Instance.SetVolume(AudioCue.CueType.Music, 1);
        }
        else
        {
            MusicManager.Instance.Mute = true;
            AudioManager.Instance.SetVolume(AudioCue.CueType.Music, 0);
        }

        PlayerSaveDataManager.Instance.MusicEnabled = musicButton.IsOn;
        PlayerSaveDataManager.Instance.SavePlayerData();
    }

    private void onSFXClick()
    {
        if (sfxButton.IsOn)
        {
            AudioManager.Instance.SetVolume(AudioCue.CueType.Effect, 1);
            AudioManager.Instance.SetVolume(AudioCue.CueType.PitchEffect, 1);
            AudioManager.Instance.SetVolume(AudioCue.CueType.UI, 1);
        }
        else
        {
            AudioManager.Instance.SetVolume(AudioCue.CueType.Effect, 0);
            AudioManager.Instance.SetVolume(AudioCue.CueType.PitchEffect, 0);
            AudioManager.Instance.SetVolume(AudioCue.CueType.UI, 0);
        }

        PlayerSaveDataManager.Instance.SFXEnabled = sfxButton.IsOn;
        PlayerSaveDataManager.Instance.SavePlayerData();
    }

    public void ConfirmQuit()
    {
        confirmQuit.Open();
    }

    public void DismissConfirmation()
    {
        confirmQuit.Close();
    }

    public void Quit()
    {
        // Releases any pause token before leaving, the same way ResumeGame does, then closes both
        // overlays, hides this dialog and switches to CHOOSEBLADE.
        if (pauseToken != null)
        {
            pauseToken.Dispose();
            pauseToken = null;
        }

        confirmQuit.Close();
        pauseOverlay.Close();

        DialogManager.Instance.Hide("BattleDialog", null);

        PowerUpManager.Instance.Clear();
        GameStateManager.Instance.SwitchToState(BaseState.StateType.CHOOSEBLADE, -1);
    }

    public void ActivateAbility1()
    {
        // Sends ability index 1 over the network only when the check passes; ActivateSpirit sends
        // index 0.
        if (AIBrain.Instance.IsSpiritAbiltyUsable() )
        {
            MatchManager.Instance.RecordAbilityUsage();
            AbilityActivator.Play();

            BeyBlade blade = BladeManager.Instance.GetLocalBlade();
            NetworkMessageManager.Instance.SendMessage(NetworkMessageManager.NetworkMessageType.ACTIVATE_ABILITY, new ActivateAbilityMessage(blade.Id, 1), true);
        }
    }

    public void AbilityButtonDown()
    {
    }

    public void AbilityButtonUp()
    {
    }

    public void ActivateSpirit()
    {
        // Unlike ActivateAbility1, the activator animation plays before the check, so it plays
        // even when no message is sent.
        SpiritActivator.Play();

        BeyBlade blade = BladeManager.Instance.GetLocalBlade();

        if (AIBrain.Instance.IsSpiritAbiltyUsable())
        {
            MatchManager.Instance.RecordSpiritUsage();
            NetworkMessageManager.Instance.SendMessage(NetworkMessageManager.NetworkMessageType.ACTIVATE_ABILITY, new ActivateAbilityMessage(blade.Id, 0), true);
        }
    }

    public void SwitchCamera(int index)
    {
        // The index is mapped to a camera through the option's text; choosing "Auto" passes null
        // to the override.
        BaseCamera cam = cameras[CameraDropdown.options[index].text];
        CameraManager.Instance.SetCameraOverride(cam);
        
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        // Removes the same listeners that Enter added, so entering again does not register them
        // twice.
        musicButton.dispatch.RemoveEventListener("click", onMusicClick);
        sfxButton.dispatch.RemoveEventListener("click", onSFXClick);

        // Clears any camera override that SwitchCamera set.
        CameraManager.Instance.SetCameraOverride(null);
        Exited();
    }
}
