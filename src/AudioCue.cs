/*
 * Holds one sound cue's settings as an asset: clip slices, how many extra clips to play, fade
 * lengths in milliseconds, optional fixed first and last clips, and 3D settings. AudioManager
 * loads it by name and fills in the runtime clip array and name.
 */
using System;
using UnityEngine;

[Serializable]
public class AudioCue : ScriptableObject
{
    [Serializable]
    public class AudioCueClipDesc
    {
        [SerializeField]
        public string mClipName = string.Empty;
        [SerializeField]
        public int mStart;
        [SerializeField]
        public int mEnd;
        [SerializeField]
        public float mVolume = 1.0f;
    }
    
    [SerializeField]
    public CueType mType;
    [SerializeField]
    public int mLoops;
    [SerializeField]
    public int mStartFade;
    [SerializeField]
    public int mEndFade;
    [SerializeField]
    public int mCrossFade;
    [SerializeField]
    public int mStartClip = -1;
    [SerializeField]
    public int mEndClip = -1;
    [SerializeField]
    public AudioCueClipDesc[] mClipDescs;

    [SerializeField]
    public float m3DEffect;
    [SerializeField]
    public float m3DFalloffDist = 100.0f;

    
    private AudioClip[] mClips;
    private string mName;
    
    public enum CueType
    {
        Effect,
        UI,
        Music,
        PitchEffect
    }

    public AudioClip[] Clips
    {
        get
        {
            return mClips;
        }

        set
        {
            mClips = value;
        }
    }
    
    public string Name
    {
        get
        {
            return mName;
        }

        set
        {
            mName = value;
        }
    }
}
