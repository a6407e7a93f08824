// Stand-in for the Spine runtime (spine-unity, Esoteric Software), the 2D skeletal animation player that
// draws the game's spirits. A small replacement written from the callers: no skeleton data and no
// drawing, only the colour, the current track and its timing. An animation lasts `duration` seconds
// (there is no data to take it from); a track that does not loop ends after that and is cleared.
using System;
using Spine;
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour
{
    [NonSerialized] public Skeleton skeleton = new Skeleton();
    [NonSerialized] public Spine.AnimationState state = new Spine.AnimationState();
    public bool loop;
    public float timeScale = 1f;
    public float duration = 1f;
    [SerializeField] string _animationName;

    public string AnimationName
    {
        get { TrackEntry e = state.GetCurrent(0); return e == null ? null : e.Animation.Name; }
        set
        {
            if (_animationName == value) return;
            _animationName = value;
            if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
            else state.SetAnimation(0, new Spine.Animation(value, duration), loop);
        }
    }

    void Awake() { if (!string.IsNullOrEmpty(_animationName) && state.GetCurrent(0) == null) state.SetAnimation(0, new Spine.Animation(_animationName, duration), loop); }
    void Update() { state.Update(Time.deltaTime * timeScale); }
}

namespace Spine
{
    public class Skeleton
    {
        public float r = 1f, g = 1f, b = 1f, a = 1f;
        public float x, y;
        public bool flipX, flipY;

        public void SetToSetupPose() { SetBonesToSetupPose(); SetSlotsToSetupPose(); }
        public void SetBonesToSetupPose() { }
        public void SetSlotsToSetupPose() { }
    }

    public class Animation
    {
        public Animation(string name, float duration) { Name = name; Duration = duration; }
        public string Name { get; private set; }
        public float Duration { get; set; }
    }

    public class TrackEntry
    {
        public int TrackIndex { get; internal set; }
        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
        public float Time { get; set; }
        public float EndTime { get; set; }
        public float TimeScale { get; set; } = 1f;
    }

    public class AnimationState
    {
        readonly System.Collections.Generic.List<TrackEntry> mTracks = new System.Collections.Generic.List<TrackEntry>();

        public TrackEntry GetCurrent(int trackIndex) { return trackIndex >= 0 && trackIndex < mTracks.Count ? mTracks[trackIndex] : null; }

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            while (mTracks.Count <= trackIndex) mTracks.Add(null);
            TrackEntry e = new TrackEntry { TrackIndex = trackIndex, Animation = animation, Loop = loop, EndTime = animation.Duration };
            mTracks[trackIndex] = e;
            return e;
        }

        public void ClearTrack(int trackIndex) { if (trackIndex >= 0 && trackIndex < mTracks.Count) mTracks[trackIndex] = null; }
        public void ClearTracks() { mTracks.Clear(); }

        public void Update(float delta)
        {
            for (int i = 0; i < mTracks.Count; i++)
            {
                TrackEntry e = mTracks[i];
                if (e == null) continue;
                e.Time += delta * e.TimeScale;
                if (!e.Loop && e.Time >= e.EndTime) mTracks[i] = null;
            }
        }
    }
}
