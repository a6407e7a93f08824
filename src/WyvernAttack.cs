/*
 * Scripted attack that teleports blade1 step by step around the world origin, firing projectiles
 * and pushing blade2 on contact. Start marks the attacker and victim roles. Update advances at
 * most one fixed step per call and returns false when it is done. Stop clears the roles, the
 * trail, the spirit effects and blade2's driving-force override.
 */
using UnityEngine;

public class WyvernAttack : BaseAI
{
    private bool mAttackExecuted = false;
    private float mETime;

    /// <summary>
    /// With mDuration 4, each step adds 2.3 degrees and takes 0.01 off mDist. Reaching mHitRotation
    /// (460) takes about 200 steps, with mDist going from 5 to 3, and mEndRotation (660) takes
    /// about 87 more.
    /// </summary>
    private float mJumpTime = 0.02f;
    private float mDist = 5.0f;
    private float mHitRotation = 200f * 2.3f;
    private float mEndRotation = 200f * 3.3f;
    private float mDuration = 4.0f;

    private int mState;

    private float mRotation;

    private float mFireProjectileDegrees;
    private float mFireProjectileDegreeStep = 60.0f;

    private bool mTrailKilled;

    public WyvernAttack()
        : base()
    {
    }

    public override bool IsCombatAI()
    {
        return true;
    }

    public override void Start(BeyBlade blade1, BeyBlade blade2)
    {
        mAttackExecuted = false;
        mBlade1 = blade1;
        mBlade1.ActiveActionState = BeyBlade.ActionState.ATTACK;

        mBlade2 = blade2;
        mBlade2.ActiveActionState = BeyBlade.ActionState.VULNERABLE;
        Vector3 pos = mBlade2.MoveComponent.Position();

        mTrailKilled = false;
        mETime = 0.0f;
        mRotation = 0.0f;
        mDist = 5.0f;
        mState = 0;
        // The first shot is at 30 degrees and then one every 60, giving eight shots (30 through
        // 450) during phase 0.
        mFireProjectileDegrees = mFireProjectileDegreeStep * 0.5f;
    }

    public override void Stop(bool earlyStop)
    {
        mBlade1.ActiveActionState = BeyBlade.ActionState.NONE;
        mBlade2.ActiveActionState = BeyBlade.ActionState.NONE;

        if (!mTrailKilled)
        {
            TrailManager.Instance.DestroyEmitter(mBlade1.CenterEmitter);
            mTrailKilled = true;
        }
        KillSpiritEffects(false);

        mBlade2.MoveComponent.OverrideDrivingForce(false, 0f);

        mBlade1 = null;
        mBlade2 = null;
    }

    public override bool Update(float dTime)
    {
        mETime += dTime;
        if (mState == 0)
        {
            // Subtracting mJumpTime keeps the leftover time, so a long frame is caught up over
            // later calls rather than all at once.
            if (mETime > mJumpTime)
            {
                float steps = mDuration / mJumpTime;
                float deltaRot = mHitRotation / steps;
                float deltaDist = 2.0f / steps;

                mRotation += deltaRot;
                mDist -= deltaDist;

                Quaternion rot = new Quaternion();
                rot.eulerAngles = new Vector3(0.0f, -mRotation, 0.0f);
                // The radius is mDist plus a sine wobble of amplitude 1.5 that depends on how far
                // mDist has shrunk. Rotating (0, 0, r) about Y places blade1 on that circle, and
                // it is then set to ground height.
                Vector3 pos = rot * new Vector3(0f, 0f, mDist + Mathf.Sin(Mathf.PI + (5f-mDist)*8f) * 1.5f);
                pos.y = ArenaManager.Instance.GetGroundYValueAtLocation(pos);

                mBlade1.MoveComponent.Teleport(pos, Vector3.zero, false);

                mETime -= mJumpTime;

                if (mRotation >= mFireProjectileDegrees)
                {
                    mFireProjectileDegrees += mFireProjectileDegreeStep;
                    FireProjectile(pos); 
                }

                // mTrailKilled stops Stop from destroying the trail a second time.
                if (mRotation >= mHitRotation)
                {
                    mState = 1;

                    if (!mTrailKilled)
                    {
                        TrailManager.Instance.DestroyEmitter(mBlade1.CenterEmitter);
                        mTrailKilled = true;
                    }
                }
            }
        }
        else if (mState == 1)
        {
            // Phase 1 repeats the same motion without projectiles until mEndRotation.
            if (mETime > mJumpTime)
            {
                float steps = mDuration / mJumpTime;
                float deltaRot = mHitRotation / steps;
                float deltaDist = 2.0f / steps;

                mRotation += deltaRot;
                mDist -= deltaDist;

                Quaternion rot = new Quaternion();
                rot.eulerAngles = new Vector3(0.0f, -mRotation, 0.0f);
                Vector3 pos = rot * new Vector3(0f, 0f, mDist + Mathf.Sin(Mathf.PI + (5f-mDist) * 8f) * 1.5f);
                pos.y = ArenaManager.Instance.GetGroundYValueAtLocation(pos);

                mBlade1.MoveComponent.Teleport(pos, Vector3.zero, false);

                mETime -= mJumpTime;

                if (mRotation >= mEndRotation)
                {
                    mState = 2;
                }
            }
        }

        return (mState < 2);
    }

    public override bool ProximitySlowMotionActive()
    {
        return false;
    }

    void FireProjectile(Vector3 pos)
    {
        if (!NetworkConnectionManager.Instance.IsMultiplayer() || NetworkConnectionManager.Instance.IsServer())
        {
            // This vector is perpendicular to pos in the horizontal plane, so shots leave along
            // the orbit's tangent, with a length of 0.75 times the radius.
            Vector3 dir = new Vector3(pos.z * -0.75f, 0f, pos.x * 0.75f);
            Vector3 offset = pos + dir * 0.025f;
            ProjectileManager.Instance.CreateProjectile(offset, dir, 0.06f, 0.0f, 0.25f, mBlade2.Id, ProjectileManager.EffectId.SoundShout, ProjectileManager.EffectId.BlueExplode, Vector3.zero);
        }
    }

    public override void HandleBladeCollision(Vector3 pos)
    {
        // Pushes along the unit vector from the contact point to blade2; if the two points
        // coincide, Normalize yields zero.
        Vector3 d = mBlade2.MoveComponent.Position() - pos;
        d.Normalize();
        mBlade2.MoveComponent.AddImpactForce(d * 1f, d * 1f);
    }
}
