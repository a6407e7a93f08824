/*
 * Circles mTarget0 at a constant turn rate while looking at it, with a radius and height that can
 * drift. SetParams reads the start angle, radius and height from the first parameter, and turns
 * per second, zoom rate and height rate from the second.
 */
using UnityEngine;

public class OrbitCamera : BaseCamera
{
	float mRadius = 3.0f;
	float mHeight = 1.0f;
	float mSpeed = 1.0f;
	
	float mAngle;
	float mZoomSpeed;
	float mHeightAdjustSpeed;
	
	Transform mTransform;
	
	bool mClamp = false;
	
	public OrbitCamera()
	{
		mTransform = new GameObject("OrbitCamTransform").transform;
	}
	
	public override void SetParams(Vector3 vParam1, Vector3 vParam2)
	{
		mAngle = vParam1.x;
		mRadius = vParam1.y;
		mHeight = vParam1.z;
		mSpeed = vParam2.x * 360.0f;
		mZoomSpeed = vParam2.y;
		mHeightAdjustSpeed = vParam2.z;
		
		// A negative angle starts the orbit from the live camera's direction.
		if (mAngle < -0.001f)
		{
			Vector3 dir = GetCameraVec(mTarget0.position);
			mAngle = GetVectorAngle(dir);
		}
		
		// Drift and clamping to radius 1 to 6 and height 0.5 to 2.5 switch on once either rate is
		// nonzero.
		if (Mathf.Abs(mZoomSpeed) > 0.0001f || Mathf.Abs(mHeightAdjustSpeed) > 0.0001f)
		{
			mClamp = true;
		}
	}
	
	public override void GetPositionAndRotation(float dTime, ref Vector3 pos, ref Quaternion rotation, ref float roll)
	{
		mAngle += dTime * mSpeed;
		while (mAngle >= 360.0f)
		{
			mAngle -= 360.0f;
		}
		
		if (mClamp)
		{
			mRadius += mZoomSpeed * dTime;
			mHeight += mHeightAdjustSpeed * dTime;
			mRadius = Mathf.Clamp(mRadius, 1, 6);
			mHeight = Mathf.Clamp(mHeight, 0.5f, 2.5f);
		}
		
		Quaternion yawRot = new Quaternion();
		yawRot.eulerAngles = new Vector3(0, mAngle, 0);
		mTransform.rotation = yawRot;
		
		Matrix4x4 tmat = new Matrix4x4();
		tmat = mTransform.localToWorldMatrix;
		Vector3 flatOutDir = new Vector3(tmat.m20, tmat.m21, tmat.m22);
		pos = mTarget0.position + flatOutDir * mRadius;
		pos.y += mHeight;
		
		float tileHeight = ArenaManager.Instance.GetGroundYValueAtLocation(pos);
		// Keeps the camera at least 0.5 above the ground under it.
		pos.y = Mathf.Max(tileHeight + 0.5f, pos.y);
		
		Vector3 at = mTarget0.position;
		
		roll = mRoll;
		rotation = ConvertAtToQuaternion(pos, at);
		
	}

}
