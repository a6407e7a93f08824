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

    protected BeyBlade mBlade1;
    protected BeyBlade mBlade2;

    /// <summary>
    /// Blade collisions (and projectile hits) counted since Start.
    /// </summary>
    protected int mHits;

    /// <summary>
    /// The aura of the running spirit move. Static because the setup plays it and the attack, a
    /// different behaviour, kills it.
    /// </summary>
    private static Effect s_SpiritEffect;

    private const string k_SpiritEffect = "VFX/Spirits/SpiritAura";

    public BaseAI()
    {
    }

    /// <summary>
    /// Takes the blades and clears the hit count.
    /// </summary>
    public virtual void Start(BeyBlade blade1, BeyBlade blade2)
    {
        mBlade1 = blade1;
        mBlade2 = blade2;
        mHits = 0;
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
    /// Places the blade on the arena floor at pos.
    /// </summary>
    protected static void PlaceAt(BeyBlade blade, Vector3 pos)
    {
        pos.y = ArenaManager.Instance.GetGroundYValueAtLocation(pos);
        blade.MoveComponent.Teleport(pos, Vector3.zero, true);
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
