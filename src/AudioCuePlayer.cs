/*
 * Plays a named cue that follows this GameObject's position and allows overlaps, keeping the
 * returned id so it can stop or query that instance.
 */
using UnityEngine;

[AddComponentMenu("Audio/Play Audio Cue")]
public class AudioCuePlayer : MonoBehaviour
{
    public string mAudioCue;

    private int mCueId = -1;
    
    public void Play()
    {
        mCueId = AudioManager.Instance.PlayCue(mAudioCue, 0, gameObject, true);
    }

    public void Stop()
    {
        // Ids start at 1, so a returned 0 matches no cue.
        if (mCueId != -1)
        {
            AudioManager.Instance.StopCue(mCueId);
            mCueId = -1;
        }
    }

    public bool IsPlaying()
    {
        if (mCueId != -1)
        {
            return AudioManager.Instance.IsCuePlaying(mCueId);
        }

        return false;
    }
}
