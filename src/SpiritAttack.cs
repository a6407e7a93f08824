using UnityEngine;

/// <summary>
/// Base of the scripted spirit attacks after WyvernAttack's pattern: the attacker attacks and the
/// rival is open to it; every k_JumpTime the attacker makes one jump (Jump, with mStep counting
/// from 1), and the move ends after mSteps jumps. A blade contact pushes the rival away.
/// </summary>
public abstract class SpiritAttack : BaseAI
{
    /// <summary>
    /// Seconds between two jumps, as in WyvernAttack.
    /// </summary>
    private const float k_JumpTime = 0.02f;

    private readonly int mSteps;
    private readonly float mPushForce;
    private float mJumpETime;

    protected int mStep;

    protected SpiritAttack(int steps, float pushForce)
    {
        mSteps = steps;
        mPushForce = pushForce;
    }

    public override void Start(BeyBlade blade1, BeyBlade blade2)
    {
        base.Start(blade1, blade2);
        SetActionStates(BeyBlade.ActionState.ATTACK, BeyBlade.ActionState.VULNERABLE);
        mJumpETime = 0.0f;
        mStep = 0;
    }

    /// <summary>
    /// As WyvernAttack.Stop: action states cleared, trail and spirit effects removed, the rival's
    /// driving force given back.
    /// </summary>
    public override void Stop(bool earlyStop)
    {
        SetActionStates(BeyBlade.ActionState.NONE, BeyBlade.ActionState.NONE);
        TrailManager.Instance.DestroyEmitter(mBlade1.CenterEmitter);
        KillSpiritEffects(false);
        mBlade2.MoveComponent.OverrideDrivingForce(false, 0f);
    }

    /// <summary>
    /// At most one jump a call; the leftover time is kept so the jump rate does not drift.
    /// </summary>
    public override bool Update(float dTime)
    {
        mJumpETime += dTime;
        if (mJumpETime > k_JumpTime)
        {
            mJumpETime -= k_JumpTime;
            ++mStep;
            Jump();
        }
        return mStep < mSteps;
    }

    /// <summary>
    /// Jump number mStep of the move.
    /// </summary>
    protected abstract void Jump();

    public override bool ProximitySlowMotionActive()
    {
        return false;
    }

    public override void HandleBladeCollision(Vector3 pos)
    {
        Vector3 d = mBlade2.MoveComponent.Position() - pos;
        d.Normalize();
        mBlade2.MoveComponent.AddImpactForce(d * mPushForce, d * mPushForce);
    }

    /// <summary>
    /// One jump: pos.y is the height above the arena floor at (x, z).
    /// </summary>
    protected void JumpTo(Vector3 pos)
    {
        pos.y += ArenaManager.Instance.GetGroundYValueAtLocation(pos);
        mBlade1.MoveComponent.Teleport(pos, Vector3.zero, false);
    }

    /// <summary>
    /// The point at the given angle (degrees, turning like WyvernAttack) and distance around the
    /// arena centre, at height y.
    /// </summary>
    protected static Vector3 AroundCentre(float degrees, float dist, float y)
    {
        Quaternion rot = new Quaternion();
        rot.eulerAngles = new Vector3(0.0f, -degrees, 0.0f);
        Vector3 pos = rot * new Vector3(0.0f, 0.0f, dist);
        pos.y = y;
        return pos;
    }

    /// <summary>
    /// A flat velocity of the given speed from pos toward mBlade2.
    /// </summary>
    protected Vector3 TowardRival(Vector3 pos, float speed)
    {
        Vector3 d = mBlade2.MoveComponent.Position() - pos;
        d.y = 0.0f;
        return d.normalized * speed;
    }

    /// <summary>
    /// Sends a projectile at mBlade2. Only single player or the server spawns it; the message
    /// creates it on every peer.
    /// </summary>
    protected void FireProjectile(Vector3 pos, Vector3 vel, float homing, float gravity, ProjectileManager.EffectId effect, ProjectileManager.EffectId hitEffect)
    {
        if (!NetworkConnectionManager.Instance.IsMultiplayer() || NetworkConnectionManager.Instance.IsServer())
        {
            ProjectileManager.Instance.CreateProjectile(pos, vel, homing, gravity, 0.25f, mBlade2.Id, effect, hitEffect, Vector3.zero);
        }
    }
}
