/*
 * Lets the player pick an opponent level with a slider, and shows a part name inside a mask that
 * widens to fit it. Init must run first: it creates the dispatcher that LevelChange fires "change"
 * on, and it seeds the level from the local blade's top part. The slider is zero-based and Level
 * is one-based.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpponentLevelSelect : MonoBehaviour {
    [SerializeField]
    Slider slider;
    [SerializeField]
    Text partText;
    [SerializeField]
    RectTransform partNameRect;
    [SerializeField]
    Text levelText;

    [HideInInspector]
    public EventDispatcher dispatch;

    private string _currentPartName = string.Empty;

    public void Init() {
        dispatch = new EventDispatcher();

        Level = BladeManager.Instance.GetLocalBlade().Top.Level;
    }

    BasicTween maskTween;

    float _contentWidth = 0;
    public void UpdatePart( string partName ) {
        // The comparison ignores case. Passing the current name again does nothing, so the mask
        // animation does not restart.
        if (this._currentPartName.ToLower() == partName.ToLower()) {
            return;
        }
        
        _currentPartName = partName;
        // Resetting the stored width makes Update see a difference and rebuild the mask tween.
        _contentWidth = 0f;
        partText.text = partName.ToUpper();
    }
	
	public void Update () {
        float width = this.partText.GetComponent<RectTransform>().sizeDelta.x;
        if (width != _contentWidth) {
            _contentWidth = width;
            // The mask grows from 0 to the text width plus 10 over half a second.
            maskTween = new BasicTween( 0, _contentWidth + 10, .5f, new EaseFuntion( Ease.ExpoEaseOut ) );
            partNameRect.sizeDelta = new Vector2( maskTween.value, partNameRect.sizeDelta.y );
        }

        if (maskTween != null) {
            float maskWidth = maskTween.Update();
            partNameRect.sizeDelta = new Vector2(maskWidth, partNameRect.sizeDelta.y);
        }
	}

    public void LevelChange() {
        levelText.text = (slider.value + 1).ToString();

        dispatch.DispatchEvent("change");
    }

    public int Level {
        // A slider value of 0 is level 1, and setting level 5 moves the slider to 4.
        get { return (int)slider.value + 1; }
        set { 
            slider.value = value - 1;
        }
    }
}
