using UnityEngine;

/// <summary>
/// Position and velocity of a blade in the arena bowl. On the floor the blade rolls down the
/// bowl's slope and, while ACTIVE with a scripted movement, drives in the movement's direction at
/// its driving force times BladeSpeedMultiplier, else loses speed to friction; in the air it
/// falls. The bowl has no rim to leave, so a blade is never knocked out. The position and velocity
/// are network variables: the side that owns the blade sends them and the other side pulls its own
/// simulation towards them.
/// </summary>
public class MoveComponent
{
    /// <summary>
    /// The engine's default gravity.
    /// </summary>
    private const float k_Gravity = 9.81f;
    /// <summary>
    /// Share of its flat speed a blade rolling on the floor loses per second.
    /// </summary>
    private const float k_Friction = 2.0f;
    /// <summary>
    /// Share of the gap between its velocity and the one it drives at that a driving blade closes
    /// per second.
    /// </summary>
    private const float k_Traction = 4.0f;
    /// <summary>
    /// Half the distance over which the floor's slope is measured.
    /// </summary>
    private const float k_SlopeStep = 0.05f;
    /// <summary>
    /// Share of the gap to the other side's value closed per step, as in NetworkVaiableVector3.
    /// </summary>
    private const float k_CorrectionRate = 0.1f;

    private BeyBlade mBlade;
    private bool mIsLocal;

    private Vector3 mPosition;
    private Vector3 mVelocity;
    private bool mOnGround = true;
    private int mBouncedCount = 0;

    private BaseMovement[] mMovements;
    private BaseMovement mMovement = null;
    private bool mOverrideDrivingForce = false;
    private float mDrivingForce = 0.0f;

    private NetworkVaiableVector3 mPositionVariable;
    private NetworkVaiableDir mVelocityVariable;

    /// <summary>
    /// The blade's network variables take ids 2 * Id and 2 * Id + 1, replacing those of an earlier
    /// blade with the same id; the side whose blade it is owns them.
    /// </summary>
    public void Initialize(BeyBlade blade, bool isLocal)
    {
        mBlade = blade;
        mIsLocal = isLocal;
        mPosition = blade.transform.position;

        mMovements = new BaseMovement[(int)BaseMovement.MovementType.NUMTYPES];
        mMovements[(int)BaseMovement.MovementType.CIRCLE] = new CircleMovement();

        mPositionVariable = new NetworkVaiableVector3(k_CorrectionRate);
        mVelocityVariable = new NetworkVaiableDir(k_CorrectionRate);
        RegisterVariable(mPositionVariable, blade.Id * 2);
        RegisterVariable(mVelocityVariable, blade.Id * 2 + 1);
    }

    /// <summary>
    /// Stops the blade where it is and drops its scripted movement, driving force override and
    /// clash count.
    /// </summary>
    public void Reset()
    {
        mVelocity = Vector3.zero;
        mOnGround = true;
        mBouncedCount = 0;
        mMovement = null;
        mOverrideDrivingForce = false;
        mDrivingForce = 0.0f;
    }

    public void Update(float dTime)
    {
        int frame = NetworkConnectionManager.Instance.FrameNumber();
        if (!mIsLocal)
        {
            mPosition = mPositionVariable.GetCorrectedValue(mPosition, frame - 1);
            mVelocity = mVelocityVariable.GetCorrectedValue(mVelocity, frame - 1);
        }

        Vector3 acceleration = Vector3.zero;
        if (mOnGround)
        {
            Vector3 flatVelocity = new Vector3(mVelocity.x, 0.0f, mVelocity.z);
            // Only an ACTIVE blade drives itself; a dying one just rolls.
            if (mMovement != null && mBlade.GetState() == BeyBlade.BeyBladeState.ACTIVE)
            {
                float force = mOverrideDrivingForce ? mDrivingForce : GetDrivingForceSpeedModifier();
                Vector3 drivingVelocity = mMovement.GetDrivingDirection(mPosition) * (force * GameTuningValues.Instance.BladeSpeedMultiplier);
                acceleration = (drivingVelocity - flatVelocity) * k_Traction;
            }
            else
            {
                acceleration = -flatVelocity * k_Friction;
            }
            acceleration += SlopeAcceleration(mPosition);
        }
        else
        {
            acceleration.y = -k_Gravity;
        }

        mVelocity += acceleration * dTime;
        mPosition += mVelocity * dTime;

        float ground = ArenaManager.Instance.GetGroundYValueAtLocation(mPosition);
        if (mOnGround || mPosition.y <= ground)
        {
            mOnGround = true;
            mPosition.y = ground;
            mVelocity.y = 0.0f;
        }

        mPositionVariable.SetValue(mPosition, frame);
        mVelocityVariable.SetValue(mVelocity, frame);

        mBlade.transform.position = mPosition;
    }

    /// <summary>
    /// Throws the blade from pos along dir at BladeSpeedMultiplier units per second, spinning at
    /// spin radians per second.
    /// </summary>
    public void Launch(Vector3 pos, Vector3 dir, float spin)
    {
        mPosition = pos;
        mVelocity = dir * GameTuningValues.Instance.BladeSpeedMultiplier;
        mOnGround = pos.y <= ArenaManager.Instance.GetGroundYValueAtLocation(pos);
        mBouncedCount = 0;
        mBlade.SpinComponent.SetSpin(spin);
        mBlade.SetPosition(mPosition);
    }

    /// <summary>
    /// Puts the blade at pos (on the floor if pos is below it) with the given velocity. With snap
    /// the rendered blade jumps there at once instead of moving there over the step.
    /// </summary>
    public void Teleport(Vector3 pos, Vector3 velocity, bool snap)
    {
        float ground = ArenaManager.Instance.GetGroundYValueAtLocation(pos);
        mOnGround = pos.y <= ground;
        if (mOnGround)
        {
            pos.y = ground;
        }
        mPosition = pos;
        mVelocity = velocity;

        if (snap)
        {
            mBlade.SetPosition(mPosition);
        }
        else
        {
            mBlade.transform.position = mPosition;
        }
    }

    /// <summary>
    /// Moves the blade across the floor to pos's x and z; only the flat position counts.
    /// </summary>
    public void SetPosition(Vector3 pos)
    {
        mPosition.x = pos.x;
        mPosition.z = pos.z;
        if (mOnGround)
        {
            mPosition.y = ArenaManager.Instance.GetGroundYValueAtLocation(mPosition);
        }
        mBlade.transform.position = mPosition;
    }

    /// <summary>
    /// A push at the blade's rim, of the blade's radius times its speed into the clash: it changes
    /// the velocity by twice force / CollisionRadius, so a blade that hits head on at a speed leaves
    /// at that speed. The torque turns the blade aside by torque / CollisionRadius: every blade
    /// spins the same way, so it is always deflected to the same side.
    /// </summary>
    public void AddImpactForce(Vector3 force, Vector3 torque)
    {
        Vector3 push = (2.0f * force + Vector3.Cross(torque, Vector3.up)) / mBlade.Attributes.CollisionRadius;
        mVelocity.x += push.x;
        mVelocity.z += push.z;
    }

    /// <summary>
    /// Counts the blade's clashes.
    /// </summary>
    public void HandleImpact()
    {
        mBouncedCount++;
    }

    public Vector3 Position()
    {
        return mPosition;
    }

    public Vector3 GetVelocity()
    {
        return mVelocity;
    }

    /// <summary>
    /// The flat velocity, the direction effects on the blade's front face.
    /// </summary>
    public Vector3 GetEffectVelocity()
    {
        return new Vector3(mVelocity.x, 0.0f, mVelocity.z);
    }

    public bool IsOnGround()
    {
        return mOnGround;
    }

    /// <summary>
    /// Clashes since the launch.
    /// </summary>
    public int BouncedCount()
    {
        return mBouncedCount;
    }

    /// <summary>
    /// The blade's driving force: its agility, scaled down as the spin runs out, and never under
    /// BladeSpeedMinimum. The blade drives at this times BladeSpeedMultiplier units per second.
    /// </summary>
    public float GetDrivingForceSpeedModifier()
    {
        return Mathf.Max(GameTuningValues.Instance.BladeSpeedMinimum, mBlade.Attributes.Agility * mBlade.SpinComponent.GetSpinFraction());
    }

    /// <summary>
    /// While on, force replaces the blade's own driving force.
    /// </summary>
    public void OverrideDrivingForce(bool overrideForce, float force)
    {
        mOverrideDrivingForce = overrideForce;
        mDrivingForce = force;
    }

    /// <summary>
    /// Switches to the blade's movement of this type and returns it; NUMTYPES switches scripted
    /// movement off and returns null.
    /// </summary>
    public BaseMovement SetMovmement(BaseMovement.MovementType type)
    {
        mMovement = type == BaseMovement.MovementType.NUMTYPES ? null : mMovements[(int)type];
        return mMovement;
    }

    /// <summary>
    /// Gravity along the floor: the slope is measured k_SlopeStep either side of pos.
    /// </summary>
    private Vector3 SlopeAcceleration(Vector3 pos)
    {
        ArenaManager arena = ArenaManager.Instance;
        Vector3 dx = new Vector3(k_SlopeStep, 0.0f, 0.0f);
        Vector3 dz = new Vector3(0.0f, 0.0f, k_SlopeStep);
        float slopeX = (arena.GetGroundYValueAtLocation(pos + dx) - arena.GetGroundYValueAtLocation(pos - dx)) / (2.0f * k_SlopeStep);
        float slopeZ = (arena.GetGroundYValueAtLocation(pos + dz) - arena.GetGroundYValueAtLocation(pos - dz)) / (2.0f * k_SlopeStep);
        return new Vector3(-slopeX, 0.0f, -slopeZ) * k_Gravity;
    }

    private void RegisterVariable(NetworkVariableBase variable, int id)
    {
        NetworkVariableBase old = NetworkVariableManager.Instance.GetVariable(id);
        if (old != null)
        {
            NetworkVariableManager.Instance.UnregisterNetworkVariable(old);
        }
        NetworkVariableManager.Instance.RegisterNetworkVariable(variable, id, mIsLocal);
    }
}
