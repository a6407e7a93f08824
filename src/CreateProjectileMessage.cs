/*
 * Packs one projectile's launch into a fixed-size message and back: start position, velocity,
 * homing, gravity, radius, target, flight and hit effects, and hit offset. ReadData must take the
 * fields in the order WriteData puts them, with the hit offset last after the two effects.
 * CreateMessageInstance yields the empty object that ReadData fills.
 */
using UnityEngine;

public class CreateProjectileMessage : NetworkMessageBase
{
	public Vector3 mPos;
	public Vector3 mVel;
	public float mHoming;
	public float mGravity;
	public float mRadius;
	public int mTarget;
	public ProjectileManager.EffectId mEffect;
	public ProjectileManager.EffectId mHitEffect;
	/// <summary>
	/// Read and written last, after the two effect ids.
	/// </summary>
	public Vector3 mHitOffst;

	public CreateProjectileMessage()
	{
	}

	/// <summary>
	/// Copies every argument into its field unchanged.
	/// </summary>
	public CreateProjectileMessage( Vector3 pos, Vector3 vel, float homing, float gravity, float radius, int target, ProjectileManager.EffectId effect, ProjectileManager.EffectId hitEffect, Vector3 hitOffset )
	{
		mPos = pos;
		mVel = vel;
		mHoming = homing;
		mGravity = gravity;
		mRadius = radius;
		mTarget = target;
		mEffect = effect;
		mHitEffect = hitEffect;
		mHitOffst = hitOffset;
	}

	public override NetworkMessageBase CreateMessageInstance()
	{
		return new CreateProjectileMessage();
	}

	public override int GetDataSize()
	{
		// Three vectors, three floats, and the target and two effects as ints.
		return NetworkMessageBase.FloatSize() * 12 + NetworkMessageBase.IntSize() * 3;
	}

	public override void WriteData( byte[] data, ref int offset )
	{
		WriteVector3( mPos, data, ref offset );
		WriteVector3( mVel, data, ref offset );
		WriteFloat( mHoming, data, ref offset );
		WriteFloat( mGravity, data, ref offset );
		WriteFloat( mRadius, data, ref offset );
		WriteInt( mTarget, data, ref offset );
		// Effects travel as ints and are cast back on read. A number with no EffectId name still
		// casts without error.
		WriteInt( (int)mEffect, data, ref offset );
		WriteInt( (int)mHitEffect, data, ref offset );
		WriteVector3( mHitOffst, data, ref offset );
	}

	public override void ReadData( byte[] data, ref int offset )
	{
		mPos = ReadVector3( data, ref offset );
		mVel = ReadVector3( data, ref offset );
		mHoming = ReadFloat( data, ref offset );
		mGravity = ReadFloat( data, ref offset );
		mRadius = ReadFloat( data, ref offset );
		mTarget = ReadInt( data, ref offset );
		mEffect = (ProjectileManager.EffectId)ReadInt( data, ref offset );
		mHitEffect = (ProjectileManager.EffectId)ReadInt( data, ref offset );
		mHitOffst = ReadVector3( data, ref offset );
	}
}
