/*
 * Unit tests for the battle rules, each run against a fresh battle built by the constructor. The
 * constructor resets the player loop, creates the tuning values, initializes the managers, then
 * builds two blades from configurations 1001 and 1003. It registers them as the local and remote
 * blade and leaves them ACTIVE at full health, six units apart. Step advances the simulation by
 * fixed k_Step ticks, and Clash places the blades head on and runs only the collider. The tests
 * then drive the blades through movement, damage messages, buffs and clashes, and read back
 * positions, hit points and stats.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules a battle rests on: movement and spin, clash damage, knock-out and burst, the stats
/// of a configuration, buffs on the blade's stats and the spirit move.
/// </summary>
public class BladeTests
{
    /// <summary>
    /// Fixed time per simulated tick; at 0.02 seconds, Step(50) is one second of play and
    /// Step(1500) is thirty.
    /// </summary>
    private const float k_Step = 0.02f;

    /// <summary>
    /// The two blades built by the constructor; xUnit makes a new instance for each test, so no
    /// test sees another's blades.
    /// </summary>
    private BeyBlade mLocal;
    private BeyBlade mRemote;

    /// <summary>
    /// Starts the managers a battle needs, as Main.Start does, and puts two blades built from
    /// configurations 1001 and 1003 in the arena, ACTIVE and apart.
    /// </summary>
    public BladeTests()
    {
        PlayerLoop.Reset();
        // GameTuningValues is created, and the loop stepped once, before any manager is
        // initialized; tests later read and change its values through GameTuningValues.Instance.
        new GameObject("GameTuningValues").AddComponent<GameTuningValues>();
        PlayerLoop.Step();
        TimingManager.Instance.Initialize();
        NetworkConnectionManager.Instance.Initialize();
        CameraManager.Instance.Initialize();
        UIManager.Instance.Initialize();
        ArenaManager.Instance.Initialize();
        BladeManager.Instance.Initialize();
        TrailManager.Instance.Initialize();
        BladeCollider.Instance.Initialize();
        BuffManager.Instance.Initialize();
        AIBrain.Instance.Initialize();

        // Ids 0 and 1, with every part at level 1.
        mLocal = CreateBlade(0, 1001, 1);
        mRemote = CreateBlade(1, 1003, 1);
        BladeManager.Instance.SetLocalBlade(mLocal);
        BladeManager.Instance.SetRemoteBlade(mRemote);
        foreach (BeyBlade blade in new BeyBlade[] { mLocal, mRemote })
        {
            // Reset comes first, so each test starts ACTIVE at the health cap whatever Reset
            // leaves behind.
            blade.Reset();
            blade.SetState(BeyBlade.BeyBladeState.ACTIVE);
            blade.Attributes.SetHitPoints(BladeAttributes.k_healthCap);
        }
        // Both blades start at rest, six units apart on the x axis, so they cannot collide until a
        // test moves them.
        mLocal.MoveComponent.Teleport(new Vector3(-3.0f, 0.0f, 0.0f), Vector3.zero, true);
        mRemote.MoveComponent.Teleport(new Vector3(3.0f, 0.0f, 0.0f), Vector3.zero, true);
    }

    /// <summary>
    /// Looks up the configuration by id and builds a blade from its top, middle and bottom part
    /// ids, with all three parts at the same level.
    /// </summary>
    private static BeyBlade CreateBlade(int id, int configurationId, int level)
    {
        BladeConfiguration configuration = BladeManager.Instance.GetBladeConfiguration(configurationId);
        return BladeManager.Instance.CreateBeyBlade(id, true, new BladeDescription(configuration.GetTopPartId(),
            configuration.GetMiddlePartId(), configuration.GetBottomPartId(), level, level, level));
    }

    /// <summary>
    /// One simulation step of the blades, as Main.Update runs it.
    /// </summary>
    private static void Step(int steps)
    {
        // Each tick runs the AI before the blades move and the collider after them, between
        // StartUpdate and EndUpdate, all with the same k_Step.
        for (int i = 0; i < steps; i++)
        {
            BladeManager.Instance.StartUpdate();
            AIBrain.Instance.Update(k_Step);
            BladeManager.Instance.Update(k_Step);
            BladeCollider.Instance.Update(k_Step);
            BladeManager.Instance.EndUpdate();
        }
    }

    /// <summary>
    /// The blades meet head on and, after the collider's cooldown, clash once.
    /// </summary>
    private void Clash()
    {
        // The blades are 0.8 apart and closing at 4 units a second. Only the collider is updated,
        // with a whole second as its delta, so the clash is resolved at these positions without
        // the blades moving first.
        mLocal.MoveComponent.Teleport(new Vector3(-0.4f, 0.0f, 0.0f), new Vector3(2.0f, 0.0f, 0.0f), true);
        mRemote.MoveComponent.Teleport(new Vector3(0.4f, 0.0f, 0.0f), new Vector3(-2.0f, 0.0f, 0.0f), true);
        BladeCollider.Instance.Update(1.0f);
    }

    [Fact]
    public void LaunchedBladeLandsRollsInTheBowlAndLosesSpin()
    {
        // The remote blade is taken out so nothing collides with the launched one.
        mRemote.SetState(BeyBlade.BeyBladeState.INACTIVE);
        Vector3 launchPos = new Vector3(0.0f, 3.0f, -5.0f);
        // The direction is normalized before the launch; the blade starts at full spin.
        mLocal.MoveComponent.Launch(launchPos, new Vector3(0.6f, -0.5f, 0.6f).normalized, SpinComponent.k_FullSpin);

        // One simulated second after the launch.
        Step(50);
        Vector3 pos = mLocal.MoveComponent.Position();
        Assert.True(mLocal.MoveComponent.IsOnGround());
        // On the ground means at the arena's ground height under the blade, and the transform
        // follows the move component's position.
        Assert.Equal(ArenaManager.Instance.GetGroundYValueAtLocation(pos), pos.y, 4);
        Assert.Equal(pos, mLocal.transform.position);
        Assert.True((pos - launchPos).magnitude > 1.0f);
        float spin = mLocal.SpinComponent.GetSpin();
        Assert.True(spin < SpinComponent.k_FullSpin);

        // Without a scripted movement the blade rolls down into the bowl and comes to rest.
        Step(1500);
        Assert.True(mLocal.MoveComponent.Position().magnitude < 0.5f);
        Assert.True(mLocal.MoveComponent.GetVelocity().magnitude < 0.1f);
        Assert.True(mLocal.SpinComponent.GetSpin() < spin);
    }

    [Fact]
    public void CircleMovementDrivesTheBladeOntoItsCircle()
    {
        // The movement object returned for the CIRCLE type is cast so its target and radius can be
        // set.
        CircleMovement circle = (CircleMovement)mLocal.MoveComponent.SetMovmement(BaseMovement.MovementType.CIRCLE);
        circle.SetTargetPos(Vector3.zero);
        circle.SetRadius(3.0f);
        mRemote.SetState(BeyBlade.BeyBladeState.INACTIVE);

        // Ten simulated seconds; the range allows half a unit inside and one unit outside the
        // radius of 3.
        Step(500);
        Vector3 pos = mLocal.MoveComponent.Position();
        Assert.InRange(new Vector2(pos.x, pos.z).magnitude, 2.5f, 4.0f);
        Assert.True(mLocal.MoveComponent.GetVelocity().magnitude > GameTuningValues.Instance.BladeSpeedMultiplier * 0.5f);

        // A dying blade no longer drives itself.
        mLocal.SetState(BeyBlade.BeyBladeState.DYING);
        // Twenty more seconds for the dying blade to slow below 0.1.
        Step(1000);
        Assert.True(mLocal.MoveComponent.GetVelocity().magnitude < 0.1f);
    }

    [Fact]
    public void ClashingBladesTakeTheDamageOfTheirActionStates()
    {
        // With no variance, CalculateDamage returns exactly what the clash applies, so the hit
        // points can be compared to five decimals.
        GameTuningValues.Instance.DamageVariance = 0.0f;
        GameTuningValues.Instance.SpiritDamageVariance = 0.0f;
        float hp = BladeAttributes.k_healthCap;
        float full, fullSpirit, partial, partialSpirit;

        // An attack on a vulnerable blade: a Full hit on it, a Partial one back on the attacker.
        mLocal.ActiveActionState = BeyBlade.ActionState.ATTACK;
        mRemote.ActiveActionState = BeyBlade.ActionState.VULNERABLE;
        // Here the first blade is the attacker and the second the one hit; the Partial call, made
        // the other way round, gives the damage the attacker takes back.
        EncounterComponent.CalculateDamage(mLocal, mRemote, EncounterComponent.DamageType.Full, out full, out fullSpirit);
        EncounterComponent.CalculateDamage(mRemote, mLocal, EncounterComponent.DamageType.Partial, out partial, out partialSpirit);
        Assert.True(full > 0.0f && partial > 0.0f && fullSpirit > 0.0f);
        Clash();
        Assert.Equal(hp - full, mRemote.Attributes.GetHitPoints(), 5);
        Assert.Equal(fullSpirit, mRemote.Attributes.GetSpiritDamage(), 5);
        Assert.Equal(hp - partial, mLocal.Attributes.GetHitPoints(), 5);
        Assert.Equal(partialSpirit, mLocal.Attributes.GetSpiritDamage(), 5);

        // An attack on a defender: only the attacker is hurt, by its own Full hit.
        mRemote.Attributes.SetHitPoints(hp);
        mLocal.Attributes.SetHitPoints(hp);
        mLocal.ActiveActionState = BeyBlade.ActionState.DEFEND;
        mRemote.ActiveActionState = BeyBlade.ActionState.ATTACK;
        // Both arguments are the remote blade, since the attacker takes its own Full damage.
        EncounterComponent.CalculateDamage(mRemote, mRemote, EncounterComponent.DamageType.Full, out full, out fullSpirit);
        Clash();
        Assert.Equal(hp - full, mRemote.Attributes.GetHitPoints(), 5);
        Assert.Equal(hp, mLocal.Attributes.GetHitPoints(), 5);

        // The clash sends the blades back the way they came.
        Assert.True(mLocal.MoveComponent.GetVelocity().x < 0.0f && mRemote.MoveComponent.GetVelocity().x > 0.0f);
    }

    [Fact]
    public void BladeIsDyingWhenKnockedOutOrBurst()
    {
        // The messages are sent locally and handled on the next Step. They differ only in their
        // sixth argument, 0.0 then 1.5, and only the second leaves the local blade DYING and the
        // remote one dying and exploding.
        NetworkMessageManager.Instance.SendMessage(NetworkMessageIds.BLADE_DAMAGE_MESSAGE_ID,
            new BladeDamageMessage(mLocal.Id, 0.5f, 0.0f, mRemote.Id, 0.0f, 0.0f, Vector3.zero), true);
        Step(1);
        Assert.False(mLocal.IsDying);

        NetworkMessageManager.Instance.SendMessage(NetworkMessageIds.BLADE_DAMAGE_MESSAGE_ID,
            new BladeDamageMessage(mLocal.Id, 0.5f, 0.0f, mRemote.Id, 0.0f, 1.5f, Vector3.zero), true);
        Step(1);
        Assert.Equal(BeyBlade.BeyBladeState.DYING, mLocal.GetState());
        Assert.True(mRemote.IsDying && mRemote.IsExploding);
    }

    [Fact]
    public void FailedLaunchBurstsOnTheThirdClash()
    {
        // Each clash is followed by one Step before the next; the remote blade comes out of all
        // three clashes still not dying.
        mLocal.AddBuff(BaseBuff.BuffType.LAUNCHFAIL, 1.0f, 1.0f);
        for (int i = 0; i < 2; i++)
        {
            Clash();
            Step(1);
        }
        Assert.False(mLocal.IsDying);
        Clash();
        Step(1);
        Assert.True(mLocal.IsExploding);
        Assert.False(mRemote.IsDying);
    }

    [Fact]
    public void ConfigurationPartsAndLevelsGiveTheStatsShown()
    {
        BladeConfiguration configuration = BladeManager.Instance.GetBladeConfiguration(1001);
        BladeManager.BladeStats stats = new BladeManager.BladeStats();
        // The stats are set from the configuration's Layer, Disk and Driver; GetAttack then takes
        // the three parts' levels in that order.
        stats.SetStats(configuration.Layer, configuration.Disk, configuration.Driver);

        // Storm (attack 7), Ring (3) and Rush (5) at levels 5, 3 and 2.
        float attack = 0.7f * PlayerSaveDataManager.GetLevelBonus(5) + 0.3f * PlayerSaveDataManager.GetLevelBonus(3)
            + 0.5f * PlayerSaveDataManager.GetLevelBonus(2);
        // Each part's attack value counts in tenths, 7 as 0.7, scaled by the level bonus of that
        // part's own level.
        Assert.Equal(attack, stats.GetAttack(5, 3, 2), 5);

        BladeDescription description = new BladeDescription(configuration.GetTopPartId(), configuration.GetMiddlePartId(),
            configuration.GetBottomPartId(), 5, 3, 2);
        // A third blade, id 2, whose base attributes must match the stats computed above and whose
        // bottom part carries the ATTACK ability.
        BeyBlade blade = BladeManager.Instance.CreateBeyBlade(2, true, description);
        Assert.Equal(attack, blade.Attributes.Attack.GetBaseValue(), 5);
        Assert.Equal(stats.GetDefense(5, 3, 2), blade.Attributes.Defense.GetBaseValue(), 5);
        Assert.Equal(stats.GetStamina(5, 3, 2), blade.Attributes.Stamina.GetBaseValue(), 5);
        Assert.Equal(Ability.AbilityType.ATTACK, blade.Bottom.AbilityType);
    }

    [Fact]
    public void BuffsRaiseStatsUntilTheyExpire()
    {
        // Base values are read before any buff is added, so later values are compared against
        // them.
        float attack = mLocal.Attributes.Attack.GetBaseValue();
        float agility = mLocal.Attributes.Agility.GetBaseValue();
        // Attack adds up the buffs' control values, agility takes the smallest of them.
        mLocal.AddBuff(BaseBuff.BuffType.LAUNCH, 0.5f, 1.0f);
        mLocal.AddBuff(BaseBuff.BuffType.LAUNCH, 0.1f, 2.0f);
        // With both buffs attack is 1.3 times its base.
        Assert.Equal(attack * 1.3f, (float)mLocal.Attributes.Attack, 5);
        Assert.Equal(agility + 0.5f, (float)mLocal.Attributes.Agility, 5);

        // After 60 steps, 1.2 seconds, only the 0.1 buff is still counted and attack is 1.05 times
        // its base. After 60 more, 2.4 seconds in all, attack and agility are back at their base
        // values.
        Step(60);
        Assert.Equal(attack * 1.05f, (float)mLocal.Attributes.Attack, 5);
        Step(60);
        Assert.Equal(attack, (float)mLocal.Attributes.Attack, 5);
        Assert.Equal(agility, (float)mLocal.Attributes.Agility, 5);
    }

    [Fact]
    public void ASplineInitializedAgainFollowsOnlyItsNewKnots()
    {
        Vector2[] knots = { new Vector2(0f, 0f), new Vector2(2f, 2f), new Vector2(4f, 0f) };
        BezierSpline fresh = new GameObject("Fresh").AddComponent<BezierSpline>();
        // The second spline is first initialized with two different knots, then with the same
        // knots as the first. Equal length and an equal midpoint show that nothing of its first
        // knots remains.
        fresh.Initialize(knots, new Vector2(0f, 1f));
        BezierSpline again = new GameObject("Again").AddComponent<BezierSpline>();
        again.Initialize(new[] { new Vector2(0f, 0f), new Vector2(-3f, 1f) }, new Vector2(-1f, 0f));
        again.Initialize(knots, new Vector2(0f, 1f));

        Assert.Equal(fresh.GetDistance(), again.GetDistance(), 4);
        Vector2 half = again.GetPointAtTime(0.5f);
        Assert.Equal(fresh.GetPointAtTime(0.5f).x, half.x, 3);
        Assert.Equal(fresh.GetPointAtTime(0.5f).y, half.y, 3);
    }

    [Fact]
    public void TheSpiritMinigamesDotTurnsItsSpeedInDegreesEachSecond()
    {
        SpiritMiniGame game = new GameObject("SpiritMiniGame").AddComponent<SpiritMiniGame>();
        // The dot and the four areas are assigned as Images before the loop runs.
        game.Dot = new GameObject("Dot").AddComponent<Image>();
        game.Area1 = new GameObject("Area1").AddComponent<Image>();
        game.Area2 = new GameObject("Area2").AddComponent<Image>();
        game.Area3 = new GameObject("Area3").AddComponent<Image>();
        game.Area4 = new GameObject("Area4").AddComponent<Image>();

        // Half a second at the starting speed of 200 degrees a second, clockwise.
        for (int frame = 0; frame < 30; frame++) PlayerLoop.Step();
        // Thirty frames make half a second, so at 200 degrees a second the dot turns 100 degrees
        // clockwise. localEulerAngles reads this as 260, which Mathf.DeltaAngle from 0 turns back
        // into -100.
        Assert.Equal(-100f, Mathf.DeltaAngle(0f, game.Dot.rectTransform.localEulerAngles.z), 1);
    }

    [Fact]
    public void ATimeChangeWithNoTransitionTakesItsMultiplierAtOnce()
    {
        // A new TimingManager, not the shared Instance. After a single update with a transition
        // time of zero, the multiplier must equal 0.5 exactly.
        TimingManager timing = new TimingManager();
        timing.ModifyTime(0.5f, 0.0f);
        timing.Update(k_Step);
        Assert.Equal(0.5f, timing.GetMultiplier());
    }

    [Fact]
    public void APartsColoursAreThoseOfTheVariantChosenByItsId()
    {
        // Two variants with ids 2 and -1 are added to the part's object before Initialize; id 2
        // comes first, so SetVariant must pick by Id and not by position, and a negative id is
        // chosen the same way.
        BladePart part = new GameObject("Part").AddComponent<BladePart>();
        BladeVariant cyan = part.gameObject.AddComponent<BladeVariant>();
        cyan.Id = 2;
        cyan.MainColor = cyan.ReflectColor = cyan.SwatchColor = Color.cyan;
        BladeVariant gray = part.gameObject.AddComponent<BladeVariant>();
        gray.Id = -1;
        gray.MainColor = gray.ReflectColor = gray.SwatchColor = Color.gray;
        part.Initialize();

        part.SetVariant(2);
        Assert.Equal((Color.cyan, Color.cyan, Color.cyan), (part.GetMainColor(), part.GetReflectColor(), part.GetSwatchColor()));
        part.SetVariant(-1);
        Assert.Equal((Color.gray, Color.gray, Color.gray), (part.GetMainColor(), part.GetReflectColor(), part.GetSwatchColor()));
    }
}
