/*
 * Circles the camera around mTarget0 for four seconds while easing speed, radius and height from
 * the start values to the end values set by SetParams. Each GetPositionAndRotation call advances
 * the clamped clock, recomputes those values, turns the yaw and aims at a point half the height
 * above the target. GetTimeFactor reports that progress from 0 to 1.
 */
using UnityEngine;

public class FlyByCamera : BaseCamera
{
	const float kDuration = 4.0f;

	float mRadius = 3.0f;
	float mHeight = 1.0f;
	float mSpeed = 1.0f;

	float mAngle;

	float mEndSpeed;
	float mEndRadius;
	float mEndHeight;

	float mStartSpeed;
	float mStartRadius;
	float mStartHeight;

	float mTime;

	Transform mTransform;
	
	public FlyByCamera()
	{
		mTransform = new GameObject("FlyByCamTransform").transform;
	}
	
	public override void SetParams(Vector3 vParam1, Vector3 vParam2)
	{
		// Clients start half a turn from where other peers start.
		if (NetworkConnectionManager.Instance.IsClient())
		{
			mAngle = 180.0f;
		}
		else
		{
			mAngle = 0.0f;
		}
		// x is in turns per second, so 0.5 gives 180 degrees per second.
		mSpeed = mStartSpeed = vParam1.x * 360.0f;
		mRadius = mStartRadius = vParam1.y;
		mHeight = mStartHeight = vParam1.z;

		mEndSpeed = vParam2.x * 360.0f;
		mEndRadius = vParam2.y;
		mEndHeight = vParam2.z;

		mTime = 0;
	}

	public override void GetPositionAndRotation(float dTime, ref Vector3 pos, ref Quaternion rotation, ref float roll)
	{
		mTime += dTime;
		if (mTime > kDuration)
		{
			mTime = kDuration;
		}
		float t = mTime / kDuration;
		const float halfPI = Mathf.PI * 0.5f;
		// Speed eases in while radius and height ease out: at t = 0.5, speedT is about 0.29 and
		// posT about 0.71.
		float speedT = Mathf.Sin(-halfPI + halfPI * t) + 1.0f;
		float posT = Mathf.Sin(halfPI * t);

		mSpeed = Mathf.Lerp(mStartSpeed, mEndSpeed, speedT);
		mRadius = Mathf.Lerp(mStartRadius, mEndRadius, posT);
		mHeight = Mathf.Lerp(mStartHeight, mEndHeight, posT);

		mAngle += dTime * mSpeed;
		while (mAngle >= 360.0f)
		{
			mAngle -= 360.0f;
		}
		Quaternion yawRot = new Quaternion();
		yawRot.eulerAngles = new Vector3(0, mAngle, 0);
		mTransform.rotation = yawRot;

		Matrix4x4 tmat = new Matrix4x4();
		tmat = mTransform.localToWorldMatrix;
		// Row 2 of a yaw-only matrix is a horizontal unit vector, +z at angle 0, and the camera
		// sits mRadius along it.
		Vector3 flatOutDir = new Vector3(tmat.m20, tmat.m21, tmat.m22);
		pos = mTarget0.position + flatOutDir * mRadius;
		pos.y += mHeight;
		Vector3 at = mTarget0.position;
		at.y += mHeight * 0.5f;

		roll = mRoll;
		rotation = ConvertAtToQuaternion(pos, at);
	}

	public float GetTimeFactor()
	{
		return mTime / kDuration;
	}
}
