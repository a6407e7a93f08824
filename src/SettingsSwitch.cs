/*
 * A two-state switch that stores "on" or "off" as a string. Setting State colours the panel white
 * or grey and slides it with iTween to x -30 for on or 30 for off, over 0.2 seconds in local
 * space. OnTapSwitch flips between the two states.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SettingsSwitch : MonoBehaviour {
    [SerializeField]
    private GameObject switchPanel;

    /// <summary>
    /// Starts as on, but the panel only moves and recolours once State is first set.
    /// </summary>
    private string _state = SettingState.ON;

    private float targetSwitchPosition = -30f;

    public string State {
        get { return _state; }
        set { 
            _state = value;
            ToggleSwitch( _state );
        }
    }

    public void OnTapSwitch() {
        if( State == SettingState.ON ) {
            State = SettingState.OFF;
        }
        else {
            State = SettingState.ON;
        }
    }

    private void ToggleSwitch( string settingState ) {
        if( settingState == SettingState.ON) {
            targetSwitchPosition = -30f;
            switchPanel.GetComponent<Image>().color = Color.white;
        }
        else {
            targetSwitchPosition = 30f;
            switchPanel.GetComponent<Image>().color = Color.gray;
        }

        Hashtable iTweenArgs = new Hashtable();
        iTweenArgs.Add( "x", targetSwitchPosition );
        iTweenArgs.Add( "name", "toggleSwitch" );
        iTweenArgs.Add( "time", .2f );
        iTweenArgs.Add( "islocal", true );
        // Stops any running tween with the same name, so quick taps do not leave two tweens moving
        // the panel.
        iTween.StopByName( "toggleSwitch" );
        iTween.MoveTo( switchPanel, iTweenArgs );
    }

    public class SettingState {
        public static string ON = "on";
        public static string OFF = "off";
    }
}
