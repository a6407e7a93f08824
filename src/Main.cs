/*
 * Starts every game manager in a set order, enters the intro state and applies the saved audio and
 * notification settings. Each frame it then drives the game with a fixed-step accumulator:
 * simulation steps of NetSimManager.FixedUpdateTime run until the accumulated real time is used
 * up, and the managers then get a fraction for rendering between steps. An active battle simulator
 * replaces the stepping, and the p key pauses it while the UI and popups keep updating.
 */
using UnityEngine;

public class Main : MonoBehaviour
{
    private float mFixedUpdateTime = 0.0f;
    private bool mPaused = false;

    /// <summary>
    /// Managers start first, then the intro state; settings load after the state switch and debug
    /// HUD. Audio volumes follow the loaded flags: 1 when enabled, 0 when disabled.
    /// </summary>
    void Start()
    {
        PlatformCore.InitializeCore();

        Utility.Initialize();
        TimingManager.Instance.Initialize();
        NetworkConnectionManager.Instance.Initialize();
        NotificationManager.Instance.Initialize();
        CameraManager.Instance.Initialize();
        UIManager.Instance.Initialize();
        GameStateManager.Instance.Initialize();
        ArenaManager.Instance.Initialize();
        BladeManager.Instance.Initialize();
		ProjectileManager.Instance.Initialize();
		PowerUpManager.Instance.Initialize();
		PopupManager.Instance.Initialize();
		TrailManager.Instance.Initialize();
        BladeCollider.Instance.Initialize();
        BuffManager.Instance.Initialize();
		AIBrain.Instance.Initialize();
		
        GameStateManager.Instance.SwitchToState(BaseState.StateType.INTRO, 0);

        DialogManager.Instance.Show("DebugHud");
		
		//Load player data here
        PlayerSaveDataManager.Instance.Initialize();
        PlayerSaveDataManager.Instance.LoadPlayerData();

        MusicManager.Instance.Mute = !PlayerSaveDataManager.Instance.MusicEnabled;
        if (!MusicManager.Instance.Mute)
        {
            AudioManager.Instance.SetVolume(AudioCue.CueType.Music, 1.0f);
        }
        else
        {
            AudioManager.Instance.SetVolume(AudioCue.CueType.Music, 0.0f);
        }

		if (PlayerSaveDataManager.Instance.SFXEnabled)
		{
			AudioManager.Instance.SetVolume(AudioCue.CueType.Effect, 1.0f);
            AudioManager.Instance.SetVolume(AudioCue.CueType.PitchEffect, 1.0f);
            AudioManager.Instance.SetVolume(AudioCue.CueType.UI, 1.0f);
		}    
		else
		{
			AudioManager.Instance.SetVolume(AudioCue.CueType.Effect, 0.0f);
            AudioManager.Instance.SetVolume(AudioCue.CueType.PitchEffect, 0.0f);
            AudioManager.Instance.SetVolume(AudioCue.CueType.UI, 0.0f);
		}    
        
        // The save data's push flag mirrors what the notification manager reports, not the other
        // way round.
        if (NotificationManager.Instance.NotificationsEnabled)
        {
            PlayerSaveDataManager.Instance.PushNotificationsEnabled = true;
        }
        else
        {
           PlayerSaveDataManager.Instance.PushNotificationsEnabled = false;
        }  

        Translator.Instance.SetLanguage( Application.systemLanguage );
        Application.targetFrameRate = 60;
    }

    /// <summary>
    /// p toggles pause. An active battle simulator takes over the simulation; otherwise fixed steps
    /// run. UI and popups update even when paused, effects only when not paused.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown("p"))
        {
            if (mPaused)
                mPaused = false;
            else
                mPaused = true;
        }

        if (BattleSimulator.Instance.IsActive())
        {
            BattleSimulator.Instance.Update();
        }
        else if (!mPaused)
        {
            // Steps run while any time is left, each subtracting one fixed step, so the
            // accumulator ends in (-step, 0].
            mFixedUpdateTime += Time.unscaledDeltaTime;
            while (mFixedUpdateTime > 0.0f)
            {
                BladeManager.Instance.StartUpdate();
                CameraManager.Instance.StartUpdate();
				ProjectileManager.Instance.StartUpdate();
				PowerUpManager.Instance.StartUpdate();

                TimingManager.Instance.Update(NetSimManager.FixedUpdateTime);
                NetworkConnectionManager.Instance.Update(NetSimManager.FixedUpdateTime);
                // Game state, AI and the simulation managers get TimingManager's delta, while
                // timing, networking, core and camera get the fixed step.
                GameStateManager.Instance.Update(TimingManager.Instance.GetFixedUpdateDeltaTime());

                AIBrain.Instance.Update(TimingManager.Instance.GetFixedUpdateDeltaTime());
                BladeManager.Instance.Update(TimingManager.Instance.GetFixedUpdateDeltaTime());
                BladeCollider.Instance.Update(TimingManager.Instance.GetFixedUpdateDeltaTime());
                ProjectileManager.Instance.Update(TimingManager.Instance.GetFixedUpdateDeltaTime());
                PowerUpManager.Instance.Update(TimingManager.Instance.GetFixedUpdateDeltaTime());
                TrailManager.Instance.Update(TimingManager.Instance.GetFixedUpdateDeltaTime());

                BladeManager.Instance.EndUpdate();
				ProjectileManager.Instance.EndUpdate();
				PowerUpManager.Instance.EndUpdate();
                
                mFixedUpdateTime -= NetSimManager.FixedUpdateTime;
                PlatformCore.UpdateCore(NetSimManager.FixedUpdateTime);
                CameraManager.Instance.Update(NetSimManager.FixedUpdateTime);
                NetworkVariableManager.Instance.CleanOldFrames();
            }

            // Gives a fraction in (0, 1] for rendering positions between steps. With a 0.02 step
            // and a 0.03 frame the accumulator goes 0.03 → 0.01 → -0.01 over two steps, giving
            // (0.02 - 0.01) / 0.02 = 0.5.
            float partialTime = (NetSimManager.FixedUpdateTime + mFixedUpdateTime) / NetSimManager.FixedUpdateTime;
            BladeManager.Instance.SetInterpolatedPos(partialTime);
            ProjectileManager.Instance.SetInterpolatedPos(partialTime);
            PowerUpManager.Instance.SetInterpolatedPos(partialTime);
            CameraManager.Instance.SetInterpolatedPos(partialTime);
            TrailManager.Instance.UpdateRender();
        }
        
        UIManager.Instance.Update(Time.unscaledDeltaTime);
		PopupManager.Instance.Update(Time.deltaTime);

        if(!mPaused)
            EffectManager.Instance.Update();
    }
}
