/*
 * Plays a named cue on pointer down, skipping it while a cue with that name is already playing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[AddComponentMenu("Audio/Play Audio Cue On Press")]
public class PlayAudioCueOnPress : MonoBehaviour, IPointerDownHandler
{
    public string mAudioCue;
    
    private void Start()
    {
    }
       
    public void OnPointerDown(PointerEventData data)
    {
        AudioManager.Instance.PlayCue(mAudioCue, 0, false);
    }
}
