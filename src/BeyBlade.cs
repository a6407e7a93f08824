/*
 * Assembles one top from three part objects supplied by BladeManager and drives a set of per-blade
 * components through a lifecycle state machine. Initialize must run first: it builds the parts,
 * then the components, and sets geometry-dependent values last. Each DoUpdate call advances buffs
 * and attributes only while both blades are ACTIVE, then updates the motion components according
 * to mState. Buffs live in a pooled, singly linked list that is shared by AddBuff, RemoveBuff,
 * Reset and UpdateBuffsAndAttributes. StartUpdate, EndUpdate and SetInterpolatedPos keep two
 * positions so that rendering can blend between simulation steps.
 */
using UnityEngine;

public class BeyBlade : MonoBehaviour
{
    /// <summary>
    /// Combat role set from outside. WyvernAttack, for example, marks the attacker and the victim;
    /// Reset returns it to NONE.
    /// </summary>
    public enum ActionState
    {
        NONE,
        ATTACK,
        DEFEND,
        EVADE,
        VULNERABLE
    }

    /// <summary>
    /// IsDying covers DYING, ABOUTTOEXPLODE and EXPLODING, while IsExploding covers only the last
    /// two. SetToExploding moves to ABOUTTOEXPLODE, and Explode then moves to EXPLODING.
    /// </summary>
    public enum BeyBladeState
    {
        INACTIVE,
        EXHIBIT,
        ACTIVE,
        DYING,
        ABOUTTOEXPLODE,
        EXPLODING,
        KNOCKED_OUT
    }

    public Transform TiltTransform;
    public Transform WobbleSpinTransform;
    public Transform WobbleTiltTransform;
    public Transform SpinTransform;
    public Transform Tip;
    public Transform Blade;
    public Transform TipEmitter;
    public Transform CenterEmitter;
    public Transform TopEmitter;
    public Transform CenterInFrontEmitter;
    public Transform SparkEmitter;
    public Transform FrontEmitter;
    public Transform OpponentEmitter;

    private BladeAttributes mAtrributes;
    private ModelComponent mModelComponent;
    private MoveComponent mMovementComponent;
    private SpinComponent mSpinComponent;
    private LeanComponent mLeanComponent;
    private StabilityComponent mStabilityComponent;
    private ExplodeComponent mExplodeComponent;
    private EffectComponent mEffectComponent;
    private EncounterComponent mEncounterComponent;
    private RenderEffectComponent mRenderEffectComponent;

    private BeyBladeState mState;

    /// <summary>
    /// Head of a singly linked list of pooled buffs chained through mNext, newest first; null means
    /// there are no buffs. Every node that is removed goes back to BuffManager.
    /// </summary>
    private BaseBuff mBuffs = null;


    private int mId;
    private BladeDescription mDescription;
    /// <summary>
    /// Per-blade clone of a SpiritAbility asset. It is created in Initialize and released in
    /// Destroy, and the handlers below check it for null.
    /// </summary>
    private SpiritAbility mSpiritAbility = null;

    public BladeAttributes Attributes
    {
        get
        {
            return mAtrributes;
        }
    }

    public ModelComponent ModelComponent
    {
        get
        {
            return mModelComponent;
        }
    }

    public MoveComponent MoveComponent
    {
        get
        {
            return mMovementComponent;
        }
    }

    public SpinComponent SpinComponent
    {
        get
        {
            return mSpinComponent;
        }
    }

    public StabilityComponent StabilityComponent
    {
        get
        {
            return mStabilityComponent;
        }
    }

    public EffectComponent EffectComponent
    {
        get
        {
            return mEffectComponent;
        }
    }

    public EncounterComponent EncounterComponent
    {
        get
        {
            return mEncounterComponent;
        }
    }

    public RenderEffectComponent RenderEffectComponent
    {
        get
        {
            return mRenderEffectComponent;
        }
    }

    public int Id
    {
        get
        {
            return mId;
        }
    }

    public bool IsDying
    {
        get
        {
            return (mState == BeyBladeState.DYING || mState == BeyBladeState.EXPLODING || mState == BeyBladeState.ABOUTTOEXPLODE);
        }
    }

    public bool IsExploding
    {
        get
        {
            return (mState == BeyBladeState.EXPLODING || mState == BeyBladeState.ABOUTTOEXPLODE);
        }
    }

    public BladeDescription Description
    {
        get
        {
            return mDescription;
        }
    }

    private ActionState mActionState;
    public ActionState ActiveActionState
    {
        get
        {
            return mActionState;
        }
        set
        {
            mActionState = value;
        }
    }

    /// <summary>
    /// Simulation positions before and after the latest step.
    /// </summary>
    private Vector3 mLastUpdatePosition;
    private Vector3 mCurrentUpdatePosition;

    /// <summary>
    /// Shows the TiltTransform object when entering EXHIBIT or leaving INACTIVE, and hides it when
    /// entering INACTIVE. mState is written last so the check still sees the previous state.
    /// </summary>
    public void SetState(BeyBladeState state)
    {
        if (state == BeyBladeState.INACTIVE)
        {
            TiltTransform.gameObject.SetActive(false);
        }

        if (mState == BeyBladeState.INACTIVE && state != BeyBladeState.INACTIVE)
        {
            TiltTransform.gameObject.SetActive(true);
        }

        if (state == BeyBladeState.EXHIBIT)
        {
            TiltTransform.gameObject.SetActive(true);
        }

        mState = state;
    }

    public BeyBladeState GetState()
    {
        return mState;
    }

    private BladeLayer mTop;
    public BladeLayer Top
    {
        get
        {
            return mTop;
        }
    }

    private BladeDisk mMiddle;
    public BladeDisk Middle
    {
        get
        {
            return mMiddle;
        }
    }

    private BladeDriver mBottom;
    public BladeDriver Bottom
    {
        get
        {
            return mBottom;
        }
    }

    /// <summary>
    /// Order matters here. The parts must exist before BladeAttributes reads their amounts.
    /// ModelComponent must be initialized before BladeAttributes reads its Radius. Stability and
    /// effect geometry values are set only once the model knows Radius and Height. mState is set
    /// directly rather than through SetState, so TiltTransform visibility is left unchanged.
    /// </summary>
    public void Initialize(int id, bool isLocal, BladeDescription description)
    {
        mId = id;

        mTop = BladeManager.Instance.GetBladeTopObj(description.Top).GetComponent<BladeLayer>();
        mTop.SetLevel(description.TopLevel);
        mMiddle = BladeManager.Instance.GetBladeMiddleObj(description.Middle).GetComponent<BladeDisk>();
        mMiddle.SetLevel(description.MiddleLevel);
        mBottom = BladeManager.Instance.GetBladeBottomObj(description.Bottom).GetComponent<BladeDriver>();
        mBottom.SetLevel(description.BottomLevel);
        mBuffs = null;

        mMovementComponent = new MoveComponent();
        mMovementComponent.Initialize(this, isLocal);
        mSpinComponent = new SpinComponent();
        mSpinComponent.Intialize(this);
        mLeanComponent = new LeanComponent();
        mLeanComponent.Initialize(this);

        mStabilityComponent = new StabilityComponent();
        mStabilityComponent.Intialize(this);

        mExplodeComponent = new ExplodeComponent();
        mExplodeComponent.Initialize(this);

        mEffectComponent = new EffectComponent();
        mEffectComponent.Initialize(this);

        mState = BeyBladeState.INACTIVE;

        mModelComponent = new ModelComponent();
        mModelComponent.Initialize(this);

        mAtrributes = new BladeAttributes();
        mAtrributes.Initialize(this);

        mEncounterComponent = new EncounterComponent();
        mEncounterComponent.Initialize(this);

        mRenderEffectComponent = new RenderEffectComponent();
        mRenderEffectComponent.Initialize(this);

        mStabilityComponent.InitializeGometryBasedValues(mModelComponent.Radius, mModelComponent.Height);
        mEffectComponent.InitializeGemetryBasedValues(mModelComponent.Height, mModelComponent.Radius);

        // Loads the spirit asset named by the top part and clones it, so each blade owns its own
        // instance.
        mSpiritAbility = SpiritAbility.Instantiate(Resources.Load<SpiritAbility>("Abilities/Spirits/" + Top.SpiritAbilityName));
    }

    /// <summary>
    /// Reset runs first so that pooled buffs go back to BuffManager before the components free
    /// their own objects.
    /// </summary>
    public void Destroy()
    {
        Reset();
        mModelComponent.Destroy();
        mExplodeComponent.Destroy();
        mEffectComponent.Destroy();
        Object.Destroy(mSpiritAbility);
    }

    public void Reset()
    {
        // Detaches the head before RemoveBuff and pooling, so the rest of the list stays reachable
        // after the node is recycled.
        while (mBuffs != null)
        {
            BaseBuff temp = mBuffs;
            mBuffs = mBuffs.mNext;
            temp.RemoveBuff(this);
            BuffManager.Instance.ReturnBuff(temp);
        }

        mMovementComponent.Reset();
        mSpinComponent.Reset();
        mLeanComponent.Reset();
        mStabilityComponent.Reset();
        mExplodeComponent.Reset();
        mModelComponent.Reset();
        mAtrributes.Reset();
        mEncounterComponent.Reset();
        mEffectComponent.Reset();

        mState = BeyBladeState.INACTIVE;
        mActionState = ActionState.NONE;
    }

    /// <summary>
    /// Pushes the new buff at the head. Buffs of the same type are not merged: adding SHIELD twice
    /// keeps two nodes.
    /// </summary>
    public void AddBuff(BaseBuff.BuffType type, float strength, float duration)
    {
        BaseBuff buff = BuffManager.Instance.GetBuff(type);
        buff.ApplyBuff(this, strength, duration);
        buff.mNext = mBuffs;
        mBuffs = buff;
    }

    public bool HasBuff(BaseBuff.BuffType type)
    {
        BaseBuff prev = mBuffs;
        BaseBuff b = mBuffs;
        while (b != null)
        {
            if (b.GetBuffType() == type)
            {
                return true;
            }
            prev = b;
            b = b.mNext;
        }
        return false;
    }

    /// <summary>
    /// Removes every buff of this type, not just the first. When the match is the head, prev equals
    /// b, so the head moves and both cursors restart there; otherwise prev is relinked past b.
    /// Example: with SHIELD, SPEEDBOOST, SHIELD and type SHIELD, the head branch drops the first
    /// node and the relink branch drops the third, leaving SPEEDBOOST.
    /// </summary>
    public void RemoveBuff(BaseBuff.BuffType type)
    {
        BaseBuff prev = mBuffs;
        BaseBuff b = mBuffs;
        while (b != null)
        {
            if (b.GetBuffType() == type)
            {
                b.RemoveBuff(this);
                if (prev == b)
                {
                    mBuffs = b.mNext;
                    BuffManager.Instance.ReturnBuff(b);
                    b = prev = mBuffs;
                }
                else
                {
                    prev.mNext = b.mNext;
                    BuffManager.Instance.ReturnBuff(b);
                    b = prev.mNext;
                }
            }
            else
            {
                prev = b;
                b = b.mNext;
            }
        }
    }

    /// <summary>
    /// ATTACK gives SPEEDBOOST for duration 3, DEFEND gives SHIELD for 4, and STAMINA gives STAMINA
    /// for 5, all at strength 1. Any other type adds nothing, but the charge is still cleared.
    /// </summary>
    public void ActivateAbility()
    {
        switch (Bottom.AbilityType)
        {
            case Ability.AbilityType.ATTACK:
                AddBuff(BaseBuff.BuffType.SPEEDBOOST, 1.0f, 3.0f);
                break;
            case Ability.AbilityType.DEFEND:
                AddBuff(BaseBuff.BuffType.SHIELD, 1.0f, 4.0f);
                break;
            case Ability.AbilityType.STAMINA:
                AddBuff(BaseBuff.BuffType.STAMINA, 1.0f, 5.0f);
                break;
            default:
                break;
        }

        mAtrributes.AbilityUsed();
    }

    public void ActivateSpiritAbility()
    {
        mSpiritAbility.Use(this);
        Attributes.SpiritUsed();
    }

    /// <summary>
    /// Repeated calls leave an explosion already in progress unchanged.
    /// </summary>
    public void SetToExploding()
    {
        if (mState != BeyBladeState.ABOUTTOEXPLODE && mState != BeyBladeState.EXPLODING)
        {
            mState = BeyBladeState.ABOUTTOEXPLODE;
        }
    }

    /// <summary>
    /// Acts only from ABOUTTOEXPLODE, so it runs once per explosion. After it, DoUpdate only
    /// follows the pieces.
    /// </summary>
    public void Explode()
    {
        if (mState == BeyBladeState.ABOUTTOEXPLODE && mState != BeyBladeState.EXPLODING)
        {
            mState = BeyBladeState.EXPLODING;
            mExplodeComponent.Explode();
            mMovementComponent.Reset();
            mSpinComponent.Reset();
            mEffectComponent.Destroy();
        }
    }

    public void HandleImpact(Vector3 pos)
    {
        for (BaseBuff b = mBuffs; b != null; b = b.mNext)
        {
            b.HandleImpact(pos);
        }
        this.MoveComponent.HandleImpact();
    }

    public void HandleSpiritImpact(Vector3 pos)
    {
        if (mSpiritAbility != null)
        {
            mSpiritAbility.HandleImpact(pos);
        }
    }

    public bool IsSpiritActive()
    {
        return (mSpiritAbility != null && mSpiritAbility.IsActive());
    }

    public SpiritAbility GetSpiritAbility()
    {
        return mSpiritAbility;
    }

    public void HandleAIScenarioFinished(AIScenario.AIScenarioType type)
    {
        if (mSpiritAbility != null)
        {
            mSpiritAbility.HandleAIScenarioFinished(type);
        }
    }

    /// <summary>
    /// Buffs, charge, spirit and hit points advance only while this blade and the one BladeManager
    /// returns as the other are both ACTIVE, so they freeze once either leaves ACTIVE. A blade
    /// whose hit points reach zero becomes DYING and keeps moving through the next branch on later
    /// calls. INACTIVE and KNOCKED_OUT do nothing.
    /// </summary>
    public void DoUpdate(float dTime)
    {
        if (mState == BeyBladeState.ACTIVE && BladeManager.Instance.GetOtherBlade(this).mState == BeyBladeState.ACTIVE)
        {
            UpdateBuffsAndAttributes(dTime);
        }
        if (mState == BeyBladeState.ACTIVE)
        {
            mSpinComponent.Update(dTime);
            mLeanComponent.Update(dTime);
            mStabilityComponent.Update(dTime);
            mMovementComponent.Update(dTime);
            mEffectComponent.Update(dTime);
            mModelComponent.Update(dTime);
            if (mAtrributes.GetHitPoints() <= 0.0f)
            {
                mState = BeyBladeState.DYING;
            }
        }
        else if (mState == BeyBladeState.DYING || mState == BeyBladeState.ABOUTTOEXPLODE)
        {
            mSpinComponent.Update(dTime);
            mLeanComponent.Update(dTime);
            mStabilityComponent.Update(dTime);
            mMovementComponent.Update(dTime);
            mEffectComponent.Update(dTime);
            mModelComponent.Update(dTime);
        }
        else if (mState == BeyBladeState.EXPLODING)
        {
            // Follows the centre of the scattered pieces, raised to ground height if the centre
            // falls below it, and skips all component updates.
            Vector3 pos = mModelComponent.GetCenterLocationOfPieces();
            pos.y = Mathf.Max(pos.y, ArenaManager.Instance.GetGroundYValueAtLocation(pos));
            transform.position = pos;
            return;
        }
        else if (mState == BeyBladeState.EXHIBIT)
        {
            mSpinComponent.Update(dTime);
        }
    }

    /// <summary>
    /// Both stored positions become pos, so SetInterpolatedPos returns pos for any t until the next
    /// step.
    /// </summary>
    public void SetPosition(Vector3 pos)
    {
        transform.position = pos;
        mCurrentUpdatePosition = pos;
        mLastUpdatePosition = pos;
    }

    /// <summary>
    /// Called before a simulation step. It moves the transform back from any interpolated display
    /// position to the last simulated one and records that as the step's start.
    /// </summary>
    public void StartUpdate()
    {
        transform.position = mCurrentUpdatePosition;
        mLastUpdatePosition = mCurrentUpdatePosition;
    }

    /// <summary>
    /// Called after the step to capture where the simulation moved the transform.
    /// </summary>
    public void EndUpdate()
    {
        mCurrentUpdatePosition = transform.position;
    }

    /// <summary>
    /// t = 0 gives the step's start, t = 1 its end and t = 0.5 the midpoint; Vector3.Lerp clamps t
    /// to the range 0..1.
    /// </summary>
    public void SetInterpolatedPos(float t)
    {
        transform.position = Vector3.Lerp(mLastUpdatePosition, mCurrentUpdatePosition, t);
    }

    /// <summary>
    /// Passing true activates the piece and false hides it.
    /// </summary>
    public void HideTop(bool visible)
    {
        this.ModelComponent.TopPiece.gameObject.SetActive(visible);
    }

    public void HideMiddle(bool visible)
    {
        this.ModelComponent.MiddlePiece.gameObject.SetActive(visible);
    }

    public void HideBottom(bool visible)
    {
        this.ModelComponent.BottomPiece.gameObject.SetActive(visible);
    }

    private void Start()
    {
    }

    /// <summary>
    /// A buff whose Update returns false is removed and pooled using the same head or relink logic
    /// as RemoveBuff. The attributes are then updated with the buffs that remain.
    /// </summary>
    private void UpdateBuffsAndAttributes(float dTime)
    {
        BaseBuff prev = mBuffs;
        BaseBuff b = mBuffs;
        while (b != null)
        {
            if (b.Update(dTime))
            {
                prev = b;
                b = b.mNext;
            }
            else
            {
                b.RemoveBuff(this);
                if (prev == b)
                {
                    mBuffs = b.mNext;
                    BuffManager.Instance.ReturnBuff(b);
                    b = prev = mBuffs;
                }
                else
                {
                    prev.mNext = b.mNext;
                    BuffManager.Instance.ReturnBuff(b);
                    b = prev.mNext;
                }
            }
        }
        mAtrributes.Update(dTime, mBuffs);
    }

    public void OnPreCull()
    {
        mRenderEffectComponent.OnPreCull();
    }

    public void OnPostRender()
    {
        mRenderEffectComponent.OnPostRender();
    }

}
