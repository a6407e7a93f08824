using UnityEngine;

/// <summary>
/// Shows the three parts of a blade in the blade room under a parent transform and animates them.
/// Switching a blade or a part slides the old part out and the new one in, spinning in the given
/// direction; separating moves the parts apart for modifying and fusing puts them back together.
/// A drag spins the blade, or one part, which springs back once the drag ends.
/// </summary>
public class ChooseBladeAnimator
{
  public enum AnimationStyle
  {
    HORIZONTAL, // the player's own blade: middle and bottom apart to the sides
    VERTICAL    // an opponent: the three parts apart one above the other
  }

  public enum BladeAnimationState
  {
    Fused,
    Separated
  }

  public enum RotationDir
  {
    NONE,
    CLOCKWISE,
    COUNTERCLOCKWISE
  }

  public delegate void StartSeparateDelegate();

  public const float kSwitchTime = 0.5f;
  public const float kSeparateTime = 0.5f;
  public const float kSwitchDistance = 0.3f;
  public const float kSeparateDistance = 0.08f;
  public const float kPushDegreesPerPixel = 0.5f;
  public const float kSpringBack = 0.2f;

  /// <summary>
  /// One of the three part positions: the part shown, the part leaving it, and their motion.
  /// </summary>
  class PartSlot
  {
    public BladePartId mId;
    public BladePart mPart;
    public BladePart mLeaving;
    public float mSwitchTime = kSwitchTime;
    public float mSwitchSign;
    public Vector3 mFusedPosition;
    public Vector3 mSeparateOffset;
    public float mSpin;
    public bool mPushed;

    public bool IsSwitching()
    {
      return mSwitchTime < kSwitchTime;
    }

    public float SwitchProgress()
    {
      return Mathf.SmoothStep( 0.0f, 1.0f, mSwitchTime / kSwitchTime );
    }
  }

  Transform mParent;
  AnimationStyle mAnimStyle = AnimationStyle.HORIZONTAL;
  BladeAnimationState mAnimationState = BladeAnimationState.Fused;

  PartSlot mTop = new PartSlot();
  PartSlot mMiddle = new PartSlot();
  PartSlot mBottom = new PartSlot();

  float mSplitTime = kSeparateTime;
  bool mFusing = false;

  float mBladeSpin = 0.0f;
  bool mBladePushed = false;

  public ChooseBladeAnimator( Transform parent )
  {
    mParent = parent;
  }

  /// <summary>
  /// Changes to Separated at the start of a separation and to Fused at the end of a fuse.
  /// </summary>
  public BladeAnimationState AnimationState
  {
    get { return mAnimationState; }
  }

  public void SetAnimStyle( AnimationStyle style )
  {
    mAnimStyle = style;
    UpdatePositions();
    ApplyTransforms();
  }

  public AnimationStyle GetAnimStyle()
  {
    return mAnimStyle;
  }

  /// <summary>
  /// Shows a whole blade and fills statsToFill with its stats. NONE shows it at once; a direction
  /// slides the parts in. A player's blade gets the player's part levels.
  /// </summary>
  public void ShowBlade( BladePartId top, BladePartId middle, BladePartId bottom, RotationDir dir, BladeManager.BladeStats statsToFill, bool isPlayerBlade )
  {
    SetPart( mTop, top, dir, false, isPlayerBlade );
    SetPart( mMiddle, middle, dir, false, isPlayerBlade );
    SetPart( mBottom, bottom, dir, false, isPlayerBlade );

    UpdatePositions();
    ApplyTransforms();

    GetCurrentStats( statsToFill );
  }

  /// <summary>
  /// Shows one part in place of the current one. instant swaps it without the slide, as when the
  /// saved parts are put back before a fuse; isPlayerBlade gives it the player's level for it.
  /// </summary>
  public void ShowNextTop( BladePartId id, RotationDir dir, bool instant, bool isPlayerBlade )
  {
    ShowNextPart( mTop, id, dir, instant, isPlayerBlade );
  }

  public void ShowNextMiddle( BladePartId id, RotationDir dir, bool instant, bool isPlayerBlade )
  {
    ShowNextPart( mMiddle, id, dir, instant, isPlayerBlade );
  }

  public void ShowNextBottom( BladePartId id, RotationDir dir, bool instant, bool isPlayerBlade )
  {
    ShowNextPart( mBottom, id, dir, instant, isPlayerBlade );
  }

  /// <summary>
  /// startSeparate is called as the parts start to move apart.
  /// </summary>
  public void SeparateBlade( StartSeparateDelegate startSeparate )
  {
    if( mAnimationState == BladeAnimationState.Separated )
    {
      return;
    }

    mAnimationState = BladeAnimationState.Separated;
    mFusing = false;
    mSplitTime = 0.0f;

    if( startSeparate != null )
    {
      startSeparate();
    }
  }

  /// <summary>
  /// Does nothing unless the blade is separated and not already fusing.
  /// </summary>
  public void FuseBlade()
  {
    if( mAnimationState == BladeAnimationState.Separated && !mFusing )
    {
      mFusing = true;
      mSplitTime = 0.0f;
    }
  }

  // Drag input: dx is the horizontal drag distance in pixels since the touch began.
  public void PushBlade( float dx )
  {
    mBladeSpin = dx * kPushDegreesPerPixel;
    mBladePushed = true;
    ApplyTransforms();
  }

  public void PushTop( float dx )
  {
    PushPart( mTop, dx );
  }

  public void PushMiddle( float dx )
  {
    PushPart( mMiddle, dx );
  }

  public void PushBottom( float dx )
  {
    PushPart( mBottom, dx );
  }

  public bool IsMotionActive()
  {
    return IsTopMotionActive() || IsMiddleMotionActive() || IsBottomMotionActive();
  }

  public bool IsTopMotionActive()
  {
    return mTop.IsSwitching() || IsSplitActive();
  }

  public bool IsMiddleMotionActive()
  {
    return mMiddle.IsSwitching() || IsSplitActive();
  }

  public bool IsBottomMotionActive()
  {
    return mBottom.IsSwitching() || IsSplitActive();
  }

  public BladePartId GetCurrentTopId()
  {
    return mTop.mId;
  }

  public BladePartId GetCurrentMiddleId()
  {
    return mMiddle.mId;
  }

  public BladePartId GetCurrentBottomId()
  {
    return mBottom.mId;
  }

  public BladePart GetCurrentTopPart()
  {
    return mTop.mPart;
  }

  public BladePart GetCurrentMiddlePart()
  {
    return mMiddle.mPart;
  }

  public BladePart GetCurrentBottomPart()
  {
    return mBottom.mPart;
  }

  /// <summary>
  /// The top nearer the centre: the leaving one during the first half of a switch.
  /// </summary>
  public BladePart GetClosestTop()
  {
    return GetClosest( mTop );
  }

  public BladePart GetClosestBottom()
  {
    return GetClosest( mBottom );
  }

  public void GetCurrentStats( BladeManager.BladeStats stats )
  {
    stats.SetStats( mTop.mPart, mMiddle.mPart, mBottom.mPart );
  }

  /// <summary>
  /// glowIntensity is the brightness the parts pulse with while separated.
  /// </summary>
  public void Update( float dt, float glowIntensity )
  {
    UpdateSwitch( mTop, dt );
    UpdateSwitch( mMiddle, dt );
    UpdateSwitch( mBottom, dt );

    if( IsSplitActive() )
    {
      mSplitTime += dt;

      if( !IsSplitActive() && mFusing )
      {
        mFusing = false;
        mAnimationState = BladeAnimationState.Fused;
      }
    }

    // A spin not pushed since the last update springs back.
    if( !mBladePushed )
    {
      mBladeSpin -= mBladeSpin * kSpringBack;
    }
    mBladePushed = false;

    UpdateSpin( mTop );
    UpdateSpin( mMiddle );
    UpdateSpin( mBottom );

    ApplyTransforms();

    float brightness = ( mAnimationState == BladeAnimationState.Separated ) ? glowIntensity : 1.0f;
    SetBrightness( mTop.mPart, brightness );
    SetBrightness( mMiddle.mPart, brightness );
    SetBrightness( mBottom.mPart, brightness );
  }

  public void Destroy()
  {
    DestroySlot( mTop );
    DestroySlot( mMiddle );
    DestroySlot( mBottom );
  }

  void ShowNextPart( PartSlot slot, BladePartId id, RotationDir dir, bool instant, bool isPlayerBlade )
  {
    SetPart( slot, id, dir, instant, isPlayerBlade );
    UpdatePositions();
    ApplyTransforms();
  }

  void SetPart( PartSlot slot, BladePartId id, RotationDir dir, bool instant, bool isPlayerBlade )
  {
    // A switch still running is cut short.
    if( slot.mLeaving != null )
    {
      GameObject.Destroy( slot.mLeaving.gameObject );
      slot.mLeaving = null;
    }

    GameObject partObject;
    switch( id.PartType )
    {
      case BladeManager.BladePartType.TOP:
        partObject = BladeManager.Instance.GetBladeTopObj( id );
        break;
      case BladeManager.BladePartType.MIDDLE:
        partObject = BladeManager.Instance.GetBladeMiddleObj( id );
        break;
      default:
        partObject = BladeManager.Instance.GetBladeBottomObj( id );
        break;
    }

    partObject.transform.SetParent( mParent, false );
    partObject.layer = mParent.gameObject.layer;

    BladePart part = partObject.GetComponent<BladePart>();
    if( isPlayerBlade )
    {
      part.SetLevel( PlayerSaveDataManager.Instance.GetBladePartLevel( id ) );
    }

    bool slide = ( dir != RotationDir.NONE && !instant );

    if( slot.mPart != null )
    {
      if( slide )
      {
        slot.mLeaving = slot.mPart;
      }
      else
      {
        GameObject.Destroy( slot.mPart.gameObject );
      }
    }

    slot.mPart = part;
    slot.mId = id;
    slot.mSpin = 0.0f;

    if( slide )
    {
      slot.mSwitchTime = 0.0f;
      slot.mSwitchSign = ( dir == RotationDir.CLOCKWISE ) ? 1.0f : -1.0f;
    }
    else
    {
      slot.mSwitchTime = kSwitchTime;
    }
  }

  void PushPart( PartSlot slot, float dx )
  {
    slot.mSpin = dx * kPushDegreesPerPixel;
    slot.mPushed = true;
    ApplyTransforms();
  }

  bool IsSplitActive()
  {
    return mSplitTime < kSeparateTime;
  }

  /// <summary>
  /// 0 when fused, 1 when separated, in between while moving.
  /// </summary>
  float SplitAmount()
  {
    float t = Mathf.SmoothStep( 0.0f, 1.0f, mSplitTime / kSeparateTime );

    if( mFusing )
    {
      return 1.0f - t;
    }

    return ( mAnimationState == BladeAnimationState.Separated ) ? t : 0.0f;
  }

  BladePart GetClosest( PartSlot slot )
  {
    if( slot.mLeaving != null && slot.IsSwitching() && slot.SwitchProgress() < 0.5f )
    {
      return slot.mLeaving;
    }

    return slot.mPart;
  }

  void UpdateSwitch( PartSlot slot, float dt )
  {
    if( slot.IsSwitching() )
    {
      slot.mSwitchTime += dt;

      if( !slot.IsSwitching() && slot.mLeaving != null )
      {
        GameObject.Destroy( slot.mLeaving.gameObject );
        slot.mLeaving = null;
      }
    }
  }

  void UpdateSpin( PartSlot slot )
  {
    if( !slot.mPushed )
    {
      slot.mSpin -= slot.mSpin * kSpringBack;
    }
    slot.mPushed = false;
  }

  /// <summary>
  /// The fused positions stack the parts; the separated ones are offsets from those.
  /// </summary>
  void UpdatePositions()
  {
    if( mTop.mPart == null || mMiddle.mPart == null || mBottom.mPart == null )
    {
      return;
    }

    ModelComponent.GetPositions( mTop.mPart.transform, mMiddle.mPart.transform, mBottom.mPart.transform,
        out mTop.mFusedPosition, out mMiddle.mFusedPosition, out mBottom.mFusedPosition );

    if( mAnimStyle == AnimationStyle.HORIZONTAL )
    {
      mTop.mSeparateOffset = new Vector3( 0.0f, kSeparateDistance, 0.0f );
      mMiddle.mSeparateOffset = new Vector3( -kSeparateDistance, 0.0f, 0.0f );
      mBottom.mSeparateOffset = new Vector3( kSeparateDistance, 0.0f, 0.0f );
    }
    else
    {
      mTop.mSeparateOffset = new Vector3( 0.0f, kSeparateDistance, 0.0f );
      mMiddle.mSeparateOffset = Vector3.zero;
      mBottom.mSeparateOffset = new Vector3( 0.0f, -kSeparateDistance, 0.0f );
    }
  }

  void ApplyTransforms()
  {
    float split = SplitAmount();

    ApplySlot( mTop, split );
    ApplySlot( mMiddle, split );
    ApplySlot( mBottom, split );
  }

  void ApplySlot( PartSlot slot, float split )
  {
    if( slot.mPart == null )
    {
      return;
    }

    Vector3 position = slot.mFusedPosition + slot.mSeparateOffset * split;
    float spin = mBladeSpin + slot.mSpin;

    if( slot.IsSwitching() )
    {
      // The new part comes in from the side the direction points away from, turning half a
      // turn into place, while the leaving part goes out the other way.
      float t = slot.SwitchProgress();
      Vector3 side = new Vector3( slot.mSwitchSign * kSwitchDistance, 0.0f, 0.0f );

      slot.mPart.transform.localPosition = position - side * ( 1.0f - t );
      slot.mPart.transform.localRotation = Quaternion.Euler( 0.0f, spin - slot.mSwitchSign * 180.0f * ( 1.0f - t ), 0.0f );

      if( slot.mLeaving != null )
      {
        slot.mLeaving.transform.localPosition = position + side * t;
        slot.mLeaving.transform.localRotation = Quaternion.Euler( 0.0f, spin + slot.mSwitchSign * 180.0f * t, 0.0f );
      }
    }
    else
    {
      slot.mPart.transform.localPosition = position;
      slot.mPart.transform.localRotation = Quaternion.Euler( 0.0f, spin, 0.0f );
    }
  }

  void SetBrightness( BladePart part, float brightness )
  {
    if( part == null )
    {
      return;
    }

    MeshRenderer meshRenderer = part.GetComponent<MeshRenderer>();
    if( meshRenderer != null )
    {
      Material[] materials = meshRenderer.materials;
      for( int i = 0; i < materials.Length; ++i )
      {
        materials[i].SetFloat( "_Brightness", brightness );
      }
    }
  }

  void DestroySlot( PartSlot slot )
  {
    if( slot.mLeaving != null )
    {
      GameObject.Destroy( slot.mLeaving.gameObject );
      slot.mLeaving = null;
    }

    if( slot.mPart != null )
    {
      GameObject.Destroy( slot.mPart.gameObject );
      slot.mPart = null;
    }
  }
}
