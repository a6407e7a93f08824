/*
 * Holds a fixed camera pose or blends to a new one. SetParams sets position and rotation with no
 * blend. MoveCamera either snaps or records start and end pose, field of view and easing.
 * GetPositionAndRotation then steps the blend each frame and ends exactly on the end values.
 */
using UnityEngine;

public class TransformCamera : BaseCamera
{
	public enum LerpType
	{
		LINEAR,
		EASEIN,
		EASEOUT,
		EASEINOUT
	}
	
	Vector3 mPos;
	Quaternion mRot;
	float mFOV;
	
	Vector3 mStartPos;
	Vector3 mEndPos;
	Quaternion mStartRot;
	Quaternion mEndRot;
	float mStartFOV;
	float mEndFOV;

	Quaternion mXRot;
	Quaternion mYRot;
	Quaternion mZRot;

	float mMoveDuration;
	float mMoveTime;
	
	LerpType mLerpType;
	
	public TransformCamera() 
	{
	}
	
	public override void SetParams(Vector3 vParam1, Vector3 vParam2)
	{
		mPos = vParam1;
		// Rotations apply about x, then y, then z, since quaternion products act right to left.
		ConvertEulerToQuaternion(ref mRot, vParam2);
		
		mMoveDuration = 0f;
		mMoveTime = 0f;
		mFOV = 50;
	}
	
	public override void GetPositionAndRotation(float dTime, ref Vector3 pos, ref Quaternion rotation, ref float roll) 
	{
		if (mMoveDuration > 0.0001f)
		{
			mMoveTime += dTime;
			if (mMoveTime >= mMoveDuration)
			{
				mPos = mEndPos;
				mRot = mEndRot;
				mFOV = mEndFOV;
				mMoveDuration = 0f;
			}
			else
			{
				// At 0.5, eased t is 0.5 for LINEAR, about 0.29 for EASEIN, about 0.71 for EASEOUT
				// and 0.5 for EASEINOUT.
				float t = mMoveTime / mMoveDuration;
				if (mLerpType == LerpType.EASEIN)
				{
					const float halfPi = Mathf.PI * 0.5f;
					t = Mathf.Sin(-halfPi + (t * halfPi)) + 1.0f;
				}
				else if (mLerpType == LerpType.EASEOUT)
				{
					const float halfPi = Mathf.PI * 0.5f;
					t = Mathf.Sin((t * halfPi));
				}
				else if (mLerpType == LerpType.EASEINOUT)
				{
					const float halfPi = Mathf.PI * 0.5f;
					t = Mathf.Sin(-halfPi + (t * Mathf.PI)) * 0.5f + 0.5f;
				}
				
				mPos = Vector3.Lerp(mStartPos, mEndPos, t);
				mRot = Quaternion.Lerp(mStartRot, mEndRot, t);
				
				// When widening, FOV uses the eased t squared. When narrowing, it uses (1-t)
				// squared measured from the end. At t 0.5, these move it 25% or 75% of the way.
				if (mStartFOV < mEndFOV)
				{
					t *= t;
					mFOV = Mathf.Lerp(mStartFOV, mEndFOV, t);
				}
				else
				{
					t = 1.0f - t;
					t *= t;
					mFOV = Mathf.Lerp(mEndFOV, mStartFOV,t);
				}
			}
		}
		pos = mPos;
		roll = mRoll;
		rotation = mRot;
	}
	
	public void MoveCamera( Vector3 pos, Vector3 rot, float FOV, float length, LerpType lerpType)
	{
		if (length <= 0.0001f)
		{
			mPos = pos;
			ConvertEulerToQuaternion(ref mRot, rot);
			mFOV = FOV;
			// Ends a blend still running, so it cannot overwrite the new pose.
			mMoveDuration = 0f;
		}
		else
		{
			// Starts from the current pose, so a move issued mid-blend continues from where the
			// camera is.
			mStartPos = mPos;
			mStartRot = mRot;
			mStartFOV = mFOV;
			
			mEndPos = pos;
			ConvertEulerToQuaternion(ref mEndRot, rot);
			mEndFOV = FOV;

			mMoveDuration = length;
			mMoveTime = 0f;
			
			mLerpType = lerpType;
		}
	}
	
	/// <summary>
	/// Same as the Euler overload, but takes the rotation directly.
	/// </summary>
	public void MoveCamera( Vector3 pos, Quaternion rot, float FOV, float length, LerpType lerpType)
	{
		if (length <= 0.0001f)
		{
			mPos = pos;
			mRot = rot;
			mFOV = FOV;
			mMoveDuration = 0f;
		}
		else
		{
			mStartPos = mPos;
			mStartRot = mRot;
			mStartFOV = mFOV;
			
			mEndPos = pos;
			mEndRot = rot;
			mEndFOV = FOV;

			mMoveDuration = length;
			mMoveTime = 0f;
			
			mLerpType = lerpType;
		}
	}
	
	void ConvertEulerToQuaternion ( ref Quaternion rot, Vector3 euler )
	{
		Quaternion xRot = Quaternion.AngleAxis(euler.x, Vector3.right);
		Quaternion yRot = Quaternion.AngleAxis(euler.y, Vector3.up);
		Quaternion zRot = Quaternion.AngleAxis(euler.z, Vector3.forward);
		
		rot = zRot * yRot * xRot;
	}
}
