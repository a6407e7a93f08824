/*
 * Spawns, moves and recycles projectiles that fly until they touch the ground or reach a target
 * blade. CreateProjectile only sends a CreateProjectile network message. The projectile is built
 * in HandleCreateProjectileMessage, which takes a Projectile from the unused list and pushes it
 * onto the active list. Update steps each active projectile with UpdateProjectile; one that
 * returns false moves to the dying list. It stays there for just over a second, and then
 * ReturnProjectile kills its effect, hides its object and puts it back on the unused list.
 * Initialize must run before any message arrives, because it loads the prefab, registers the
 * handler and fills the effect table.
 */
using UnityEngine;

/// <summary>
/// ProjectileManager
/// Keeps track of projectiles emitted by blades
/// </summary>
public class ProjectileManager
{
	/// <summary>
	/// Each value indexes mEffects, and NumEffectIds sizes that array. NumEffectIds also stands for
	/// "no effect" wherever an EffectId is stored.
	/// </summary>
	public enum EffectId
	{
		GreenFireBall,
		GreenExplode,
		YellowFireBall,
		YellowExplode,
		MiniYellowFireBall,
		BlueFireBall,
		BlueExplode,
		SoundShout,
		SoundExplode,
		Tornado,
		WaterBall,
		WaterExplode,
		NumEffectIds
	}
	
	/// <summary>
	/// A pooled shot whose mNext links it into one of the active, dying or unused lists.
	/// </summary>
	public class Projectile
	{
		public GameObject mGameObject;
		public Effect mEffect = null;
		public Vector3 mVel = Vector3.zero;
		public float mHomingStr = 0.0f;
		public float mGravity = 0.0f;
		/// <summary>
		/// Left at NumEffectIds, no effect is played when the shot hits.
		/// </summary>
		public EffectId mHitEffect = EffectId.NumEffectIds;
		public Vector3 mHitOffset = Vector3.zero;
		
		public float mRadius = 0.25f;
		/// <summary>
		/// -1 marks an untargeted shot, which dies on ground contact and never homes; an id of zero
		/// or above is looked up through BladeManager.
		/// </summary>
		public int mTargetId = -1;

		public Projectile mNext = null;

		/// <summary>
		/// Seconds the shot has spent on the dying list; the create handler resets it to zero on
		/// reuse.
		/// </summary>
		public float mETime = 0;

	}

	// Singleton operation
	private static ProjectileManager s_Instance = null;
	/// <summary>
	/// Created lazily on first access, with no locking.
	/// </summary>
	public static ProjectileManager Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new ProjectileManager();
			}
			return s_Instance;
		}
	}
	
	public void Initialize()
	{
		mProjectilePrefab = Resources.Load<GameObject>("VFX/ProjectilePrefab");
		NetworkMessageManager.Instance.RegisterMessageHandler(
			NetworkMessageManager.MessageId.CreateProjectile,
			new CreateProjectileMessage(),
			HandleCreateProjectileMessage,
			null);
			
			
		// The table is sized by NumEffectIds, so the sentinel value itself has no slot and must
		// never be used as an index.
		mEffects = new Effect[(int)EffectId.NumEffectIds];
		
		mEffects[(int)EffectId.GreenFireBall] = Resources.Load<GameObject>("VFX/Projectiles/GreenFireBall").GetComponent<Effect>();
		mEffects[(int)EffectId.GreenExplode] = Resources.Load<GameObject>("VFX/Projectiles/GreenExplode").GetComponent<Effect>();
		mEffects[(int)EffectId.YellowFireBall] = Resources.Load<GameObject>("VFX/Projectiles/YellowFireBall").GetComponent<Effect>();
		mEffects[(int)EffectId.YellowExplode] = Resources.Load<GameObject>("VFX/Projectiles/YellowExplode").GetComponent<Effect>();
		mEffects[(int)EffectId.MiniYellowFireBall] = Resources.Load<GameObject>("VFX/Projectiles/MiniYellowFireBall").GetComponent<Effect>();
		mEffects[(int)EffectId.BlueFireBall] = Resources.Load<GameObject>("VFX/Projectiles/BlueFireBall").GetComponent<Effect>();
		mEffects[(int)EffectId.BlueExplode] = Resources.Load<GameObject>("VFX/Projectiles/BlueExplode").GetComponent<Effect>();
		mEffects[(int)EffectId.SoundShout] = Resources.Load<GameObject>("VFX/Projectiles/SoundShout").GetComponent<Effect>();
		mEffects[(int)EffectId.SoundExplode] = Resources.Load<GameObject>("VFX/Projectiles/SoundExplode").GetComponent<Effect>();
		mEffects[(int)EffectId.Tornado] = Resources.Load<GameObject>("VFX/Materials/windTurbulance").GetComponent<Effect>();
		mEffects[(int)EffectId.WaterBall] = Resources.Load<GameObject>("VFX/Projectiles/WaterBall").GetComponent<Effect>();
		mEffects[(int)EffectId.WaterExplode] = Resources.Load<GameObject>("VFX/Projectiles/WaterExplode").GetComponent<Effect>();
		
		
		
	}

	/// <summary>
	/// StartUpdate, EndUpdate and SetInterpolatedPos have empty bodies and do nothing.
	/// </summary>
	public void StartUpdate()
	{
	}

	public void EndUpdate()
	{
	}

	public void SetInterpolatedPos(float t)
	{
	}
	
	/// <summary>
	/// Two unlink-while-walking passes. The first moves shots that ended this step from the active
	/// list to the head of the dying list. The second ages the dying shots and returns those older
	/// than one second to the unused list.
	/// </summary>
	public void Update(float dTime)
	{
		Projectile projectile = mActiveProjectiles;
		Projectile previous = mActiveProjectiles;
		while (projectile != null)
		{
			// If the updated projectiles DIES!!
			if (UpdateProjectile(projectile, dTime) == false)
			{
				// Return the projectile
				if (previous == projectile)
				{
					// Move at the list head
					previous = mActiveProjectiles = mActiveProjectiles.mNext;
					// mNext is overwritten only after the head has already advanced past this
					// node, so the rest of the active list is not lost.
					projectile.mNext = mDyingProjectiles;
					mDyingProjectiles = projectile;
					projectile = previous;
				}
				else
				{
					// In a mid-list removal previous stays where it is and projectile becomes its
					// new successor, so no node is skipped.
					previous.mNext = projectile.mNext;
					projectile.mNext = mDyingProjectiles;
					mDyingProjectiles = projectile;
					projectile = previous.mNext;
				}
			}
			else
			{
				previous = projectile;
				projectile = projectile.mNext;
			}
		}
		
		projectile = mDyingProjectiles;
		previous = mDyingProjectiles;
		
		while (projectile != null)
		{
			projectile.mETime += dTime;
			// The test is strictly greater than 1.0, so a shot is returned on the first step after
			// its dying time passes one second.
			if (projectile.mETime > 1.0f)
			{
				// Return the projectile
				if (previous == projectile)
				{
					// Move at the list head
					previous = mDyingProjectiles = mDyingProjectiles.mNext;
					// ReturnProjectile rewrites mNext, so the walk continues from the new head or
					// from previous.mNext rather than from the returned node.
					ReturnProjectile(projectile);
					projectile = previous;
				}
				else
				{
					previous.mNext = projectile.mNext;
					ReturnProjectile(projectile);
					projectile = previous.mNext;
				}
			}
			else
			{
				previous = projectile;
				projectile = projectile.mNext;
			}
		}
	}
	
	/// <summary>
	/// Only the active list is searched, so shots that have already hit and are fading do not
	/// count.
	/// </summary>
	public bool DoesProjectileWithTargetExist(int target)
	{
		for (Projectile proj = mActiveProjectiles; proj != null; proj = proj.mNext)
		{
			if (proj.mTargetId == target)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Nothing is spawned here. Spawning happens in HandleCreateProjectileMessage, which Initialize
	/// registers for this message id.
	/// </summary>
	public void CreateProjectile(Vector3 pos, Vector3 vel, float homing, float gravity, float radius, int target, EffectId effect, EffectId hitEffect, Vector3 hitOffset)
	{
		NetworkMessageManager.Instance.SendMessage(
					NetworkMessageManager.MessageId.CreateProjectile,
					new CreateProjectileMessage(pos, vel, homing, gravity, radius, target, effect, hitEffect, hitOffset),
					true);

	}
	
	private void HandleCreateProjectileMessage(NetworkMessageBase message)
	{
		CreateProjectileMessage createProjectileMessage = message as CreateProjectileMessage;
		
		// A reused Projectile keeps its old values, so every field is assigned again below. Its
		// mEffect was already cleared in ReturnProjectile.
		Projectile proj = GetNewProjectile();
		proj.mGameObject.transform.position = createProjectileMessage.mPos;
		proj.mGameObject.SetActive(true);
		proj.mVel = createProjectileMessage.mVel;
		proj.mHitOffset = createProjectileMessage.mHitOffst;
		proj.mGravity = createProjectileMessage.mGravity;
		proj.mHomingStr = createProjectileMessage.mHoming;
		proj.mRadius = createProjectileMessage.mRadius;
		proj.mTargetId = createProjectileMessage.mTarget;
		proj.mHitEffect = createProjectileMessage.mHitEffect;
		proj.mETime = 0.0f;
		
		// The flight effect is parented to the projectile's object at its local origin, so it
		// moves with the shot.
		if (createProjectileMessage.mEffect != EffectId.NumEffectIds)
		{
			proj.mEffect = EffectManager.Instance.PlayEffect(
				mEffects[(int)createProjectileMessage.mEffect],
				Vector3.zero,
				Quaternion.identity,
				proj.mGameObject.transform);
		}
		
		// New shots go onto the head of the active list.
		proj.mNext = mActiveProjectiles;
		mActiveProjectiles = proj;
	}
	
	/// <summary>
	/// Pops the unused list when possible, otherwise instantiates the prefab. Either way the object
	/// is not activated here; the caller does that.
	/// </summary>
	private Projectile GetNewProjectile()
	{
		Projectile proj = null;
		if (mUnusedProjectiles != null)
		{
			proj = mUnusedProjectiles;
			mUnusedProjectiles = mUnusedProjectiles.mNext;
		}
		else
		{
			proj = new Projectile();
			proj.mGameObject = (GameObject)GameObject.Instantiate(mProjectilePrefab);
		}
		
		return proj;
	}
	
	/// <summary>
	/// Called only for shots leaving the dying list. It kills the faded effect, hides the object
	/// and pushes it onto the unused list.
	/// </summary>
	private void ReturnProjectile(Projectile projectile)
	{
		if (projectile.mEffect != null)
		{
			projectile.mEffect.Kill();
			projectile.mEffect = null;
		}
		
		projectile.mGameObject.SetActive(false);
		projectile.mNext = mUnusedProjectiles;
		mUnusedProjectiles = projectile;
	}

	/// <summary>
	/// Returns false when the projectile should die: on a ground hit when untargeted, on contact
	/// with its target blade, or once the tops are cleared. Stop lets the effect fade, and Kill
	/// comes one second later in ReturnProjectile.
	/// </summary>
	private bool UpdateProjectile(Projectile projectile, float dTime)
	{
		Vector3 newPos = projectile.mGameObject.transform.position;
		// Position moves by the current velocity first; homing and gravity change the velocity
		// after the move, so they take effect on the next step.
		newPos = newPos + (projectile.mVel * dTime);
		
		float ground = ArenaManager.Instance.GetGroundYValueAtLocation(newPos);
		// Example: with radius 0.25, ground at 0 and newPos.y of 0.2, 0.2 minus 0.25 is below 0,
		// so y is lifted to 0.25.
		if (newPos.y - projectile.mRadius < ground)
		{
			newPos.y = ground + projectile.mRadius;

			// A targeted shot is only kept above the ground and flies on; only an untargeted one
			// ends here.
			if (projectile.mTargetId == -1)
			{
				if (projectile.mHitEffect != EffectId.NumEffectIds)
				{
					EffectManager.Instance.PlayEffect(
						mEffects[(int)projectile.mHitEffect],
						newPos + projectile.mHitOffset,
						Quaternion.identity);
				}
				
				if (projectile.mEffect != null)
				{
					projectile.mEffect.Stop();
				}
				
				return false;
			}
		}
		
		Vector3 toTarget = Vector3.zero;
		float len = 999999.9f;
		// When the shot has no target, toTarget stays zero and the homing block below is skipped,
		// so the zero vector is never normalised.
		if (projectile.mTargetId >= 0)
		{
			// The tops are cleared once the battle is over, and a shot still flying dies with it.
			if (BladeManager.Instance.GetLocalBlade() == null)
			{
				if (projectile.mEffect != null)
				{
					projectile.mEffect.Stop();
				}
				
				return false;
			}
			
			BeyBlade target = BladeManager.Instance.GetBladeById(projectile.mTargetId);
			toTarget = target.transform.position - newPos;
			len = toTarget.magnitude;
			// Contact occurs when the centres are closer than the two radii combined. Example:
			// radii 0.25 and 0.5 with the centres 0.6 apart count as a hit.
			if (len < projectile.mRadius + target.ModelComponent.Radius)
			{
				float invLen = 1.0f / len;
				toTarget *= invLen;
				
				// The impact point lies on the blade's rim, on the side facing the shot, at the
				// shot's current height.
				Vector3 impactPos = target.transform.position + (toTarget * -target.ModelComponent.Radius);
				impactPos.y = newPos.y;
				
				projectile.mGameObject.transform.position = impactPos;
				
				// The impact is passed to GetOtherBlade(target), not to the target itself.
				BladeManager.Instance.GetOtherBlade(target).HandleSpiritImpact(impactPos);
				AIBrain.Instance.HandleBladeCollision(impactPos);

				if (projectile.mHitEffect != EffectId.NumEffectIds)
				{
					EffectManager.Instance.PlayEffect(
						mEffects[(int)projectile.mHitEffect],
						impactPos + projectile.mHitOffset,
						Quaternion.identity);
				}
				
				if (projectile.mEffect != null)
				{
					projectile.mEffect.Stop();
				}
				
				return false;
			}
		}
		
		projectile.mGameObject.transform.position = newPos;
		
		Quaternion rot = new Quaternion();
		// The shot faces its velocity from before this step's homing and gravity.
		rot.SetLookRotation(projectile.mVel.normalized);
		projectile.mGameObject.transform.rotation = rot;
		
		// Blends the unit velocity with the unit direction to the target by mHomingStr, then
		// restores the speed. Example: velocity (10,0,0), target direction (0,0,1) and strength
		// 0.5 give (0.5,0,0.5), which normalises to (0.707,0,0.707) and scales back to
		// (7.07,0,7.07).
		if (projectile.mHomingStr > 0.0001f && projectile.mTargetId >= 0)
		{
			float speed = projectile.mVel.magnitude;
			if (speed > 0.001f)
			{
				float invSpeed = 1.0f / speed;
				projectile.mVel *= invSpeed;
			}
			
			toTarget.Normalize();
			projectile.mVel = (1.0f - projectile.mHomingStr) * projectile.mVel + projectile.mHomingStr * toTarget;
			projectile.mVel.Normalize();
			projectile.mVel *= speed;
		}
		// mGravity scales a downward acceleration of 9.8 units per second squared; 0 means the
		// shot is unaffected by gravity.
		projectile.mVel.y -= 9.8f * dTime * projectile.mGravity;
		
		return true;
	}
	
	private Effect[] mEffects;
	/// <summary>
	/// Heads of the three singly linked lists that hold every Projectile the manager has created.
	/// </summary>
	private Projectile mActiveProjectiles = null;
	private Projectile mDyingProjectiles = null;
	private Projectile mUnusedProjectiles = null;
	private GameObject mProjectilePrefab;
}
