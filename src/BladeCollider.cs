/*
 * Resolves contact between the local and remote spinning tops once per Update call. Each call ages
 * the hit timers, checks a horizontal circle overlap between the two top pieces, and can play a
 * warning sound shortly before a predicted contact. On contact it fires camera, particle and glow
 * feedback, then pushes the two blades apart until they just touch. Damage is computed only on the
 * server or in single player and sent as a network message. Last, each active blade gets an impact
 * force and the AI is told where the hit happened.
 */
using UnityEngine;

public class BladeCollider
{
    /// <summary>
    /// Both the hit response and the audio warning are rate-limited to one per 0.333 s; their
    /// timers start at 1.0 so the first contact is not held back.
    /// </summary>
    private const float k_minTimeBetweenHits = 0.333f;
    private float mTimeSinceLastHit = 1.0f;
    private float mTimeSinceLastHitCue = 1.0f;

    private float mSlowMotionTime;
    private TimingManager.Token mSlowMotionToken;
    private AudioCue mBladeHitCue;

    private static BladeCollider s_Instance;

    public BladeCollider()
    {
        
    }

    /// <summary>
    /// Created lazily on first access; the public constructor still allows other instances, each
    /// with its own timers and token.
    /// </summary>
    public static BladeCollider Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new BladeCollider();
            }
            return s_Instance;
        }
    }

    /// <summary>
    /// If this is never called, or the asset is missing, the cue stays null and Update skips the
    /// audio warning while collisions still resolve.
    /// </summary>
    public void Initialize()
    {
        mBladeHitCue = Resources.Load<AudioCue>("Audio/Cues/BladeHit");
    }
    
    /// <summary>
    /// Expects dTime in seconds, the same unit as k_minTimeBetweenHits, and is meant to run once
    /// per frame.
    /// </summary>
    public void Update( float dTime )
    {
        mTimeSinceLastHitCue += dTime;
        mTimeSinceLastHit += dTime;

        // Tick down the slow motion time.
        mSlowMotionTime -= 0.02f;

        // Remove slow motion when slow motion time has expired.
        if (mSlowMotionToken != null && mSlowMotionTime < 0f)
        {
            // The countdown above drops by a fixed 0.02 per call, not by dTime, so its length is
            // counted in calls; nulling the field after Dispose keeps later calls from disposing
            // the same token again.
            mSlowMotionToken.Dispose();
            mSlowMotionToken = null;
        }

        BeyBlade localBlade = BladeManager.Instance.GetLocalBlade();
        BeyBlade remoteBlade = BladeManager.Instance.GetRemoteBlade();

        // Collision work runs only outside the launch scan, after the cooldown, with both blades
        // present and neither knocked out nor on exhibit.
        if (!IsScanning() && mTimeSinceLastHit >= k_minTimeBetweenHits && localBlade != null && remoteBlade != null
            && localBlade.GetState() != BeyBlade.BeyBladeState.KNOCKED_OUT && remoteBlade.GetState() != BeyBlade.BeyBladeState.KNOCKED_OUT
            && localBlade.GetState() != BeyBlade.BeyBladeState.EXHIBIT && remoteBlade.GetState() != BeyBlade.BeyBladeState.EXHIBIT)            
        {
            // Get center positions, velocities and combined collision radius.
            Vector3 blade1Vel = localBlade.MoveComponent.GetVelocity();
            Vector3 blade2Vel = remoteBlade.MoveComponent.GetVelocity();
            float combinedRadius = localBlade.Attributes.CollisionRadius + remoteBlade.Attributes.CollisionRadius;  // Note these radii should really take into account model scale.

            // The centre is the top piece's offset from its transform added to the movement
            // position, so the test follows the visible top rather than the root.
            Vector3 blade1Pos = localBlade.ModelComponent.TopPiece.position - localBlade.transform.position + localBlade.MoveComponent.Position();
            Vector3 blade2Pos = remoteBlade.ModelComponent.TopPiece.position - remoteBlade.transform.position + remoteBlade.MoveComponent.Position();
            
            // Find out if currently colliding.
            Vector3 from1To2 = blade2Pos - blade1Pos;
            // Height is ignored: blades collide as circles on the ground plane.
            from1To2.y = 0f;
            float sqrDist = from1To2.x * from1To2.x + from1To2.z * from1To2.z;
            // Comparing squared values avoids a square root unless the blades really overlap;
            // radii 0.3 and 0.1 give 0.16.
            combinedRadius *= combinedRadius;

            // Play cue if imminent blade collision (audio only).
            if (!BattleSimulator.Instance.IsActive() && mTimeSinceLastHitCue > k_minTimeBetweenHits && mBladeHitCue != null && sqrDist <= combinedRadius * 3f && localBlade.GetState() == BeyBlade.BeyBladeState.ACTIVE && remoteBlade.GetState() == BeyBlade.BeyBladeState.ACTIVE)
            {
                // Looks ahead up to 30 steps of 0.04 s (1.2 s), but the cue plays only for a
                // predicted hit under 0.5 s, at most the first 12 steps (about 0.48 s). The outer
                // test admits distances up to about 1.73 times the combined radius, since the
                // squared limit is tripled.
                float timeToCollision = GetTimeToCollision(localBlade, remoteBlade, 30);
                if (timeToCollision < 0.5f)
                {
                    AudioManager.Instance.PlayCue(mBladeHitCue, 0, localBlade.gameObject, true);
                    mTimeSinceLastHitCue = 0f;
                }
            }

            if (sqrDist <= combinedRadius)
            {
                // Restarting the timer makes the cooldown block collision handling for the next
                // 0.333 s, so one contact is not resolved on several frames in a row.
                mTimeSinceLastHit = 0f;

                // Trigger camera shake.
                CameraManager.Instance.PlayCameraImpact(localBlade.IsSpiritActive() || remoteBlade.IsSpiritActive());

                // Determine velocity response, by transforming relative to the collision frame.
                float dist = Mathf.Sqrt(sqrDist);
                Vector3 from2To1 = -from1To2;
                // Normalises to a unit contact normal in the ground plane; below 0.001 apart the
                // direction is undefined, so an arbitrary forward axis avoids dividing by zero.
                if (dist > 0.001f)
                {
                    float invDist = 1.0f / dist;
                    from1To2.x *= invDist;
                    from1To2.z *= invDist;
                    from2To1.x *= invDist;
                    from2To1.z *= invDist;
                }
                else
                {
                    from1To2 = Vector3.forward;
                    from2To1 = -Vector3.forward;
                }

                // Find collision point, as position along from1To2 vector.
                Vector3 collisionPt = GetCollisionPoint( blade1Pos, from1To2, dist, localBlade.Attributes.CollisionRadius, remoteBlade.Attributes.CollisionRadius );
                // Lifts the flash point from the ground to the mean of the two model heights.
                collisionPt.y = ArenaManager.Instance.GetGroundYValueAtLocation(collisionPt) + (remoteBlade.ModelComponent.Height + localBlade.ModelComponent.Height) * 0.5f;

                // Turns the effect's +X axis to face along the contact normal.
                Quaternion rot = Quaternion.FromToRotation(new Vector3(1, 0, 0), from1To2);

                // Skipped during simulated battles and while the clash effect is already playing,
                // so rapid contacts do not stack effects.
                if( !BattleSimulator.Instance.IsActive() && !EffectManager.Instance.IsPlayingEffect( "VFX/Emitters/ClashSystem" ) )
                {
                    EffectManager.Instance.PlayEffect( "VFX/Emitters/ClashSystem", collisionPt, rot, null );
                }

                localBlade.ModelComponent.SetMaterialBrightness(2.0f, 0.5f);
                remoteBlade.ModelComponent.SetMaterialBrightness(2.0f, 0.5f);
                ArenaManager.Instance.SetGlowBrightness(1.0f, 0.5f);
 
                // Decoupling blades so as not to overlap.
                float cx = blade1Pos.x + from1To2.x * dist * 0.5f;
                float cz = blade1Pos.z + from1To2.z * dist * 0.5f;
                // Each blade is placed its own radius back from the midpoint of the two centres,
                // leaving them exactly touching. Example: radii 0.3 and 0.1, 0.36 apart, midpoint
                // at 0.18: blade 1 goes to -0.12 and blade 2 to 0.28, a gap of 0.4.
                blade1Pos.x = cx + from2To1.x * localBlade.Attributes.CollisionRadius;
                blade1Pos.z = cz + from2To1.z * localBlade.Attributes.CollisionRadius;
                blade2Pos.x = cx + from1To2.x * remoteBlade.Attributes.CollisionRadius;
                blade2Pos.z = cz + from1To2.z * remoteBlade.Attributes.CollisionRadius;
                localBlade.MoveComponent.SetPosition(blade1Pos);
                remoteBlade.MoveComponent.SetPosition(blade2Pos);

                // Find blade velocity component perpendicular to collision plane.
                blade1Vel.y = 0f;
                // This is the full horizontal speed squared; 0.01 means a speed of 0.1.
                float perpLength1 = blade1Vel.x * blade1Vel.x + blade1Vel.z * blade1Vel.z;
                if(perpLength1 > 0.01)
                {
                    perpLength1 = Mathf.Sqrt(perpLength1);
                    float invPerpLength1 = 1.0f / perpLength1;
                    blade1Vel.x *= invPerpLength1;
                    blade1Vel.z *= invPerpLength1;
                    if (Vector3.Dot(blade1Vel, from1To2) > 0.0f)
                    {
                        blade1Vel = -2 * Vector3.Dot(blade1Vel, from1To2) * from1To2 + blade1Vel;
                    }
                    // perpLength1 ends as blade 1's horizontal speed, or 0 below 0.1, and scales
                    // blade 1's push and blade 2's torque below.
                    blade1Vel *= perpLength1;
                }
                else
                {
                    blade1Vel = from1To2;
                    perpLength1 = 0f;
                }
                blade2Vel.y = 0f;
                float perpLength2 = blade2Vel.x * blade2Vel.x + blade2Vel.z * blade2Vel.z;
                // Same speed test for blade 2; perpLength2 scales blade 2's push and blade 1's
                // torque.
                if( perpLength2 > 0.01 )
                {
                    perpLength2 = Mathf.Sqrt(perpLength2);
                    float invPerpLength2 = 1.0f / perpLength2;
                    blade2Vel.x *= invPerpLength2;
                    blade2Vel.z *= invPerpLength2;
                    if (Vector3.Dot(blade2Vel, from1To2) < 0.0f)
                    {
                        from1To2 *= -1;
                        blade2Vel = -2 * Vector3.Dot(blade2Vel, from1To2) * from1To2 + blade2Vel;                        
                    }
                    blade2Vel *= perpLength2;
                }
                else
                {
                    blade2Vel = from1To2 * -1;
                    perpLength2 = 0f;
                }

                // Damage applies only when no spirit is active; otherwise the spirit holder
                // handles the impact instead.
                if ( !localBlade.IsSpiritActive() && !remoteBlade.IsSpiritActive() )
                {
                    var activeBladeDamage = 0.0f;
                    var opponentBladeDamage = 0.0f;
                    var activeBladeBounceback = 0.0f;
                    var opponentBladeBounceback = 0.0f;

                    if (localBlade.GetState() == BeyBlade.BeyBladeState.ACTIVE && remoteBlade.GetState() == BeyBlade.BeyBladeState.ACTIVE)
                    {
                        // Damage is authoritative on the server, or local in single player;
                        // clients only apply forces and wait for the message.
                        if (NetworkConnectionManager.Instance.IsServer() || !NetworkConnectionManager.Instance.IsMultiplayer())
                        {
                            // The first argument is the blade whose result fills the outputs for
                            // the second; neither attacking gives incidental damage to both, and
                            // both attacking gives full damage to both.
                            if (localBlade.ActiveActionState != BeyBlade.ActionState.ATTACK && remoteBlade.ActiveActionState != BeyBlade.ActionState.ATTACK)
                            {
                                EncounterComponent.CalculateDamage( remoteBlade, localBlade, EncounterComponent.DamageType.Incidental, out activeBladeDamage, out activeBladeBounceback);
                                EncounterComponent.CalculateDamage( localBlade, remoteBlade, EncounterComponent.DamageType.Incidental, out opponentBladeDamage, out opponentBladeBounceback);
                            }
                            else if (localBlade.ActiveActionState == BeyBlade.ActionState.ATTACK && remoteBlade.ActiveActionState == BeyBlade.ActionState.ATTACK)
                            {
                                EncounterComponent.CalculateDamage( remoteBlade, localBlade, EncounterComponent.DamageType.Full, out activeBladeDamage, out activeBladeBounceback);
                                EncounterComponent.CalculateDamage( localBlade, remoteBlade, EncounterComponent.DamageType.Full, out opponentBladeDamage, out opponentBladeBounceback);
                            }
                            else if (localBlade.ActiveActionState == BeyBlade.ActionState.ATTACK && remoteBlade.ActiveActionState == BeyBlade.ActionState.DEFEND)
                            {
                                // An attacker hitting a defender is the one hurt: the call passes
                                // the attacker as both arguments and fills only the attacker's
                                // outputs.
                                EncounterComponent.CalculateDamage( localBlade, localBlade, EncounterComponent.DamageType.Full, out activeBladeDamage, out activeBladeBounceback );
                            }
                            else if (localBlade.ActiveActionState == BeyBlade.ActionState.DEFEND && remoteBlade.ActiveActionState == BeyBlade.ActionState.ATTACK)
                            {
                                EncounterComponent.CalculateDamage( remoteBlade, remoteBlade, EncounterComponent.DamageType.Full, out opponentBladeDamage, out opponentBladeBounceback );
                            }
                            else if (localBlade.ActiveActionState == BeyBlade.ActionState.ATTACK && remoteBlade.ActiveActionState == BeyBlade.ActionState.VULNERABLE)
                            {
                                // Against a vulnerable blade the attacker deals full damage and
                                // takes partial damage back; any other pairing with one attacker
                                // leaves all four values at zero.
                                EncounterComponent.CalculateDamage( localBlade, remoteBlade, EncounterComponent.DamageType.Full, out opponentBladeDamage, out opponentBladeBounceback);
                                EncounterComponent.CalculateDamage( remoteBlade, localBlade, EncounterComponent.DamageType.Partial, out activeBladeDamage, out activeBladeBounceback);
                            }
                            else if (localBlade.ActiveActionState == BeyBlade.ActionState.VULNERABLE && remoteBlade.ActiveActionState == BeyBlade.ActionState.ATTACK)
                            {
                                EncounterComponent.CalculateDamage(remoteBlade, localBlade, EncounterComponent.DamageType.Full, out activeBladeDamage, out activeBladeBounceback);
                                EncounterComponent.CalculateDamage(localBlade, remoteBlade, EncounterComponent.DamageType.Partial, out opponentBladeDamage, out opponentBladeBounceback);
                            }

                            // Sent even when all values are zero, and carries the collision point
                            // with both blades' damage and bounceback.
                            NetworkMessageManager.Instance.SendMessage(NetworkMessageIds.BLADE_DAMAGE_MESSAGE_ID, new BladeDamageMessage(
                                localBlade.Id,
                                activeBladeDamage,
                                activeBladeBounceback,
                                remoteBlade.Id,
                                opponentBladeDamage,
                                opponentBladeBounceback, collisionPt), true);
                        }
                    }
                }
                else
                {
                    // If both spirits are active, only the local blade handles the impact.
                    if (localBlade.IsSpiritActive())
                    {
                        localBlade.HandleSpiritImpact(collisionPt);
                    }
                    else
                    {
                        remoteBlade.HandleSpiritImpact(collisionPt);
                    }
                }

                // Apply translational force and torque.
                if (localBlade.GetState() == BeyBlade.BeyBladeState.ACTIVE)
                {
                    // The push points from the contact point to the blade's new centre and is not
                    // normalised, so it grows with the blade's radius.
                    Vector3 from1To0 = blade1Pos - collisionPt;
                    // Clamped at zero so an ImpactResist above 1 cancels the push rather than
                    // reversing it: 0.25 gives a factor of 0.75, and 1.5 gives 0.
                    float impactResist = Mathf.Max(1.0f - localBlade.Attributes.ImpactResist, 0.0f);
                    // Torque comes from half the other blade's speed, so a fast opponent spins
                    // this blade harder.
                    float torque = perpLength2 * 0.5f;
                    localBlade.MoveComponent.AddImpactForce(from1To0 * perpLength1 * impactResist, from1To0 * torque * impactResist);
                }
                if (remoteBlade.GetState() == BeyBlade.BeyBladeState.ACTIVE)
                {
                    Vector3 from2To0 = blade2Pos - collisionPt;
                    float impactResist = Mathf.Max(1.0f - remoteBlade.Attributes.ImpactResist, 0.0f);

                    float torque = perpLength1 * 0.5f;
                    remoteBlade.MoveComponent.AddImpactForce(from2To0 * perpLength2 * impactResist, from2To0 * torque * impactResist);
                }

                // The AI is told of every resolved contact, including spirit impacts and ones that
                // dealt no damage.
                AIBrain.Instance.HandleBladeCollision(collisionPt);
            }
        }
    }

    /// <summary>
    /// Steps both blades forward in straight lines from their movement positions (without the
    /// top-piece offset) at 0.04 s intervals, testing horizontal overlap at 0.04, 0.08 and so on.
    /// It returns the first sampled time that overlaps, or 999999.9 if none does within maxSteps;
    /// zero or negative maxSteps returns that value at once.
    /// </summary>
    public float GetTimeToCollision(BeyBlade blade1, BeyBlade blade2, int maxSteps)
    {
        float combinedRadius = blade1.Attributes.CollisionRadius + blade2.Attributes.CollisionRadius;   // Really combined radii should take into account model scale.
        combinedRadius *= combinedRadius;
        Vector3 blade1Pos = blade1.MoveComponent.Position();
        Vector3 blade2Pos = blade2.MoveComponent.Position();
        Vector3 blade1Vel = blade1.MoveComponent.GetVelocity();
        Vector3 blade2Vel = blade2.MoveComponent.GetVelocity();

        float currTime = 0.04f;
        for (int i = 0; i < maxSteps; i++)
        {
            Vector3 newBlade1Pos = blade1Pos + currTime * blade1Vel;
            Vector3 newBlade2Pos = blade2Pos + currTime * blade2Vel;
            Vector3 from1To2 = newBlade2Pos - newBlade1Pos;
            float sqrDist = from1To2.x * from1To2.x + from1To2.z * from1To2.z;
            if (sqrDist <= combinedRadius)
            {
                return currTime;
            }
            else
            {
                currTime += 0.04f;
            }
        }
        return 999999.9f;
    }


    /// <summary>
    /// Splits the centre distance in proportion to the radii. Example: radii 0.3 and 0.1, 0.36
    /// apart: normDist is 0.75, so the point lies 0.27 from blade 1.
    /// </summary>
    private Vector3 GetCollisionPoint(Vector3 blade1Pos, Vector3 from1To2, float dist, float radius1, float radius2)
    {
        // How far into the collision did blade 1 travel?
        float normDist = radius1 / (radius1 + radius2);

        return blade1Pos + from1To2 * dist * normDist;
    }

    private bool IsScanning() {
        // Any current state other than a LaunchState counts as not scanning.
        LaunchState state = GameStateManager.Instance.GetCurrentState() as LaunchState;
        return state != null && state.IsScanning();
    }
}
