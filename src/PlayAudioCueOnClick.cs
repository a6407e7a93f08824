/*
 * Plays a named cue when this object's Button is clicked; a cue already playing under that name is
 * not started again.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Audio/Play Audio Cue On Click")]
public class PlayAudioCueOnClick : MonoBehaviour
{
    public string mAudioCue;

    private Button mButton;

    private void Start()
    {
        mButton = gameObject.GetComponent<Button>();
        if (mButton != null)
        {
            mButton.onClick.AddListener(ButtonClicked);
        }
    }

    private void ButtonClicked()
    {
        AudioManager.Instance.PlayCue(mAudioCue, 0, false);
    }
}
