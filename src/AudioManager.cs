/*
 * Plays sound cues: AudioManager loads cue assets and clips by resource name and caches them, and
 * keeps each playing cue as a PlayingCue node on a singly linked active list, reusing finished
 * nodes from an inactive list. PlayCue takes a node, gives it the next id and calls
 * PlayingCue.Play, which checks the cue, shuffles its middle clips and may start the first clip at
 * once. Each frame Update advances every active cue in milliseconds and moves finished ones to the
 * inactive list. A PlayingCue owns two AudioSources used as slots, so one clip can fade out while
 * the next fades in. Initialize must run before any cue is played.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Not a MonoBehaviour: cues advance only when a caller passes each frame's elapsed seconds to
/// Update.
/// </summary>
public class AudioManager
{
    /// <summary>
    /// Declared here, but nothing limits the cue count by it.
    /// </summary>
    private const int k_CueLimit = 10;

    private static AudioManager s_Instance;

    /// <summary>
    /// New cues are pushed at the front, so name lookups find the most recently started match
    /// first.
    /// </summary>
    private PlayingCue mActiveCues;
    /// <summary>
    /// Finished nodes linked through mNext; GetPlayingCue pops from here first, so each node's
    /// GameObject and AudioSources are reused.
    /// </summary>
    private PlayingCue mInactiveCues;

    /// <summary>
    /// Category volumes are read by every playing cue on each update, so a change reaches cues
    /// already playing on the next frame.
    /// </summary>
    private float mMusicVolume = 1.0f;
    private float mEffectVolume = 1.0f;
    private float mUIVolume = 1.0f;
    /// <summary>
    /// Global pitch, applied only to cues of type PitchEffect.
    /// </summary>
    private float mPitchEffect = 1.0f;

    /// <summary>
    /// Failed loads are not stored, so they are retried on every request.
    /// </summary>
    private Dictionary<string, AudioCue> mCueCache;
    private Dictionary<string, AudioClip> mClipCache;
    private List<AudioCue> mUnique;

    /// <summary>
    /// Parent of every PlayingCue's GameObject; it is created in Initialize.
    /// </summary>
    private GameObject mAudioParentObject;
    private GameObject mAudioListener;
    
    private StringBuilder mStringBuilder;

    /// <summary>
    /// Ids start at 1, so the 0 and -1 that PlayCue returns on refusal match no cue.
    /// </summary>
    private int mNextId = 1;
    
    /// <summary>
    /// Waiting counts down the start delay, Playing runs the clip slots, and Finished tells Update
    /// to move the node to the inactive list.
    /// </summary>
    public enum PlayingCueState
    {
        Waiting,
        Playing,
        Finished
    }
   
    // Singleton
    public static AudioManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new AudioManager();
            }

            return s_Instance;
        }
    }
    
    /// <summary>
    /// Must run before cues play, because it creates the caches and the audio parent object; it
    /// also adds an AudioListener on its own GameObject.
    /// </summary>
    public bool Initialize()
    {
        mCueCache = new Dictionary<string, AudioCue>();
        mClipCache = new Dictionary<string, AudioClip>();

        mAudioParentObject = new GameObject("Audio");
        mAudioListener = new GameObject("AudioListenerObj");
        mAudioListener.AddComponent<AudioListener>();
        
        mUnique = new List<AudioCue>();
        
        mStringBuilder = new StringBuilder(1024);

        return true;
    }

    /// <summary>
    /// A cue that reaches Finished here is unlinked in the same pass, so IsCuePlaying reports it
    /// only until then.
    /// </summary>
    public void Update(float dTime)
    {
        // cue walks the list and prevCue trails it as the previous node, so a finished cue can be
        // unlinked in one pass.
        PlayingCue cue = mActiveCues;
        PlayingCue prevCue = mActiveCues;

        while (cue != null)
        {
            cue.Update(dTime);

            if (cue.mState == PlayingCueState.Finished)
            {
                // remove from the active list
                // add to inactive list
                if (prevCue == cue)
                {
                    // prevCue equals cue only while cue is the head, so the head pointer moves
                    // past it and both cursors restart at the new head.
                    mActiveCues = cue.mNext;
                    // Pushed onto the front of the inactive pool for GetPlayingCue to reuse.
                    cue.mNext = mInactiveCues;    
                    mInactiveCues = cue;

                    prevCue = cue = mActiveCues;                          
                }
                else
                {
                    prevCue.mNext = cue.mNext;
                    cue.mNext = mInactiveCues;    
                    mInactiveCues = cue;

                    // prevCue stays put because its successor was just replaced.
                    cue = prevCue.mNext;
                }
            }
            else
            {
                prevCue = cue;
                cue = cue.mNext;
            }
        }

        mUnique.Clear();
    }
    
    /// <summary>
    /// useCriticalChannels is for UI sounds: they play at the highest priority, so the engine keeps
    /// a channel for them however many other sounds are playing.
    /// </summary>
    public int PlayCue(string cueName, int delay = 0, bool allowMultiple = false, bool useCriticalChannels = false)
    {
        // The name check covers every cue on the active list, including ones fading out after
        // StopCue; refusal returns -1.
        if (!allowMultiple && IsCuePlaying(cueName))
        {
            return -1;
        }

        // A name that fails to load gives a null cue, for which the inner overload returns 0.
        return PlayCue(GetCue(cueName), delay, null, allowMultiple, useCriticalChannels);
    }

    /// <summary>
    /// obj is the GameObject whose position the sound follows on each update.
    /// </summary>
    public int PlayCue(string cueName, int delay, GameObject obj, bool allowMultiple)
    {
        if (!allowMultiple && IsCuePlaying(cueName))
        {
            return -1;
        }

        return PlayCue(GetCue(cueName), delay, obj, allowMultiple);
    }

    public int PlayCue(AudioCue cue, int delay, bool allowMultiple)
    {
        return PlayCue(cue, delay, null, allowMultiple);
    }

    public int PlayCue(AudioCue cue, int delay, GameObject obj, bool allowMultiple, bool useCriticalChannels = false)
    {
        // Returns 0 for a missing cue, or for one already playing when allowMultiple is false.
        if (cue == null || !allowMultiple && IsCuePlaying(cue))
        {
            return 0;
        }

        // The node is linked in before Play, so a cue that fails Play's checks still gets an id
        // and is removed on the next Update as Finished.
        PlayingCue playingCue = GetPlayingCue();
        playingCue.mNext = mActiveCues;
        mActiveCues = playingCue;

        playingCue.mId = mNextId++;
        // With delay 0, Play starts the first clip at once instead of waiting for the next Update.
        playingCue.Play(cue, obj, delay, useCriticalChannels);

        mUnique.Add(cue);
        
        return playingCue.mId;
    }

    /// <summary>
    /// Stop only begins the fade-out; the node stays on the active list, and IsCuePlaying stays
    /// true, until its clips end.
    /// </summary>
    public void StopCue(int id)
    {
        for (PlayingCue playingCue = mActiveCues; playingCue != null; playingCue = playingCue.mNext)
        {
            if (playingCue.mId == id)
            {
                playingCue.Stop();
                break;
            }
        }
    }
    
    /// <summary>
    /// Stops only the first match, which is the most recently started cue with that name.
    /// </summary>
    public void StopCue(string cueName)
    {
        for (PlayingCue playingCue = mActiveCues; playingCue != null; playingCue = playingCue.mNext)
        {
            if (playingCue.Cue != null && playingCue.Cue.Name == cueName)
            {
                playingCue.Stop();
                break;
            }
        }
    }

    /// <summary>
    /// True for any id still on the active list, whether waiting, playing or fading out after a
    /// stop.
    /// </summary>
    public bool IsCuePlaying(int id)
    {
        for (PlayingCue playingCue = mActiveCues; playingCue != null; playingCue = playingCue.mNext)
        {
            if (playingCue.mId == id)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// PitchEffect has no stored volume and gets 1.0; SetVolume ignores it as well.
    /// </summary>
    public float GetVolume(AudioCue.CueType type)
    {
        if (type == AudioCue.CueType.Effect)
        {
            return mEffectVolume;
        }
        else if (type == AudioCue.CueType.UI)
        {
            return mUIVolume;
        }
        else if (type == AudioCue.CueType.Music)
        {
            return mMusicVolume;
        }
        
        return 1.0f;
    }
    
    public void SetVolume(AudioCue.CueType type, float value)
    {
        if (type == AudioCue.CueType.Effect)
        {
            mEffectVolume = value;
        }
        else if (type == AudioCue.CueType.UI)
        {
            mUIVolume = value;
        }
        else if (type == AudioCue.CueType.Music)
        {
            mMusicVolume = value;
        }
    }

    /// <summary>
    /// Sets the per-cue multiplier that UpdateClipVolume applies on top of the category volume;
    /// Play resets it to 1.0 when the node is reused.
    /// </summary>
    public void SetVolume(int cueId, float volume)
    {
        for (PlayingCue playingCue = mActiveCues; playingCue != null; playingCue = playingCue.mNext)
        {
            if (playingCue.mId == cueId)
            {
                playingCue.SetVolume(volume);
                break;
            }
        }       
    }
    
    /// <summary>
    /// Per-cue pitch; for PitchEffect cues it is multiplied by the global pitch from
    /// SetPitch(float).
    /// </summary>
    public void SetPitch(int cueId, float pitch)
    {
        for (PlayingCue playingCue = mActiveCues; playingCue != null; playingCue = playingCue.mNext)
        {
            if (playingCue.mId == cueId)
            {
                playingCue.SetPitch(pitch);
                break;
            }
        }
    }
    
    public void SetPitch(float pitch)
    {
        mPitchEffect = pitch;
    }

    /// <summary>
    /// With worldPositionStays false the listener keeps its local position and rotation, so under a
    /// parent it sits at that same offset; with null it goes back to the world origin.
    /// </summary>
    public void SetAudioListenerParent(Transform transform)
    {
        if (transform != null)
        {
            mAudioListener.transform.SetParent(transform, false);
        }
        else
        {
            mAudioListener.transform.SetParent(null, false);
            mAudioListener.transform.position = Vector3.zero;
            mAudioListener.transform.rotation = Quaternion.identity;
        }
    }
    
    /// <summary>
    /// Loads from a Resources path once and serves later calls from the cache; a failed load
    /// returns null and is tried again next time.
    /// </summary>
    public AudioClip GetClip(string clipName)
    {
        if (mClipCache.ContainsKey(clipName))
        {
            return mClipCache[clipName];
        }

        AudioClip clipLoaded = Resources.Load<AudioClip>(clipName);
        if (clipLoaded != null)
        {
            mClipCache.Add(clipName, clipLoaded);
        }
        return clipLoaded;
    }

    /// <summary>
    /// Shared by PlayNextClip for log messages; each user clears it first, so its contents are only
    /// valid until the next use.
    /// </summary>
    public StringBuilder GetAudioStringBuilder()
    {
        return mStringBuilder;
    }
    
    public float GetPitch()
    {
        return mPitchEffect;
    }

    /// <summary>
    /// The caller must link the node into the active list and call Play, which resets its playback
    /// state.
    /// </summary>
    private PlayingCue GetPlayingCue()
    {
        if (mInactiveCues != null)
        {
            PlayingCue ret = mInactiveCues;
            mInactiveCues = mInactiveCues.mNext;
            return ret;
        }

        return new PlayingCue(mAudioParentObject);
    }

    /// <summary>
    /// The Resources path is the cue name itself; on success the name is set on the asset so the
    /// name-based IsCuePlaying and StopCue can match it.
    /// </summary>
    private AudioCue GetCue(string name)
    {
        if (mCueCache.ContainsKey(name))
        {
            return mCueCache[name];
        }

        mStringBuilder.Length = 0;
        mStringBuilder.Append(name);

        AudioCue cue = Resources.Load<AudioCue>(mStringBuilder.ToString());

        if (cue != null)
        {
            cue.Name = name;
            mCueCache.Add(name, cue);
        }
        return cue;
    }

    private bool IsCuePlaying(string name)
    {
        for (PlayingCue playingCue = mActiveCues; playingCue != null; playingCue = playingCue.mNext)
        {
            if (playingCue.Cue != null && playingCue.Cue.Name == name)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Compares by reference, so two assets with the same name count as different cues.
    /// </summary>
    private bool IsCuePlaying(AudioCue cue)
    {
        for (PlayingCue playingCue = mActiveCues; playingCue != null; playingCue = playingCue.mNext)
        {
            if (playingCue.Cue == cue)
            {
                return true;
            }
        }

        return false;
    }

    // Inner Classes
    public class PlayingCue
    {
        /// <summary>
        /// Next node in whichever list, active or inactive, holds this node; a node is in only one
        /// list at a time.
        /// </summary>
        public PlayingCue mNext;
        public PlayingCueState mState;
        public int mId;

        private GameObject mGameObject;
        private AudioCue mCue;

        /// <summary>
        /// Remaining start delay in milliseconds; it can go negative, and the overshoot becomes the
        /// first clip's start offset.
        /// </summary>
        private int mDelay;
        /// <summary>
        /// Number of clips still to be started; PlayNextClip decrements it even when a load fails.
        /// </summary>
        private int mLoopCount = 1;
        /// <summary>
        /// Per slot, milliseconds since that slot's clip began, counted from the desc's mStart.
        /// </summary>
        private int[] mClipTime;
        /// <summary>
        /// Per slot, index into mClipDescs of the clip playing there, or -1 when the slot is empty.
        /// </summary>
        private int[] mClipIndex;

        private float mVolumeModifier = 1.0f;
        private float mPitchModifier = 1.0f;
        
        private GameObject mAudioGameObject;
        private AudioSource[] mAudioSources;
        
        /// <summary>
        /// Indexes of the clips other than the start and end clips, in random order; mCurrentSuffle
        /// walks it cyclically.
        /// </summary>
        private int[] mShuffledClips;
        private int mCurrentSuffle;
        /// <summary>
        /// Clips started so far; 0 selects the start clip, and 1 with no clips left marks a
        /// single-clip cue for the start/end fades.
        /// </summary>
        private int mNumClipsPlayed;
        
        /// <summary>
        /// Two AudioSources on one GameObject act as slots 0 and 1, so a finishing clip and the
        /// next one can overlap during a crossfade.
        /// </summary>
        public PlayingCue(GameObject audioParentObject)
        {
            mClipTime = new int[2];
            mClipIndex = new int[2];
            
            mAudioGameObject = new GameObject("AudioGameObject");
            mAudioGameObject.transform.parent = audioParentObject.transform;
            mAudioSources = new AudioSource[2];
            mAudioSources[0] = mAudioGameObject.AddComponent<AudioSource>();
            mAudioSources[0].playOnAwake = false;
            mAudioSources[1] = mAudioGameObject.AddComponent<AudioSource>();
            mAudioSources[1].playOnAwake = false;                                                       
        }
        
        public AudioCue Cue
        {
            get
            {
                return mCue;
            }
        }
        
        /// <summary>
        /// Validates the cue, sets up the sources and the shuffle order, then runs one zero-length
        /// Update so a cue with no delay starts at once.
        /// </summary>
        public void Play(AudioCue cue, GameObject gameObject, int delay, bool critical)
        {
            // Cleared first so a cue that fails a check below keeps no earlier cue, and is finished
            // so that Update moves it off the active list.
            mCue = null;
            mState = PlayingCueState.Finished;

            // Each check that fails logs and returns with the node Finished and mCue null.
            if (cue.mClipDescs == null || cue.mClipDescs.Length == 0)
            {
                Debug.LogError("Invalid Audio Cue, No clips: " + cue.Name);
                return;
            }

            for (int i = 0; i < cue.mClipDescs.Length; ++i)
            {
                if (string.IsNullOrEmpty(cue.mClipDescs[i].mClipName))
                {
                    Debug.LogError("Invalid Audio Cue, missing clip: " + cue.Name);
                    return;
                }
            }

            if (cue.mStartClip != -1)
            {
                if (cue.mStartClip < 0 || cue.mStartClip >= cue.mClipDescs.Length)
                {
                    Debug.LogError("Invalid Audio Cue, invalid start clip: " + cue.Name);
                    return;
                }                
            }

            if (cue.mEndClip != -1)
            {
                if (cue.mEndClip < 0 || cue.mEndClip >= cue.mClipDescs.Length)
                {
                    Debug.LogError("Invalid Audio Cue, invalid end clip: " + cue.Name);
                    return;
                }
            }

            mCue = cue;
            
            // spatialBlend 0 is fully 2D and 1 fully 3D; maxDistance sets the falloff range.
            mAudioSources[0].spatialBlend = cue.m3DEffect;
            mAudioSources[0].maxDistance = cue.m3DFalloffDist;
            mAudioSources[1].spatialBlend = cue.m3DEffect;
            mAudioSources[1].maxDistance = cue.m3DFalloffDist;
            // 0 is the engine's highest priority, 128 its default.
            mAudioSources[0].priority = mAudioSources[1].priority = critical ? 0 : 128;
            
            // The clip array on the cue asset is replaced with an empty one on every play, so
            // PlayNextClip refills it through GetClip and its cache.
            mCue.Clips = new AudioClip[mCue.mClipDescs.Length];

            // Reset because the node may come from the pool still holding another cue's modifiers.
            mVolumeModifier = 1.0f;
            mPitchModifier = 1.0f;
            mNumClipsPlayed = 0;
            mDelay = delay;
            mState = PlayingCueState.Waiting;

            // Example: mLoops 2 gives 3 clips in total; -1 becomes int.MaxValue.
            mLoopCount = mCue.mLoops;

            if (mLoopCount == -1)
            {
                mLoopCount = int.MaxValue;
            }
            else
            {
                mLoopCount += 1;
            }

            mClipIndex[0] = mClipIndex[1] = -1;

            mGameObject = gameObject;

            // Counts the middle clips available for shuffling. Example: 4 descs with start 0 and
            // end 3 leave 2.
            int numClips = mCue.mClipDescs.Length;
            if (mCue.mStartClip != -1)
            {
                numClips--;
            }
            if (mCue.mEndClip != -1)
            {
                numClips--;
            }

            // With no clips between the start and end clips, only those can play.
            if (numClips == 0)
            {
                // Example: 2 descs used as start and end with mLoops 5 give 6, capped to 2, so the
                // start clip and then the end clip play once each and the empty shuffle list is
                // never read.
                mLoopCount = Mathf.Min(mLoopCount, mCue.mClipDescs.Length);
            }

            mShuffledClips = new int[numClips];
            int c = 0;
            for (int i = 0; i < mCue.mClipDescs.Length; ++i)
            {
                if (i == mCue.mStartClip || i == mCue.mEndClip)
                {
                    continue;
                }
                
                mShuffledClips[c] = i;
                c++;
            }

            // Fisher–Yates shuffle filled from the back: position n swaps with a random position
            // in 0..n, since Range's upper bound is exclusive.
            for (int i = 0; i < numClips - 1; ++i)
            {
                int n = numClips - i - 1;
                int r = UnityEngine.Random.Range(0, numClips - i);
                int k = mShuffledClips[r];
                mShuffledClips[r] = mShuffledClips[n];
                mShuffledClips[n] = k;
            }

            // PlayNextClip increments before reading, so with 3 shuffled clips the order is
            // positions 1, 2, 0, 1 and so on.
            mCurrentSuffle = 0;

            // Without a followed object, the node's GameObject keeps its last position, which for
            // a reused node is where its previous cue left it.
            if (mGameObject != null)
            {
                mAudioGameObject.transform.position = mGameObject.transform.position;
            }
            
            Update(0);
        }

        /// <summary>
        /// A waiting cue ends at once. A playing one starts no more clips, and each active slot
        /// jumps forward so only its last mEndFade ms remain. Example: a 3000 ms clip with mEndFade
        /// 500 at time 1000 jumps to 2500; a time already past 2500 is left alone.
        /// </summary>
        public void Stop()
        {            
            switch (mState)
            {
                case PlayingCueState.Waiting:
                {
                    mState = PlayingCueState.Finished;
                    break;
                }
                
                case PlayingCueState.Playing:
                {
                    mLoopCount = 0;

                    if (mClipIndex[0] != -1)
                    {
                        if (mClipTime[0] < mCue.mClipDescs[mClipIndex[0]].mEnd - mCue.mClipDescs[mClipIndex[0]].mStart - mCue.mEndFade)
                        {
                            mClipTime[0] = mCue.mClipDescs[mClipIndex[0]].mEnd - mCue.mClipDescs[mClipIndex[0]].mStart - mCue.mEndFade;
                        }
                    }
                    if (mClipIndex[1] != -1)
                    {
                        if (mClipTime[1] < mCue.mClipDescs[mClipIndex[1]].mEnd - mCue.mClipDescs[mClipIndex[1]].mStart - mCue.mEndFade)
                        {
                            mClipTime[1] = mCue.mClipDescs[mClipIndex[1]].mEnd - mCue.mClipDescs[mClipIndex[1]].mStart - mCue.mEndFade;
                        }
                    }
                    
                    break;
                }
                
                case PlayingCueState.Finished:                
                default:
                    break;
            }
        }

        /// <summary>
        /// Keeps the sound at the followed object's position, then converts seconds to whole
        /// milliseconds, truncating: 0.0167 s becomes 16 ms.
        /// </summary>
        public void Update(float dTime)
        {
            if (mGameObject != null)
            {
                mAudioGameObject.transform.position = mGameObject.transform.position;
            }
            
            Update((int)(dTime * 1000.0f));
        }

        public void SetVolume(float volume)
        {
            mVolumeModifier = volume;
        }
        
        public void SetPitch(float pitch)
        {
            mPitchModifier = pitch;
        }
        
        /// <summary>
        /// Steps the state machine by time milliseconds.
        /// </summary>
        private void Update(int time)
        {
            switch (mState)
            {
                case PlayingCueState.Waiting:
                {
                    // Example: a delay of 100 with 16 ms frames reaches -12 on the seventh frame,
                    // so the first clip starts 12 ms in.
                    mDelay -= time;
                    if (mDelay <= 0)
                    {
                        int which = 0;
                        PlayNextClip(which, 0 - mDelay);
                        // Applies the fade-in volume for that offset right away, so the new clip
                        // does not play at the source's old volume until the next update.
                        UpdateClipVolume(0, 0);

                        mState = PlayingCueState.Playing;
                    }

                    break;
                }
                
                case PlayingCueState.Playing:
                {
                    // A finished flag means that slot has entered its fade-out window, which
                    // signals that the next clip should start in the other slot.
                    bool finished0 = false;
                    bool finished1 = false;

                    if (mClipIndex[0] != -1)
                    {
                        finished0 = UpdateClipVolume(0, time);
                    }                    
                    if (mClipIndex[1] != -1)
                    {
                        finished1 = UpdateClipVolume(1, time);
                    }
                    
                    if (mLoopCount > 0)
                    {
                        // Both slots are empty with clips left when a clip ended or failed to load
                        // without a handover, so the next one starts fresh at time 0.
                        if (mClipIndex[0] == -1 && mClipIndex[1] == -1)
                        {
                            PlayNextClip(0, 0);
                            UpdateClipVolume(0, 0);
                        }
                        else if (finished0 && mClipIndex[1] == -1)
                        {
                            // The offset is how far slot 0 is past its crossfade point. Example: a
                            // 5000 ms clip with mCrossFade 500 at time 4520 starts the next clip
                            // 20 ms in.
                            PlayNextClip(1, mClipTime[0] - (mCue.mClipDescs[mClipIndex[0]].mEnd - mCue.mClipDescs[mClipIndex[0]].mStart - mCue.mCrossFade));
                            UpdateClipVolume(1, 0);
                        }
                        else if (finished1 && mClipIndex[0] == -1)
                        {
                            // The same handover from slot 1 to slot 0.
                            PlayNextClip(0, mClipTime[1] - (mCue.mClipDescs[mClipIndex[1]].mEnd - mCue.mClipDescs[mClipIndex[1]].mStart - mCue.mCrossFade));
                            UpdateClipVolume(0, 0);
                        }
                    }
                    else if (mClipIndex[0] == -1 && mClipIndex[1] == -1)
                    {
                        mState = PlayingCueState.Finished;
                    }

                    break;
                }
                
                case PlayingCueState.Finished:                
                default:
                    break;
            }            
        }
        
        /// <summary>
        /// Advances one slot by time ms and frees it once it passes its length; otherwise it sets
        /// the slot's volume and pitch. Returns true while the clip is in its fade-out window.
        /// </summary>
        private bool UpdateClipVolume(int which, int time)
        {
            bool finished = false;

            int clipIndex = mClipIndex[which];

            if (clipIndex != -1)
            {
                mClipTime[which] += time;

                // Length is mEnd - mStart in ms; a slot past it is stopped and emptied, and false
                // is returned.
                if (mClipTime[which] > mCue.mClipDescs[clipIndex].mEnd - mCue.mClipDescs[clipIndex].mStart)
                {
                    mAudioSources[which].Stop();
                    mClipIndex[which] = -1;
                }
                else
                {
                    float vol = 1.0f;

                    // When exactly one slot is active, the fade shape depends on whether this is
                    // the only clip, the last clip, or a clip with more to follow.
                    if ((mClipIndex[0] != -1 && mClipIndex[1] == -1) || (mClipIndex[0] == -1 && mClipIndex[1] != -1))
                    {
                        // This is the cue's only clip: it fades in over mStartFade and out over
                        // mEndFade.
                        if (mNumClipsPlayed == 1 && mLoopCount == 0)
                        {
                            if (mClipTime[which] < mCue.mStartFade)
                            {
                                float mult = 1.0f;
                                // A zero fade leaves mult at 1, so nothing divides by zero; the
                                // branch is then never entered for non-negative times.
                                if (mCue.mStartFade > 0)
                                {
                                    mult = 1.0f / mCue.mStartFade;
                                }

                                // Example: mStartFade 200 at 50 ms gives a volume of 0.25.
                                vol = mClipTime[which] * mult;
                            }
                            else if (mClipTime[which] > (mCue.mClipDescs[clipIndex].mEnd - mCue.mClipDescs[clipIndex].mStart) - mCue.mEndFade)
                            {
                                float mult = 1.0f;
                                if (mCue.mEndFade > 0)
                                {
                                    mult = 1.0f / mCue.mEndFade;
                                }

                                finished = true;
                                // Example: a 1000 ms clip with mEndFade 200 at 900 ms gives 1 -
                                // 100/200 = 0.5.
                                vol = 1.0f - ((mClipTime[which] - ((mCue.mClipDescs[clipIndex].mEnd - mCue.mClipDescs[clipIndex].mStart) - mCue.mEndFade)) * mult);
                            }
                        }
                        else if (mLoopCount == 0)
                        {
                            // The last of several clips fades in over mCrossFade, matching the
                            // outgoing clip, and out over mEndFade.
                            if (mClipTime[which] < mCue.mCrossFade)
                            {
                                float mult = 1.0f;
                                if (mCue.mCrossFade > 0)
                                {
                                    mult = 1.0f / mCue.mCrossFade;
                                }

                                vol = mClipTime[which] * mult;
                            }
                            else if (mClipTime[which] > (mCue.mClipDescs[clipIndex].mEnd - mCue.mClipDescs[clipIndex].mStart) - mCue.mEndFade)
                            {
                                float mult = 1.0f;
                                if (mCue.mEndFade > 0)
                                {
                                    mult = 1.0f / mCue.mEndFade;
                                }
                                
                                finished = true;
                                vol = 1.0f - ((mClipTime[which] - ((mCue.mClipDescs[clipIndex].mEnd - mCue.mClipDescs[clipIndex].mStart) - mCue.mEndFade)) * mult);
                            }
                        }
                        else
                        {
                            // More clips follow: the fade-in and fade-out both use mCrossFade, and
                            // entering the fade-out asks Update for the next clip.
                            if (mClipTime[which] < mCue.mCrossFade)
                            {
                                float mult = 1.0f;
                                if (mCue.mCrossFade > 0)
                                {
                                    mult = 1.0f / mCue.mCrossFade;
                                }

                                vol = mClipTime[which] * mult;
                            }
                            else if (mClipTime[which] > (mCue.mClipDescs[clipIndex].mEnd - mCue.mClipDescs[clipIndex].mStart) - mCue.mCrossFade)
                            {
                                float mult = 1.0f;
                                if (mCue.mCrossFade > 0)
                                {
                                    mult = 1.0f / mCue.mCrossFade;
                                }

                                finished = true;
                                vol = 1.0f - ((mClipTime[which] - ((mCue.mClipDescs[clipIndex].mEnd - mCue.mClipDescs[clipIndex].mStart) - mCue.mCrossFade)) * mult);      
                            }
                        }
                    }
                    else
                    {
                        // Both slots are active during a crossfade: each uses mCrossFade windows,
                        // so one volume rises while the other falls.
                        if (mClipTime[which] < mCue.mCrossFade)
                        {
                            float mult = 1.0f;
                            if (mCue.mCrossFade > 0)
                            {
                                mult = 1.0f / mCue.mCrossFade;
                            }

                            vol = mClipTime[which] * mult;
                        }
                        else if (mClipTime[which] > (mCue.mClipDescs[clipIndex].mEnd - mCue.mClipDescs[clipIndex].mStart) - mCue.mCrossFade)
                        {
                            float mult = 1.0f;
                            if (mCue.mCrossFade > 0)
                            {
                                mult = 1.0f / mCue.mCrossFade;
                            }

                            finished = true;
                            vol = 1.0f - ((mClipTime[which] - ((mCue.mClipDescs[clipIndex].mEnd - mCue.mClipDescs[clipIndex].mStart) - mCue.mCrossFade)) * mult);                            
                        }
                    }

                    // Example: category 0.5, clip 0.8, fade 0.5 and modifier 1 give 0.2.
                    mAudioSources[which].volume = AudioManager.Instance.GetVolume(mCue.mType) * mCue.mClipDescs[clipIndex].mVolume * vol * mVolumeModifier;
                    
                    // Only PitchEffect cues follow the global pitch.
                    if (mCue.mType == AudioCue.CueType.PitchEffect)
                    {
                        mAudioSources[which].pitch = AudioManager.Instance.GetPitch() * mPitchModifier;
                    }
                    else
                    {
                        mAudioSources[which].pitch = mPitchModifier;
                    }
                }
            }

            return finished;
        }

        /// <summary>
        /// Chooses a clip and starts it in the given slot, time ms past its mStart.
        /// </summary>
        private void PlayNextClip(int which, int time)
        {
            int clipToPlay = 0;
         
            // The start clip goes first, the end clip when it is the last one left (mLoopCount 1),
            // and otherwise the next shuffled middle clip.
            if (mNumClipsPlayed == 0 && mCue.mStartClip != -1)
            {
                clipToPlay = mCue.mStartClip;
            }
            else if (mLoopCount == 1 && mCue.mEndClip != -1)
            {
                clipToPlay = mCue.mEndClip;
            }
            else
            {
                mCurrentSuffle++;
                if (mCurrentSuffle >= mShuffledClips.Length)
                {
                    mCurrentSuffle = 0;
                }

                clipToPlay = mShuffledClips[mCurrentSuffle];
            }

            // Lazy load into the cue's array, backed by the manager's clip cache.
            if (mCue.Clips[clipToPlay] == null)
            {
                mCue.Clips[clipToPlay] = AudioManager.Instance.GetClip(mCue.mClipDescs[clipToPlay].mClipName);
            }
            
            if (mCue.Clips[clipToPlay] != null)
            {
                mClipTime[which] = time;
                mClipIndex[which] = clipToPlay;
                
                mAudioSources[which].Stop();
                mAudioSources[which].clip = mCue.Clips[clipToPlay];
                // mStart and the offset are milliseconds while AudioSource.time takes seconds; for
                // example, mStart 1500 plus 20 gives 1.52.
                mAudioSources[which].time = ((float)mCue.mClipDescs[clipToPlay].mStart + time) * 0.001f;
                mAudioSources[which].Play();

            }
            else
            {
                // A missing clip leaves the slot empty; Update then starts another one while
                // mLoopCount allows.
                mClipIndex[which] = -1;
                StringBuilder builder = AudioManager.Instance.GetAudioStringBuilder();
                builder.Length = 0;
                builder.Append("Unable to load audio clip: ");
                builder.Append(mCue.mClipDescs[clipToPlay].mClipName);
                Debug.Log(builder.ToString());
            }

            mLoopCount--;
            mNumClipsPlayed++;
        }

        /// <summary>
        /// Nothing calls this method.
        /// </summary>
        private AudioClip GetClipToPlay()
        {
            int index = 0;
            if (mCue.mClipDescs.Length > 1)
            {
                // Picks among all descs, the start and end clips included.
                index = UnityEngine.Random.Range(0, mCue.mClipDescs.Length);
            }

            if (mCue.Clips[index] == null)
            {
                mCue.Clips[index] = AudioManager.Instance.GetClip(mCue.mClipDescs[index].mClipName);
            }

            return mCue.Clips[index];
        }
    }
}
