using UnityEngine;

/// <summary>
/// Base of every scripted battle behaviour. AIBrain keeps one instance of each and AIScenario runs
/// them: Start takes the two blades, Update returns false once the behaviour is done, and Stop ends
/// it (earlyStop when its scenario is cut off or replaced).
/// </summary>
public class BaseAI
{
    /// <summary>
    /// In the order AIBrain.Initialize fills its table; NUMTYPES also marks an absent phase.
    /// </summary>
    public enum AIType
    {
        LAUNCH,
        WANDER,
        DUELATTACK,
        DUELATTACKCLASH,
        ATTACKDEFENDER,
        ATTACKEVADER,
        ATTACKVULNERABLE,
        SETUPATTACKATTACK,
        SETUPATTACKDEFENDER,
        SETUPATTACKEVADER,
        SETUPATTACKVULNERABLE,
        SETUPCHARGEATTACK,
        SETUPINSTANTCENTERCHARGE,
        KERBEUSSETUP,
        RAGNARUKSETUP,
        VALKYRIESETUP,
        SPRIGGANSETUP,
        DEATHSCYTHERSETUP,
        WYVERNSETUP,
        HORUSOODSETUP,
        NEPTUNESETUP,
        ODINSETUP,
        UNICORNSETUP,
        CIRCLEATTACKCLASH,
        CHARGEATTACK,
        GRAPPLE,
        TRIPLEIMAGE,
        KERBEUSATTACK,
        RAGNARUKATTACK,
        VALKYRIEATTACK,
        SPRIGGANATTACK,
        DEATHSCYTHERATTACK,
        WYVERNATTACK,
        HORUSOODATTACK,
        NEPTUNEATTACK,
        ODINATTACK,
        UNICORNATTACK,
        VICTORYDANCE,
        BLADEBURST,
        NUMTYPES
    }

    /// <summary>
    /// Seconds between two jumps of a scripted spirit move, as in WyvernAttack.
    /// </summary>
    private const float k_JumpTime = 0.02f;

    protected BeyBlade mBlade1;
    protected BeyBlade mBlade2;

    /// <summary>
    /// Blade collisions (and projectile hits) counted since Start.
    /// </summary>
    protected int mHits;

    private float mJumpETime;

    /// <summary>
    /// The aura of the running spirit move. Static because the setup plays it and the attack, a
    /// different behaviour, kills it.
    /// </summary>
    private static Effect s_SpiritEffect;

    private const string k_SpiritEffect = "VFX/Spirits/SpiritAura";

    public BaseAI()
    {
    }

    public virtual void Start(BeyBlade blade1, BeyBlade blade2)
    {
        TakeBlades(blade1, blade2);
    }

    /// <summary>
    /// Returns false once the behaviour is done. By default it runs until its scenario's time ends.
    /// </summary>
    public virtual bool Update(float dTime)
    {
        return true;
    }

    public virtual void Stop(bool earlyStop)
    {
    }

    public virtual bool IsCombatAI()
    {
        return false;
    }

    public virtual void HandleBladeCollision(Vector3 pos)
    {
        ++mHits;
    }

    public virtual bool ProximitySlowMotionActive()
    {
        return true;
    }

    /// <summary>
    /// Takes the blades and clears the hit count and jump time.
    /// </summary>
    protected void TakeBlades(BeyBlade blade1, BeyBlade blade2)
    {
        mBlade1 = blade1;
        mBlade2 = blade2;
        mHits = 0;
        mJumpETime = 0.0f;
    }

    /// <summary>
    /// Puts the blade on a circle of the given radius around target; radius 0 drives it straight
    /// at the target. The returned movement can be re-aimed every Update.
    /// </summary>
    protected CircleMovement Circle(BeyBlade blade, Vector3 target, float radius)
    {
        CircleMovement circle = (CircleMovement)blade.MoveComponent.SetMovmement(BaseMovement.MovementType.CIRCLE);
        circle.SetTargetPos(target);
        circle.SetRadius(radius);
        return circle;
    }

    protected void SetActionStates(BeyBlade.ActionState state1, BeyBlade.ActionState state2)
    {
        mBlade1.ActiveActionState = state1;
        mBlade2.ActiveActionState = state2;
    }

    /// <summary>
    /// The point at distance dist from the arena centre on the side of from facing away from
    /// other, where a blade backs off to before a charge.
    /// </summary>
    protected static Vector3 BackOffPoint(BeyBlade from, BeyBlade other, float dist)
    {
        Vector3 dir = from.MoveComponent.Position() - other.MoveComponent.Position();
        dir.y = 0.0f;
        return dir.normalized * dist;
    }

    /// <summary>
    /// True once per k_JumpTime passed; the leftover time is kept so the jump rate does not drift.
    /// </summary>
    protected bool NextJump(float dTime)
    {
        mJumpETime += dTime;
        if (mJumpETime > k_JumpTime)
        {
            mJumpETime -= k_JumpTime;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Places the blade on the arena floor at pos.
    /// </summary>
    protected static void PlaceAt(BeyBlade blade, Vector3 pos)
    {
        pos.y = ArenaManager.Instance.GetGroundYValueAtLocation(pos);
        blade.MoveComponent.Teleport(pos, Vector3.zero, true);
    }

    /// <summary>
    /// One jump of a scripted move: pos.y is the height above the arena floor at (x, z).
    /// </summary>
    protected void JumpTo(BeyBlade blade, Vector3 pos)
    {
        pos.y += ArenaManager.Instance.GetGroundYValueAtLocation(pos);
        blade.MoveComponent.Teleport(pos, Vector3.zero, false);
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

    /// <summary>
    /// Pushes blade away from a hit at pos.
    /// </summary>
    protected static void PushAway(BeyBlade blade, Vector3 pos, float strength)
    {
        Vector3 d = blade.MoveComponent.Position() - pos;
        d.Normalize();
        blade.MoveComponent.AddImpactForce(d * strength, d * strength);
    }

    /// <summary>
    /// The setup every spirit move shares with WyvernSetup: the attacker is placed at attackerPos
    /// and glows with a trail, the rival is pinned circling the arena centre, and the camera looks
    /// from the attacker at the rival.
    /// </summary>
    protected void StartSpiritSetup(BeyBlade blade1, BeyBlade blade2, Vector3 attackerPos, Color trailStart, Color trailEnd)
    {
        TakeBlades(blade1, blade2);

        PlaceAt(blade1, attackerPos);
        blade1.MoveComponent.SetMovmement(BaseMovement.MovementType.NUMTYPES);
        blade1.ModelComponent.SetMaterialBrightness(3.0f, 2.0f);

        PlaceAt(blade2, Vector3.zero);

        PlaySpiritEffects();

        TrailManager.Instance.CreateEmitter(blade1.CenterEmitter, new Vector3(0f, -0.1f, 0f), 0.4f, 1f, true, trailStart, trailEnd);

        Circle(blade2, Vector3.zero, 0.025f);
        blade2.MoveComponent.OverrideDrivingForce(true, 2.5f);
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, blade1.transform, blade2.transform, 0f,
                new Vector3(2f, 0.75f, 0f), new Vector3(3f, 0.75f, 0f));

        FinishSpiritAnim();
    }

    /// <summary>
    /// Start of every spirit attack: the attacker attacks, the rival is open to it.
    /// </summary>
    protected void StartSpiritAttack(BeyBlade blade1, BeyBlade blade2)
    {
        TakeBlades(blade1, blade2);
        SetActionStates(BeyBlade.ActionState.ATTACK, BeyBlade.ActionState.VULNERABLE);
    }

    /// <summary>
    /// End of every spirit attack, as WyvernAttack.Stop: action states cleared, trail and spirit
    /// effects removed, the rival's driving force given back.
    /// </summary>
    protected void StopSpiritAttack()
    {
        SetActionStates(BeyBlade.ActionState.NONE, BeyBlade.ActionState.NONE);
        TrailManager.Instance.DestroyEmitter(mBlade1.CenterEmitter);
        KillSpiritEffects(false);
        mBlade2.MoveComponent.OverrideDrivingForce(false, 0f);
    }

    /// <summary>
    /// Plays the spirit aura round the attacker for the length of the move.
    /// </summary>
    protected void PlaySpiritEffects()
    {
        s_SpiritEffect = mBlade1.EffectComponent.AddEffect(k_SpiritEffect, false);
    }

    /// <summary>
    /// Ends the spirit overlay that SpiritAbility.Use put up (and the slow motion it holds), so the
    /// attack plays at full speed.
    /// </summary>
    protected void FinishSpiritAnim()
    {
        mBlade1.GetSpiritAbility().TriggerAttack();
    }

    /// <summary>
    /// Stops the spirit aura (at once when immediate) and gives the camera back to the battle.
    /// </summary>
    protected void KillSpiritEffects(bool immediate)
    {
        if (s_SpiritEffect != null)
        {
            s_SpiritEffect.Stop(immediate);
            s_SpiritEffect = null;
        }
        CameraManager.Instance.SetToBattleDefault();
    }
}
