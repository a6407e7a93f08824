/*
 * Drives a blade-selection screen. It keeps a list of blade descriptions, either the player's
 * saved blade slots or every configuration for a shop, and shows the selected one through a
 * ChooseBladeAnimator. The player steps between whole blades while the blade is fused, or cycles
 * the top, middle and bottom parts while it is separated. Initialize must run first: it gathers
 * the child materials, builds the description list, picks the starting entry and registers the
 * input handlers that DisableInput later removes. Each frame, Update animates shader parameters,
 * advances the animator, fires a particle burst when fusing completes, finishes any deferred fuse
 * request and routes touch drags to the blade or to one part. In player mode each part change is
 * written straight into the save slot with the same index as the list entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChooseBlade : MonoBehaviour
{
  public delegate void FuseStartedDelegate();

  /// <summary>
  /// Eases one brightness value from a start to a target after a delay. mTime starts at minus the
  /// delay and counts up, and the value holds at the start until mTime passes zero. It then lerps
  /// over mDuration and snaps to the target. Example: with delay 0.2 and duration 0.05, after 0.225
  /// s of updates mTime is 0.025, t is 0.5 and the value is halfway.
  /// </summary>
  public class GlowAnim
  {
    float mTime;
    float mStart;
    float mTarget;
    float mDuration;

    float mValue;

    /// <summary>
    /// Starts at full brightness. With mTime and mDuration both zero, Update leaves the value alone
    /// until StartAnim is called.
    /// </summary>
    public GlowAnim()
    {
      mValue = 1.0f;
    }

    public void StartAnim( float current, float target, float delay, float duration )
    {
      mTime = -delay;
      mStart = current;
      mTarget = target;
      mDuration = duration;
      // Resetting the value to current keeps the output steady during the delay. Passing the
      // previous Value() as current makes a restarted anim continue from where the last one
      // stopped.
      mValue = current;
    }

    public void Update( float dTime )
    {
      // Once mTime reaches mDuration the anim is finished and further updates change nothing. With
      // zero delay and zero duration this test fails at once, so the value stays at current.
      if( mTime < mDuration )
      {
        mTime += dTime;

        if( mTime > 0.0f )
        {
          if( mTime >= mDuration )
          {
            // Snapping when a frame overshoots sets the target exactly, and this branch also keeps
            // a zero duration out of the division below.
            mValue = mTarget;
          }
          else
          {
            float t = mTime / mDuration;
            mValue = Mathf.Lerp( mStart, mTarget, t );
          }
        }
      }
    }

    public float Value()
    {
      return mValue;
    }
  }

  public const float kLightRotationSpeed = 60.0f;
  public const float kMonitorNoiseSpeed = 3.9567f;
  public const float kMaxNonSwipeDist = 0.05f;

  public Transform environtmentTransform;
  public Transform bladeTransform;
  public ParticleSystem FuseEmitter;

  /// <summary>
  /// Materials grouped by name (Glow1 to Glow5) in SetupGlowMaterials. Each group has its own
  /// GlowAnim below so the groups can light up one after another.
  /// </summary>
  List<Material> mGlow1;
  List<Material> mGlow2;
  List<Material> mGlow3;
  List<Material> mGlow4;
  List<Material> mGlow5;

  GlowAnim mGlow1Anim;
  GlowAnim mGlow2Anim;
  GlowAnim mGlow3Anim;
  GlowAnim mGlow4Anim;
  GlowAnim mGlow5Anim;

  /// <summary>
  /// Owns the visible parts. All part motion flags, the fused or separated state and the current
  /// part ids are read from it.
  /// </summary>
  ChooseBladeAnimator mBladeAnimator;
  /// <summary>
  /// One entry per selectable blade, indexed by mCurrentSlot. In player mode entry i is built from
  /// save slot i, which is why mCurrentSlot is also passed to GetBladeSlot throughout.
  /// </summary>
  List<BladeDescription> mDescriptions;
  /// <summary>
  /// Set by BuildConfigutationList to the number of entries it adds. SeparateBlade and
  /// IsCurrentBladeLocked compare mCurrentSlot against it.
  /// </summary>
  int mNumUnlockedBladeSlots;
  int mCurrentSlot;

  Quaternion mLightOriginalRotation;
  Color mLightOriginalColor;
  float mLightRotation = 0.0f;

  /// <summary>
  /// Phase in radians for the shared sine pulse. It advances in UpdateShaders and is also read by
  /// Update for the animator's pulse.
  /// </summary>
  float mGlowAnim = 0.0f;

  Shader mMetalLitShader;
  Shader mGlowShader;
  Shader mGlowLightShader;
  Shader mPlasticShader;
  Shader mSolidGlowShader;
  List<Material> mMetalLitMaterials;
  List<Material> mGlowMaterials;
  List<Material> mSolidGlowMaterials;
  List<Material> mPlasticMaterials;

  BladeManager.BladeStats mCurrentBladeStats = null;
  BladeManager.BladeStats mModifiedBladeStats = null;

  // Input state
  bool mTouchDown = false;
  Vector2 mTouchPosition;

  /// <summary>
  /// Deferred fuse state consumed by Update. mFuseRequested asks for a fuse once motion stops;
  /// mRevertForFuse first restores the middle and bottom ids captured by SeparateBlade.
  /// </summary>
  bool mFuseRequested = false;
  bool mRevertForFuse = false;
  BladePartId mOriginalMiddle;
  BladePartId mOriginalBottom;

  /// <summary>
  /// Callback to run when a deferred fuse actually starts; cleared after it runs.
  /// </summary>
  FuseStartedDelegate mFuseStartedDelegate = null;

  /// <summary>
  /// Shop mode: parts cycle across all configurations, and edits touch only mDescriptions, not the
  /// save slots.
  /// </summary>
  bool mAllBlades = false;
  /// <summary>
  /// True only for the HORIZONTAL animation style; passed to every animator show call.
  /// </summary>
  bool mIsPlayerBlade = true;

  /// <summary>
  /// Call order matters here. Materials must be gathered before the first Update, and the
  /// description list must exist before the shuffle and the start-slot search. The currentSlot
  /// argument is a save slot index, while mCurrentSlot becomes an index into mDescriptions.
  /// </summary>
  public void Initialize( Transform parent, ChooseBladeAnimator.AnimationStyle animStyle, int currentSlot, bool allBlades = false )
  {
    mAllBlades = allBlades;
    mCurrentBladeStats = new BladeManager.BladeStats();
    mModifiedBladeStats = new BladeManager.BladeStats();
    mBladeAnimator = new ChooseBladeAnimator( parent );
    mDescriptions = new List<BladeDescription>();

    if( animStyle == ChooseBladeAnimator.AnimationStyle.HORIZONTAL )
    {
      mIsPlayerBlade = true;
    }
    else
    {
      mIsPlayerBlade = false;
    }

    SetupShaders();
    SetupGlowMaterials();
    BuildConfigutationList( allBlades );

    if( allBlades )
    {
      // shuffle the blades for shop
      int count = mDescriptions.Count;
      // Each part of the entry at mCurrentSlot is swapped with the same part of an entry chosen by
      // Random.Range, whose integer upper bound is exclusive. The three draws are independent, so
      // the parts may come from three different entries or stay in place.
      int i = Random.Range( 0, count );
      BladePartId tmpT = mDescriptions[mCurrentSlot].Top;
      mDescriptions[mCurrentSlot].Top = mDescriptions[i].Top;
      mDescriptions[i].Top = tmpT;
      i = Random.Range( 0, count );
      BladePartId tmpM = mDescriptions[mCurrentSlot].Middle;
      mDescriptions[mCurrentSlot].Middle = mDescriptions[i].Middle;
      mDescriptions[i].Middle = tmpM;
      i = Random.Range( 0, count );
      BladePartId tmpB = mDescriptions[mCurrentSlot].Bottom;
      mDescriptions[mCurrentSlot].Bottom = mDescriptions[i].Bottom;
      mDescriptions[i].Bottom = tmpB;
    }


    // find the current slot and start there
    List<int> ids = PlayerSaveDataManager.Instance.GetBladeSlot( currentSlot ).mConfigurationIds;
    mCurrentSlot = 0; // in case we have a new game and don't have anything
    // The first entry whose Id appears in the save slot's configuration id list wins; later
    // matches are ignored.
    for( int index = 0; index < mDescriptions.Count; ++index )
    {
      if( ids.Contains( mDescriptions[index].Id ) )
      {
        mCurrentSlot = index;
        break;
      }
    }

    mBladeAnimator.SetAnimStyle( animStyle );
    // NONE shows the starting blade without rotating in from a neighbour.
    mBladeAnimator.ShowBlade( mDescriptions[mCurrentSlot].Top,
        mDescriptions[mCurrentSlot].Middle,
        mDescriptions[mCurrentSlot].Bottom,
        ChooseBladeAnimator.RotationDir.NONE,
        mCurrentBladeStats,
        mIsPlayerBlade );


    // input handlers
    InputManager.Instance.AddEventHandler( InputManager.InputEventType.SWIPEDLEFT, HandleLeftSwipe );
    InputManager.Instance.AddEventHandler( InputManager.InputEventType.SWIPEDRIGHT, HandleRightSwipe );

    InputManager.Instance.AddEventHandler( InputManager.InputEventType.TAPPED, HandleTap );
  }

  /// <summary>
  /// Removes the three handlers registered in Initialize. Touch dragging in Update is polled
  /// directly and is not affected.
  /// </summary>
  public void DisableInput()
  {
    InputManager.Instance.RemoveEventHandler( HandleLeftSwipe );
    InputManager.Instance.RemoveEventHandler( HandleRightSwipe );
    InputManager.Instance.RemoveEventHandler( HandleTap );
  }

  public void Destroy()
  {
    mBladeAnimator.Destroy();
  }

  public void SaveCurrentBlade()
  {
    // Copies the part ids the animator currently shows into both the list entry and the save slot
    // with the same index. The chained assignment evaluates right to left, so each animator id is
    // read once and stored twice.
    PlayerSaveDataManager.Instance.GetBladeSlot( mCurrentSlot ).mTop
      = mDescriptions[mCurrentSlot].Top = mBladeAnimator.GetCurrentTopPart().GetBladePartId();
    PlayerSaveDataManager.Instance.GetBladeSlot( mCurrentSlot ).mMiddle
      = mDescriptions[mCurrentSlot].Middle = mBladeAnimator.GetCurrentMiddlePart().GetBladePartId();
    PlayerSaveDataManager.Instance.GetBladeSlot( mCurrentSlot ).mBottom
      = mDescriptions[mCurrentSlot].Bottom = mBladeAnimator.GetCurrentBottomPart().GetBladePartId();
  }

  /// <summary>
  /// With revertChanges false, the blade fuses at once if no part is moving and the animator is
  /// Separated; this brightens the glow and calls the delegate immediately. If any part is moving,
  /// the request is parked for Update instead. If nothing moves but the state is not Separated,
  /// nothing happens and the delegate is not called. With revertChanges true, the request is always
  /// deferred so that Update can first put the middle and bottom back.
  /// </summary>
  public void FuseBlade( bool revertChanges, FuseStartedDelegate fuseStartedDelegate )
  {
    // The cue plays whichever branch follows.
    AudioManager.Instance.PlayCue( "Audio/Cues/BladeRoom_Assemble" );
    if( !revertChanges )
    {
      if( !mBladeAnimator.IsTopMotionActive() && !mBladeAnimator.IsMiddleMotionActive() && !mBladeAnimator.IsBottomMotionActive() )
      {
        if( mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Separated )
        {
          mBladeAnimator.FuseBlade();
          PlayGlowAnim( false );

          if( fuseStartedDelegate != null )
          {
            fuseStartedDelegate();
          }
        }
      }
      else
      {
        mFuseStartedDelegate = fuseStartedDelegate;
        mFuseRequested = true;
      }
    }
    else
    {
      mFuseStartedDelegate = fuseStartedDelegate;
      mRevertForFuse = true;
      mFuseRequested = true;
    }

  }
  public void SeparateBlade()
  {
    // Separating requires all three parts idle, a fused blade and an entry index below
    // mNumUnlockedBladeSlots; otherwise the call is ignored.
    if( !mBladeAnimator.IsTopMotionActive() && !mBladeAnimator.IsMiddleMotionActive() && !mBladeAnimator.IsBottomMotionActive() && mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Fused && mCurrentSlot < mNumUnlockedBladeSlots )
    {
      // Only the middle and bottom ids are captured. A later reverting fuse restores these two and
      // leaves the top as it is.
      mOriginalMiddle = mBladeAnimator.GetCurrentMiddleId();
      mOriginalBottom = mBladeAnimator.GetCurrentBottomId();
      mBladeAnimator.SeparateBlade( new ChooseBladeAnimator.StartSeparateDelegate( StartSeparate ) );
      // Passing true dims the five glow groups in sequence.
      PlayGlowAnim( true );
    }
  }

  void StartSeparate()
  {
    if( mBladeAnimator.GetAnimStyle() == ChooseBladeAnimator.AnimationStyle.HORIZONTAL )
    {
    }
  }

  public bool IsFused()
  {
    return ( mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Fused );
  }

  public bool IsCurrentBladeLocked()
  {
    if( mCurrentSlot >= mNumUnlockedBladeSlots )
    {
      return true;
    }
    return false;
  }

  public void GetNames( ref BladePartId top, ref BladePartId middle, ref BladePartId bottom )
  {
    // Reads the ids from the animator rather than from mDescriptions.
    top = mBladeAnimator.GetCurrentTopId();
    middle = mBladeAnimator.GetCurrentMiddleId();
    bottom = mBladeAnimator.GetCurrentBottomId();
  }

  public int GetCurrentSlot()
  {
    // Maps the entry's Id back to a save slot index through PlayerSaveDataManager, so the result
    // is not necessarily mCurrentSlot.
    return PlayerSaveDataManager.Instance.GetBladeSlotIndex( mDescriptions[mCurrentSlot].Id );
  }

  public BladeDescription CurrentBlade()
  {
    return mDescriptions[mCurrentSlot];
  }

  void SwitchBladeSFX()
  {
    AudioManager.Instance.PlayCue( "Audio/Cues/BladeRoom_SwitchBlade" );
  }

  void SwitchPartSFX()
  {
    AudioManager.Instance.PlayCue( "Audio/Cues/BladeRoom_SwitchPart" );
  }

  /// <summary>
  /// Returns null without changing anything while the animator reports motion, so callers must
  /// handle null. Otherwise it wraps around: with three entries, index 2 advances to 0 and the
  /// blade rotates counterclockwise.
  /// </summary>
  public BladeDescription NextBlade()
  {
    if( !mBladeAnimator.IsMotionActive() )
    {
      SwitchBladeSFX();
      mCurrentSlot++;

      if( mCurrentSlot >= mDescriptions.Count )
      {
        mCurrentSlot = 0;
      }

      mBladeAnimator.ShowBlade( mDescriptions[mCurrentSlot].Top,
          mDescriptions[mCurrentSlot].Middle,
          mDescriptions[mCurrentSlot].Bottom,
          ChooseBladeAnimator.RotationDir.COUNTERCLOCKWISE,
          mCurrentBladeStats,
          mIsPlayerBlade );
      return mDescriptions[mCurrentSlot];
    }
    return null;
  }
  /// <summary>
  /// Mirror of NextBlade: index 0 wraps to Count - 1, and the blade rotates clockwise.
  /// </summary>
  public BladeDescription PrevBlade()
  {
    if( !mBladeAnimator.IsMotionActive() )
    {
      SwitchBladeSFX();
      mCurrentSlot--;

      if( mCurrentSlot < 0 )
      {
        mCurrentSlot = mDescriptions.Count - 1;
      }

      mBladeAnimator.ShowBlade( mDescriptions[mCurrentSlot].Top,
          mDescriptions[mCurrentSlot].Middle,
          mDescriptions[mCurrentSlot].Bottom,
          ChooseBladeAnimator.RotationDir.CLOCKWISE,
          mCurrentBladeStats,
          mIsPlayerBlade );
      return mDescriptions[mCurrentSlot];
    }
    return null;
  }

  /// <summary>
  /// In the Fused state a part swipe changes the whole blade. In Separated it cycles only the top
  /// and is ignored while the top is still moving. Any other animator state ignores the call.
  /// </summary>
  public void NextTop()
  {
    if( mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Fused )
    {
      NextBlade();
    }
    else if( mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Separated )
    {
      if( !mBladeAnimator.IsTopMotionActive() )
      {
        SwitchPartSFX();

        if( mAllBlades )
        {
          // Shop mode steps from the id in the list entry and leaves save data untouched.
          BladePartId id = BladeManager.Instance.GetNextTop( mDescriptions[mCurrentSlot].Top, mAllBlades );
          mDescriptions[mCurrentSlot].Top = id;
          mBladeAnimator.ShowNextTop( id, ChooseBladeAnimator.RotationDir.CLOCKWISE, false, mIsPlayerBlade );
        }
        else
        {
          // Player mode steps from the id stored in the save slot and writes the result back at
          // once, so the saved choice changes before any fuse.
          BladePartId id = PlayerSaveDataManager.Instance.GetBladeSlot( mCurrentSlot ).mTop;
          id = BladeManager.Instance.GetNextTop( id, false );
          PlayerSaveDataManager.Instance.GetBladeSlot( mCurrentSlot ).mTop = id;
          mDescriptions[mCurrentSlot].Top = id;
          mBladeAnimator.ShowNextTop( id, ChooseBladeAnimator.RotationDir.CLOCKWISE, false, mIsPlayerBlade );
        }
      }
    }
  }
  /// <summary>
  /// Same flow as NextTop but stepping backwards; ShowNextTop is reused with the counterclockwise
  /// direction.
  /// </summary>
  public void PrevTop()
  {
    if( mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Fused )
    {
      PrevBlade();
    }
    else if( mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Separated )
    {
      if( !mBladeAnimator.IsTopMotionActive() )
      {
        SwitchPartSFX();

        if( mAllBlades )
        {
          BladePartId id = BladeManager.Instance.GetPrevTop( mDescriptions[mCurrentSlot].Top, mAllBlades );
          mDescriptions[mCurrentSlot].Top = id;
          mBladeAnimator.ShowNextTop( id, ChooseBladeAnimator.RotationDir.COUNTERCLOCKWISE, false, mIsPlayerBlade );
        }
        else
        {
          BladePartId id = PlayerSaveDataManager.Instance.GetBladeSlot( mCurrentSlot ).mTop;
          id = BladeManager.Instance.GetPrevTop( id, false );
          PlayerSaveDataManager.Instance.GetBladeSlot( mCurrentSlot ).mTop = id;
          mDescriptions[mCurrentSlot].Top = id;
          mBladeAnimator.ShowNextTop( id, ChooseBladeAnimator.RotationDir.COUNTERCLOCKWISE, false, mIsPlayerBlade );
        }
      }
    }
  }
  /// <summary>
  /// Same flow as NextTop, applied to the middle part and gated on the middle's own motion flag.
  /// </summary>
  public void NextMiddle()
  {
    if( mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Fused )
    {
      NextBlade();
    }
    else if( mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Separated )
    {
      if( !mBladeAnimator.IsMiddleMotionActive() )
      {
        SwitchPartSFX();

        if( mAllBlades )
        {
          BladePartId id = BladeManager.Instance.GetNextMiddle( mDescriptions[mCurrentSlot].Middle, mAllBlades );
          mDescriptions[mCurrentSlot].Middle = id;
          mBladeAnimator.ShowNextMiddle( id, ChooseBladeAnimator.RotationDir.CLOCKWISE, false, mIsPlayerBlade );
        }
        else
        {
          BladePartId id = PlayerSaveDataManager.Instance.GetBladeSlot( mCurrentSlot ).mMiddle;
          id = BladeManager.Instance.GetNextMiddle( id, false );
          PlayerSaveDataManager.Instance.GetBladeSlot( mCurrentSlot ).mMiddle = id;
          mDescriptions[mCurrentSlot].Middle = id;
          mBladeAnimator.ShowNextMiddle( id, ChooseBladeAnimator.RotationDir.CLOCKWISE, false, mIsPlayerBlade );
        }
      }
    }
  }
  /// <summary>
  /// Backward counterpart of NextMiddle, rotating counterclockwise.
  /// </summary>
  public void PrevMiddle()
  {
    if( mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Fused )
    {
      PrevBlade();
    }
    else if( mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Separated )
    {
      if( !mBladeAnimator.IsMiddleMotionActive() )
      {
        SwitchPartSFX();

        if( mAllBlades )
        {
          BladePartId id = BladeManager.Instance.GetPrevMiddle( mDescriptions[mCurrentSlot].Middle, mAllBlades );
          mDescriptions[mCurrentSlot].Middle = id;
          mBladeAnimator.ShowNextMiddle( id, ChooseBladeAnimator.RotationDir.COUNTERCLOCKWISE, false, mIsPlayerBlade );
        }
        else
        {
          BladePartId id = PlayerSaveDataManager.Instance.GetBladeSlot( mCurrentSlot ).mMiddle;
          id = BladeManager.Instance.GetPrevMiddle( id, false );
          PlayerSaveDataManager.Instance.GetBladeSlot( mCurrentSlot ).mMiddle = id;
          mDescriptions[mCurrentSlot].Middle = id;
          mBladeAnimator.ShowNextMiddle( id, ChooseBladeAnimator.RotationDir.COUNTERCLOCKWISE, false, mIsPlayerBlade );
        }
      }
    }
  }
  /// <summary>
  /// Same flow as NextTop, applied to the bottom part and gated on the bottom's own motion flag.
  /// </summary>
  public void NextBottom()
  {
    if( mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Fused )
    {
      NextBlade();
    }
    else if( mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Separated )
    {
      if( !mBladeAnimator.IsBottomMotionActive() )
      {
        SwitchPartSFX();

        if( mAllBlades )
        {
          BladePartId id = BladeManager.Instance.GetNextBottom( mDescriptions[mCurrentSlot].Bottom, mAllBlades );
          mDescriptions[mCurrentSlot].Bottom = id;
          mBladeAnimator.ShowNextBottom( id, ChooseBladeAnimator.RotationDir.CLOCKWISE, false, mIsPlayerBlade );
        }
        else
        {
          BladePartId id = PlayerSaveDataManager.Instance.GetBladeSlot( mCurrentSlot ).mBottom;
          id = BladeManager.Instance.GetNextBottom( id, false );
          PlayerSaveDataManager.Instance.GetBladeSlot( mCurrentSlot ).mBottom = id;
          mDescriptions[mCurrentSlot].Bottom = id;
          mBladeAnimator.ShowNextBottom( id, ChooseBladeAnimator.RotationDir.CLOCKWISE, false, mIsPlayerBlade );
        }
      }
    }
  }
  /// <summary>
  /// Backward counterpart of NextBottom, rotating counterclockwise.
  /// </summary>
  public void PrevBottom()
  {
    if( mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Fused )
    {
      PrevBlade();
    }
    else if( mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Separated )
    {
      if( !mBladeAnimator.IsBottomMotionActive() )
      {
        SwitchPartSFX();

        if( mAllBlades )
        {
          BladePartId id = BladeManager.Instance.GetPrevBottom( mDescriptions[mCurrentSlot].Bottom, mAllBlades );
          mDescriptions[mCurrentSlot].Bottom = id;
          mBladeAnimator.ShowNextBottom( id, ChooseBladeAnimator.RotationDir.COUNTERCLOCKWISE, false, mIsPlayerBlade );
        }
        else
        {
          BladePartId id = PlayerSaveDataManager.Instance.GetBladeSlot( mCurrentSlot ).mBottom;
          id = BladeManager.Instance.GetPrevBottom( id, false );
          PlayerSaveDataManager.Instance.GetBladeSlot( mCurrentSlot ).mBottom = id;
          mDescriptions[mCurrentSlot].Bottom = id;
          mBladeAnimator.ShowNextBottom( id, ChooseBladeAnimator.RotationDir.COUNTERCLOCKWISE, false, mIsPlayerBlade );
        }
      }
    }
  }

  public void GetCurrentStats( BladeManager.BladeStats stats )
  {
    // Fills the caller's stats object in place.
    mBladeAnimator.GetCurrentStats( stats );
  }

  public BladeLayer GetCurrentTop()
  {
    // An explicit cast throws InvalidCastException if the animator's part is not of the expected
    // type; the same holds for the middle and bottom getters.
    return (BladeLayer)mBladeAnimator.GetCurrentTopPart();
  }

  public BladeDisk GetCurrentMiddle()
  {
    return (BladeDisk)mBladeAnimator.GetCurrentMiddlePart();
  }

  public BladeDriver GetCurrentBottom()
  {
    return (BladeDriver)mBladeAnimator.GetCurrentBottomPart();
  }

  void Update()
  {
    // Runs before the animator update, so the shaders use the part positions from before this
    // frame's motion.
    UpdateShaders( Time.deltaTime );

    // Captured before the animator update so that a change into Fused during this frame can be
    // detected. The drag code below also acts on the state as it was at the start of the frame.
    bool wasFused = ( mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Fused );

    // The second argument pulses between 1.0 and 2.5. At mGlowAnim = π/2 the sine is 1, giving
    // 1.75 + 0.75 = 2.5.
    mBladeAnimator.Update( Time.deltaTime,   1.75f + Mathf.Sin( mGlowAnim ) * 0.75f );

    if( !wasFused && mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Fused )
    {
      if( FuseEmitter != null )
      {
        // Stopping before Play restarts the burst even if the previous one is still emitting.
        FuseEmitter.Stop();
        FuseEmitter.Play();
      }
    }

    if( mFuseRequested )
    {
      // Revert phase: each of the middle and bottom is rotated back to its captured id once that
      // part is idle. The change is written to both the save slot and the list entry; the top is
      // not touched.
      if( mRevertForFuse )
      {
        if( !mBladeAnimator.IsMiddleMotionActive() && mBladeAnimator.GetCurrentMiddleId() != mOriginalMiddle )
        {
          PlayerSaveDataManager.Instance.GetBladeSlot( mCurrentSlot ).mMiddle = mOriginalMiddle;
          mDescriptions[mCurrentSlot].Middle = mOriginalMiddle;
          mBladeAnimator.ShowNextMiddle( mOriginalMiddle, ChooseBladeAnimator.RotationDir.CLOCKWISE, true, mIsPlayerBlade );
        }

        if( !mBladeAnimator.IsBottomMotionActive() && mBladeAnimator.GetCurrentBottomId() != mOriginalBottom )
        {
          PlayerSaveDataManager.Instance.GetBladeSlot( mCurrentSlot ).mBottom = mOriginalBottom;
          mDescriptions[mCurrentSlot].Bottom = mOriginalBottom;
          mBladeAnimator.ShowNextBottom( mOriginalBottom, ChooseBladeAnimator.RotationDir.COUNTERCLOCKWISE, true, mIsPlayerBlade );
        }

        // The flag clears only when both ids match. The fuse then happens on a later frame in the
        // branch below, once all three parts are idle.
        if( mBladeAnimator.GetCurrentBottomId() == mOriginalBottom
            && mBladeAnimator.GetCurrentMiddleId() == mOriginalMiddle )
        {
          mRevertForFuse = false;
        }
      }
      else
      {
        // Waits until all three parts stop, then fuses, brightens the glows and runs the callback
        // once.
        if( !mBladeAnimator.IsTopMotionActive()
            && !mBladeAnimator.IsMiddleMotionActive()
            && !mBladeAnimator.IsBottomMotionActive() )
        {
          mBladeAnimator.FuseBlade();
          PlayGlowAnim( false );
          mFuseRequested = false;

          if( mFuseStartedDelegate != null )
          {
            mFuseStartedDelegate();
            mFuseStartedDelegate = null;
          }
        }
      }
    }

    // Dragging is polled every frame while a touch is held and the animator is idle. The
    // horizontal delta since the press is forwarded as a push.
    if( InputManager.Instance.IsTouchActive() && !mBladeAnimator.IsMotionActive() )
    {
      Vector2 pos = InputManager.Instance.GetPressedLocation();
      Vector2 diff = InputManager.Instance.GetAxisDeltaSincePressed();

      if( wasFused )
      {
        mBladeAnimator.PushBlade( diff.x );
      }
      else if( mBladeAnimator.GetAnimStyle() == ChooseBladeAnimator.AnimationStyle.VERTICAL )
      {
        // The vertical layout splits the screen into three bands by press height. On a 1000-pixel
        // screen, a y of 650 or more pushes the top, 350 or less pushes the bottom, and anything
        // between pushes the middle.
        float middleH = Screen.height * 0.5f;
        float topTouch = Screen.height * 0.15f;
        float bottomTouch = Screen.height * -0.15f;

        if( pos.y >= ( middleH + topTouch ) )
        {
          mBladeAnimator.PushTop( diff.x );
        }
        else if( pos.y <= ( middleH + bottomTouch ) )
        {
          mBladeAnimator.PushBottom( diff.x );
        }
        else
        {
          mBladeAnimator.PushMiddle( diff.x );
        }
      }
      else
      {
        // The horizontal layout has only two zones: a press on the right half pushes the bottom
        // and the left half pushes the middle. The top is not pushed here.
        float middleW = Screen.width * 0.5f;

        if( pos.x >= middleW )
        {
          mBladeAnimator.PushBottom( diff.x );
        }
        else
        {
          mBladeAnimator.PushMiddle( diff.x );
        }
      }
    }
  }

  private void HandleLeftSwipe( Vector2 pos )
  {
  }
  private void HandleRightSwipe( Vector2 pos )
  {
  }

  private void HandleTap( Vector2 pos )
  {
    if( pos.y > Screen.height * 0.2f )
    {
    }
  }

  private void HandleSwipe( float x, float y, bool prev )
  {
    if( mBladeAnimator.GetAnimStyle() == ChooseBladeAnimator.AnimationStyle.VERTICAL )
    {
      float middleH = Screen.height * 0.5f;
      float topTouch = Screen.height * 0.15f;
      float bottomTouch = Screen.height * -0.15f;

      if( y >= ( middleH + topTouch ) )
      {
        if( prev )
          PrevTop();
        else
          NextTop();
      }
      else if( y <= ( middleH + bottomTouch ) )
      {
        if( prev )
          PrevBottom();
        else
          NextBottom();
      }
      else
      {
        if( prev )
          PrevMiddle();
        else
          NextMiddle();
      }
    }
    else
    {
      float middleW = Screen.width * 0.5f;

      if( x >= middleW )
      {
        if( prev )
          PrevBottom();
        else
          NextBottom();
      }
      else
      {
        if( prev )
          PrevMiddle();
        else
          NextMiddle();
      }
    }
  }



  public int GetCurrentBladeUnlockCost()
  {
    // UnlockCost is assigned only in the shop-mode branch of BuildConfigutationList.
    return mDescriptions[mCurrentSlot].UnlockCost;
  }

  private void UpdateShaders( float dTime )
  {
    BladePart top = mBladeAnimator.GetClosestTop();
    BladePart bottom = mBladeAnimator.GetClosestBottom();
    // Skipped entirely when either closest part is null, which also pauses the pulse phase.
    if( top != null && bottom != null )
    {
      // Advances at twice TimingManager's update delta rather than by the dTime argument.
      mGlowAnim += TimingManager.Instance.GetUpdateDeltaTime() * 2.0f;
      // Ranges from 0.3 to 0.9: a sine of 1 gives 0.6 + 0.3 = 0.9, and a sine of -1 gives 0.3.
      float brightScale = 0.6f + Mathf.Sin( mGlowAnim ) * 0.3f;

      // The shaders receive the two parts' world positions, with w set to 0, as the positions of
      // two lights, one per part.
      Vector4 vTopPos = new Vector4( top.transform.position.x,
          top.transform.position.y,
          top.transform.position.z, 0.0f );
      Color topColor = top.GetSwatchColor();
      // Both top colours come from the swatch, so glow materials get the same value for _Color and
      // _GlowColor.
      Color topSpecColor = top.GetSwatchColor();

      Vector4 vBottomPos = new Vector4( bottom.transform.position.x,
          bottom.transform.position.y,
          bottom.transform.position.z, 0.0f );
      Color bottomColor = bottom.GetMainColor();
      Color bottomSpecColor = bottom.GetReflectColor();

      for( int i = 0; i < mMetalLitMaterials.Count; ++i )
      {
        mMetalLitMaterials[i].SetVector( "_LightPos1", vTopPos );
        // Light colours are scaled by a quarter of brightScale, so at its 0.9 peak a part's colour
        // reaches metal-lit materials at 0.225 of full strength.
        mMetalLitMaterials[i].SetColor( "_LightColor1", topColor * brightScale * 0.25f );
        mMetalLitMaterials[i].SetVector( "_LightPos2", vBottomPos );
        mMetalLitMaterials[i].SetColor( "_LightColor2", bottomColor * brightScale * 0.25f );
      }

      for( int i = 0; i < mGlowMaterials.Count; ++i )
      {
        mGlowMaterials[i].SetFloat( "_Brightness", brightScale );
        mGlowMaterials[i].SetColor( "_Color", topColor );
        mGlowMaterials[i].SetColor( "_GlowColor", topSpecColor );
      }

      for( int i = 0; i < mSolidGlowMaterials.Count; ++i )
      {
        mSolidGlowMaterials[i].SetFloat( "_Brightness", brightScale );
        mSolidGlowMaterials[i].SetColor( "_Color", topColor );
      }
    }

    // Glows
    UpdateGlowShaders( dTime, mGlow1Anim, mGlow1 );
    UpdateGlowShaders( dTime, mGlow2Anim, mGlow2 );
    UpdateGlowShaders( dTime, mGlow3Anim, mGlow3 );
    UpdateGlowShaders( dTime, mGlow4Anim, mGlow4 );
    UpdateGlowShaders( dTime, mGlow5Anim, mGlow5 );
  }

  /// <summary>
  /// Advances one group's GlowAnim and writes its value to every material in the group. It runs
  /// every frame, even when the lighting pass above is skipped.
  /// </summary>
  private void UpdateGlowShaders( float dTime, GlowAnim anim, List<Material> materials )
  {
    anim.Update( dTime );

    for( int i = 0; i < materials.Count; ++i )
    {
      materials[i].SetFloat( "_Brightness", anim.Value() );
    }
  }

  /// <summary>
  /// Builds the material lists once from the MeshRenderers under this object. Renderer.materials
  /// returns per-renderer instances, so later property changes affect only these renderers.
  /// GetComponentsInChildren without arguments skips inactive children, and renderers added later
  /// are never collected.
  /// </summary>
  private void SetupShaders()
  {
    mMetalLitShader = Shader.Find( "Red/MetalLit" );

    mMetalLitMaterials = new List<Material>();
    MeshRenderer[] meshes = gameObject.GetComponentsInChildren<MeshRenderer>();
    for( int m = 0; m < meshes.Length; ++m )
    {
      for( int i = 0; i < meshes[m].materials.Length; ++i )
      {
        if( meshes[m].materials[i].shader == mMetalLitShader )
        {
          mMetalLitMaterials.Add( meshes[m].materials[i] );
        }
      }
    }


    mGlowShader = Shader.Find( "Red/Glow" );
    mGlowLightShader = Shader.Find( "Red/GlowLight" );

    mGlowMaterials = new List<Material>();
    for( int m = 0; m < meshes.Length; ++m )
    {
      for( int i = 0; i < meshes[m].materials.Length; ++i )
      {
        // Glow and GlowLight materials share one list and are driven identically.
        if( meshes[m].materials[i].shader == mGlowShader
            || meshes[m].materials[i].shader == mGlowLightShader )
        {
          mGlowMaterials.Add( meshes[m].materials[i] );
        }
      }
    }


    mPlasticShader = Shader.Find( "Red/ColoredPlastic" );

    mPlasticMaterials = new List<Material>();
    for( int m = 0; m < meshes.Length; ++m )
    {
      for( int i = 0; i < meshes[m].materials.Length; ++i )
      {
        if( meshes[m].materials[i].shader == mPlasticShader )
        {
          mPlasticMaterials.Add( meshes[m].materials[i] );
        }
      }
    }


    mSolidGlowShader = Shader.Find( "Red/SolidGlow" );

    mSolidGlowMaterials = new List<Material>();
    for( int m = 0; m < meshes.Length; ++m )
    {
      for( int i = 0; i < meshes[m].materials.Length; ++i )
      {
        if( meshes[m].materials[i].shader == mSolidGlowShader )
        {
          mSolidGlowMaterials.Add( meshes[m].materials[i] );
        }
      }
    }
  }

  /// <summary>
  /// Starts all five groups from their current values toward 0.15 when dimming or 1.0 otherwise.
  /// Starts are staggered by 0.1 s and each fade lasts 0.05 s, so group 5 starts at 0.4 s and
  /// finishes at 0.45 s.
  /// </summary>
  private void PlayGlowAnim( bool dim )
  {
    if( dim )
    {
      mGlow1Anim.StartAnim( mGlow1Anim.Value(), 0.15f, 0.0f, 0.05f );
      mGlow2Anim.StartAnim( mGlow2Anim.Value(), 0.15f, 0.1f, 0.05f );
      mGlow3Anim.StartAnim( mGlow3Anim.Value(), 0.15f, 0.2f, 0.05f );
      mGlow4Anim.StartAnim( mGlow4Anim.Value(), 0.15f, 0.3f, 0.05f );
      mGlow5Anim.StartAnim( mGlow5Anim.Value(), 0.15f, 0.4f, 0.05f );
    }
    else
    {
      mGlow1Anim.StartAnim( mGlow1Anim.Value(), 1.0f, 0.0f, 0.05f );
      mGlow2Anim.StartAnim( mGlow2Anim.Value(), 1.0f, 0.1f, 0.05f );
      mGlow3Anim.StartAnim( mGlow3Anim.Value(), 1.0f, 0.2f, 0.05f );
      mGlow4Anim.StartAnim( mGlow4Anim.Value(), 1.0f, 0.3f, 0.05f );
      mGlow5Anim.StartAnim( mGlow5Anim.Value(), 1.0f, 0.4f, 0.05f );
    }
  }

  // Sets up grouped glow materials
  private void SetupGlowMaterials()
  {
    mGlow1Anim = new GlowAnim();
    mGlow2Anim = new GlowAnim();
    mGlow3Anim = new GlowAnim();
    mGlow4Anim = new GlowAnim();
    mGlow5Anim = new GlowAnim();

    mGlow1 = new List<Material>();
    mGlow2 = new List<Material>();
    mGlow3 = new List<Material>();
    mGlow4 = new List<Material>();
    mGlow5 = new List<Material>();

    MeshRenderer[] meshes = gameObject.GetComponentsInChildren<MeshRenderer>();
    for( int m = 0; m < meshes.Length; ++m )
    {
      for( int i = 0; i < meshes[m].materials.Length; ++i )
      {
        // Matching is by substring of the material name, and the first matching group wins, so a
        // name containing both Glow1 and Glow2 lands in group 1. Materials that match none stay
        // ungrouped.
        if( meshes[m].materials[i].name.Contains( "Glow1" ) )
        {
          mGlow1.Add( meshes[m].materials[i] );
        }
        else if( meshes[m].materials[i].name.Contains( "Glow2" ) )
        {
          mGlow2.Add( meshes[m].materials[i] );
        }
        else if( meshes[m].materials[i].name.Contains( "Glow3" ) )
        {
          mGlow3.Add( meshes[m].materials[i] );
        }
        else if( meshes[m].materials[i].name.Contains( "Glow4" ) )
        {
          mGlow4.Add( meshes[m].materials[i] );
        }
        else if( meshes[m].materials[i].name.Contains( "Glow5" ) )
        {
          mGlow5.Add( meshes[m].materials[i] );
        }
      }
    }
  }




  private void BuildConfigutationList( bool allBlades )
  {
    // Clears and refills the list; mNumUnlockedBladeSlots ends up equal to the number of entries
    // added.
    mDescriptions.Clear();

    if( allBlades )
    {
      // Shop mode: one entry per configuration, with all part levels 0, carrying the
      // configuration's Id and UnlockCost.
      BladeConfiguration[] all = BladeManager.Instance.GetBladeConfigurations();
      mNumUnlockedBladeSlots = all.Length;

      for( int i = 0; i < all.Length; ++i )
      {
        BladeDescription description = new BladeDescription( all[i].GetTopPartId(), all[i].GetMiddlePartId(), all[i].GetBottomPartId(),
            0, 0, 0 );
        description.Id = all[i].Id;
        description.UnlockCost = all[i].UnlockCost;
        mDescriptions.Add( description );
      }
    }
    else
    {
      // Player mode: one entry per save slot in slot order, with part levels taken from the save
      // data.
      mNumUnlockedBladeSlots = PlayerSaveDataManager.Instance.mBladeSlots.Count;
      for( int i = 0; i < mNumUnlockedBladeSlots; ++i )
      {
        BladeDescription description = new BladeDescription(
            PlayerSaveDataManager.Instance.mBladeSlots[i].mTop,
            PlayerSaveDataManager.Instance.mBladeSlots[i].mMiddle,
            PlayerSaveDataManager.Instance.mBladeSlots[i].mBottom,
            PlayerSaveDataManager.Instance.GetBladeSlotTopPartLevel( i ),
            PlayerSaveDataManager.Instance.GetBladeSlotMiddlePartLevel( i ),
            PlayerSaveDataManager.Instance.GetBladeSlotBottomPartLevel( i ) );
        // Each entry's Id is the first of its slot's configuration ids, so every slot needs at
        // least one.
        description.Id  = PlayerSaveDataManager.Instance.mBladeSlots[i].mConfigurationIds[0];
        mDescriptions.Add( description );
      }
    }
  }
}
