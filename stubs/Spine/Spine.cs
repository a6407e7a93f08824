// Stand-in for the Spine runtime (spine-unity, Esoteric Software), the 2D skeletal animation player that
// draws the game's spirits. A small replacement written from the callers: no skeleton data and no
// drawing, only the colour, the current track (track 0) and its timing. An animation lasts one second
// (there is no data to take it from); a track that does not loop ends after that and is cleared.
using System;
using Spine;
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour
{
    [NonSerialized] public Skeleton skeleton = new Skeleton();
    [NonSerialized] public Spine.AnimationState state = new Spine.AnimationState();
    public bool loop;
    [SerializeField] string _animationName;

    public string AnimationName
    {
        get { TrackEntry e = state.GetCurrent(0); return e == null ? null : e.Name; }
        set
        {
            if (_animationName == value) return;
            _animationName = value;
            if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
            else state.SetAnimation(0, value, loop);
        }
    }

    void Awake() { if (!string.IsNullOrEmpty(_animationName) && state.GetCurrent(0) == null) state.SetAnimation(0, _animationName, loop); }
    void Update() { state.Update(Time.deltaTime); }
}

namespace Spine
{
    public class Skeleton
    {
        public float a = 1f;

        public void SetToSetupPose() { }
    }

    public class TrackEntry
    {
        public string Name { get; internal set; }
        public bool Loop { get; internal set; }
        public float Time { get; internal set; }
    }

    public class AnimationState
    {
        const float k_Duration = 1f;
        TrackEntry mCurrent;

        public TrackEntry GetCurrent(int trackIndex) { return trackIndex == 0 ? mCurrent : null; }
        public void SetAnimation(int trackIndex, string animationName, bool loop) { mCurrent = new TrackEntry { Name = animationName, Loop = loop }; }
        public void ClearTrack(int trackIndex) { mCurrent = null; }

        public void Update(float delta)
        {
            if (mCurrent == null) return;
            mCurrent.Time += delta;
            if (!mCurrent.Loop && mCurrent.Time >= k_Duration) mCurrent = null;
        }
    }
}
