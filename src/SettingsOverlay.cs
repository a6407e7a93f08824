/*
 * Runs the settings overlay. Init closes it, sets the music and SFX toggles from saved
 * preferences, prepares the other buttons and creates the dispatcher. Open shows it and subscribes
 * the click handlers, and Close unsubscribes them, saves player data and dispatches "close". The
 * music and SFX handlers set their cue volumes to 1 or 0 and store the choice. Update keeps the
 * notifications toggle, label and saved flag matched to the notification manager every frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SettingsOverlay : MonoBehaviour
{
    [SerializeField]
    OverlayPanelController panel;
    [SerializeField]
    ClearDataConfirmation clearDataConfirmation;
    [SerializeField]
    ToggleSnappyButton musicButton;
    [SerializeField]
    ToggleSnappyButton sfxButton;
    [SerializeField]
    ToggleSnappyButton notificationsButton;
    [SerializeField]
    SnappyButton howToPlayButton;
    [SerializeField]
    Text notificationsText;
    [SerializeField]
    SnappyButton privacyPolicyButton;
    [SerializeField]
    PPEulaViewer ppEulaViewer;
    [SerializeField]
	Color onColor;
	[SerializeField]
	Color offColor;

    [HideInInspector]
    public EventDispatcher dispatch;

    public void Init()
    {
		panel.Close();
        clearDataConfirmation.Init();
        // Init leaves the overlay hidden, so Open is what shows it.
        this.gameObject.SetActive(false);

        // Close dispatches through this, so Init must have run before Close.
        dispatch = new EventDispatcher();

        musicButton.Init();
        musicButton.Toggle(PlayerSaveDataManager.Instance.MusicEnabled);

        sfxButton.Init();
        sfxButton.Toggle(PlayerSaveDataManager.Instance.SFXEnabled);

        notificationsButton.Init();
        privacyPolicyButton.Init();
        howToPlayButton.Init();
    }

    public void Open()
    {
        this.gameObject.SetActive(true);

        panel.Open();

        // Handlers are attached on each Open and removed in Close, so these calls come in pairs.
        musicButton.dispatch.AddEventListener("click", onMusicClick);
        sfxButton.dispatch.AddEventListener("click", onSFXClick);
        notificationsButton.dispatch.AddEventListener("click", onNotificationsClick);
    }

    public void Close()
    {
        panel.Close();
        gameObject.SetActive(false);

        musicButton.dispatch.RemoveEventListener("click", onMusicClick);
        sfxButton.dispatch.RemoveEventListener("click", onSFXClick);
        notificationsButton.dispatch.RemoveEventListener("click", onNotificationsClick);

        // Saving here keeps the music and SFX choices made while the overlay was open.
        PlayerSaveDataManager.Instance.SavePlayerData();

        dispatch.DispatchEvent("close");
    }

    public void ClearData()
    {
        clearDataConfirmation.Open();
    }

	public void HowToPlay()
	{
        // Resets the tutorial, switches to blade selection and hides the "Intro" dialog.
        PlayerSaveDataManager.Instance.ResetTutorial();
		GameStateManager.Instance.SwitchToState( BaseState.StateType.CHOOSEBLADE );
        DialogManager.Instance.Hide("Intro");
	}

    void onMusicClick() {
        // Music on sets the music cue volume to 1 and unmutes the music manager; off sets 0 and
        // mutes it.
        if (musicButton.IsOn) {
            MusicManager.Instance.Mute = false;
            AudioManager.Instance.SetVolume(AudioCue.CueType.Music, 1);
        } else {
            MusicManager.Instance.Mute = true;
            AudioManager.Instance.SetVolume(AudioCue.CueType.Music, 0);

        }

        PlayerSaveDataManager.Instance.MusicEnabled = musicButton.IsOn;
    }

    void onSFXClick() {
        // Sound effects cover three cue types: Effect, PitchEffect and UI.
        if (sfxButton.IsOn) {
            AudioManager.Instance.SetVolume(AudioCue.CueType.Effect, 1);
            AudioManager.Instance.SetVolume(AudioCue.CueType.PitchEffect, 1);
            AudioManager.Instance.SetVolume(AudioCue.CueType.UI, 1);
        } else {
            AudioManager.Instance.SetVolume(AudioCue.CueType.Effect, 0);
            AudioManager.Instance.SetVolume(AudioCue.CueType.PitchEffect, 0);
            AudioManager.Instance.SetVolume(AudioCue.CueType.UI, 0);
        }

        PlayerSaveDataManager.Instance.SFXEnabled = sfxButton.IsOn;
    }

    public void Update() {
        // The notification manager's state decides the toggle each frame, so a click on the toggle
        // is replaced by that state on the next Update.
        if( NotificationManager.Instance.NotificationsEnabled ) {
            notificationsButton.Toggle( true );
            SetNotificationsText( notificationsButton.IsOn );
            PlayerSaveDataManager.Instance.PushNotificationsEnabled = true;
        }
        else {
            notificationsButton.Toggle( false );
            SetNotificationsText( false );
            PlayerSaveDataManager.Instance.PushNotificationsEnabled = false;
		}
    }

    void onNotificationsClick() {
    }

    void SetNotificationsText(bool enabled) {
        if (enabled) {
            notificationsText.color = onColor;
            notificationsText.text = Translator.Instance.Token("settings_push_notifications_enabled");
        } else {
            notificationsText.color = offColor;
            notificationsText.text = Translator.Instance.Token("settings_push_notifications_disabled");
        }
    }

    public void OnPrivacyPolicyClick() {
        // The page is chosen by language. For example, a language of "en" opens "Privacy/en.html".
        ppEulaViewer.Open("Privacy/" + Translator.Instance.Language + ".html");
    }

    public void OnEULAClick() {
        ppEulaViewer.Open("EULA/" + Translator.Instance.Language + ".html");
    }
}
