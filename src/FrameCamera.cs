/*
 * Frames mTarget0 and mTarget1 by orbiting their ground-plane midpoint with damped springs on
 * distance and yaw. Each frame GetCenter finds the midpoint and the direction between the targets.
 * The wanted distance follows from their separation and the camera field of view. The yaw spring
 * turns toward the perpendicular of the line between the targets, on the side the camera already
 * occupies.
 */
using UnityEngine;

public class FrameCamera : BaseCamera
{
	float mDistVelocity;
	float mCurrentDist;
	float mTargetDist;
	
	float mCurrentRotation;
	float mAngularVelocity;
	
	float mDistSpringK = 30.0f;
	float mDistSpringDamp = 15.0f;
	
	float mAngularSpringK = 10.0f;
	float mAngularSpringDamp = 5.0f;
	
	public FrameCamera () 
	{
				
	}
	
	public override void SetParams(Vector3 vParam1, Vector3 vParam2)
	{
		Vector3 center = Vector3.zero;
		Vector3 fromOneToTwo = Vector3.zero;
		float dist = 0;
		GetCenter(ref center, ref fromOneToTwo, ref dist);
		
		// Starts the yaw and the distance from where the live camera already is.
		Vector3 cameraFwd = GetCameraVec(center);
		
		mCurrentRotation = GetVectorAngle(cameraFwd);
		Vector3 toCamera = mCamera.position - center;
		toCamera.y = 0;
		mCurrentDist = toCamera.magnitude;
    }
	
    public override void GetPositionAndRotation( float dTime, ref Vector3 pos, ref Quaternion rotation, ref float roll ) 
	{
		Vector3 center = Vector3.zero;
		Vector3 fromOneToTwo = Vector3.zero;
		float separation = 0;
		GetCenter(ref center, ref fromOneToTwo, ref separation);
		
		// Recomputed every frame, so moving targets widen or narrow the shot.
		mTargetDist = CalculateCameraDistBasedOnTargetSeparation(separation);
		
		UpdateDist(dTime, center);
		UpdateRotation(dTime, center, fromOneToTwo);
		
		Vector3 dir = GetRotatedVector(mCurrentRotation);
		pos = center + (dir * mCurrentDist);
		// Height is at least 1 above mTarget0 and 1 above the ground under the camera.
		pos.y = Mathf.Max(mTarget0.position.y + 1.0f, ArenaManager.Instance.GetGroundYValueAtLocation(pos) + 1.0f);

		Vector3 at = center;
		
        roll = mRoll;
        rotation = ConvertAtToQuaternion( pos, at );
    }
	
	/// <summary>
	/// Springs mCurrentDist by the live camera's horizontal distance from center. At rest, one unit
	/// too close gives accel 30 outward.
	/// </summary>
	void UpdateDist(float dTime, Vector3 center)
	{
		Vector3 cameraPos = Vector3.zero;
		Vector3 cameraFwd = Vector3.zero;
		CameraManager.Instance.GetCameraPosAndAtDir(ref cameraPos, ref cameraFwd);
		
		float x = cameraPos.x - center.x;
		float z = cameraPos.z - center.z;
		float dist = Mathf.Sqrt((x*x) + (z*z));
		
		float deltaDist = mTargetDist - dist;
		
		float accel = (mDistSpringK * deltaDist) - (mDistVelocity * mDistSpringDamp);
		
		mCurrentDist += mDistVelocity * dTime;
		mDistVelocity += accel * dTime;
	}
	
	void UpdateRotation(float dTime, Vector3 center, Vector3 fromOneToTwo)
	{
		Vector3 toTarget = Vector3.zero;
		Vector3 toCamera = Vector3.zero;
		if (GetTargetAndCameraVectors(ref toTarget, ref toCamera, center, fromOneToTwo))
		{
			mCurrentRotation = GetVectorAngle(toCamera);
			
			// work out angle between current and target
			
			float targetRotation = GetVectorAngle(toTarget);

			float deltaAngle = targetRotation - mCurrentRotation;

			// Takes the short way round, so a difference of 200 becomes -160.
			if (deltaAngle > 180.0f)
			{
				deltaAngle -= 360.0f;
			}
			else if (deltaAngle < -180.0f)
			{
				deltaAngle = 360.0f + deltaAngle;
			}

			float accel = (mAngularSpringK * deltaAngle) - (mAngularVelocity * mAngularSpringDamp);
			mCurrentRotation = ClampRotation(mCurrentRotation + (mAngularVelocity * dTime));
			mAngularVelocity += accel * dTime;
		}
		else
		{
			float accel = -1 * (mAngularVelocity * mAngularSpringDamp);
			mCurrentRotation = ClampRotation(mCurrentRotation + (mAngularVelocity * dTime));
			mAngularVelocity += accel * dTime;
		}
	}
	
	/// <summary>
	/// target is fromOneToTwo turned 90 degrees in the xz plane and flipped to the camera's side,
	/// so the camera never swings across the line. When the two directions are nearly parallel, it
	/// returns false and only damping acts.
	/// </summary>
	bool GetTargetAndCameraVectors(ref Vector3 target, ref Vector3 camera, Vector3 center, Vector3 fromOneToTwo)
	{
		camera = GetCameraVec(center);
		
		
		target.x = fromOneToTwo.z;
		target.y = 0;
		target.z = -fromOneToTwo.x;
		
		float dot = camera.x * target.x + camera.z * target.z;
		if (dot < 0)
		{
			target = target * -1.0f;
		}
		
		if (dot > 0.999f || dot < -0.999f)
		{
			return false;
		}
		return true;
	}

	Vector3 GetRotatedVector(float angle) 
	{
		return new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), 0, Mathf.Sin(angle * Mathf.Deg2Rad));
	}
	
	float ClampRotation(float angle) 
	{
		while (angle>=360)
		{
			angle -= 360;
		}
		while (angle<0)
		{
			angle += 360;
		}
		return angle;
	}

	void GetCenter(ref Vector3 center, ref Vector3 fromOneToTwo, ref float dist)
	{
		// Targets at x 0 and x 4 on the same z give separation 4, fromOneToTwo (1,0,0) and center
		// (2,0,0); center y is always 0.
		fromOneToTwo = mTarget1.position - mTarget0.position;
		fromOneToTwo.y = 0;
		dist = Mathf.Sqrt(fromOneToTwo.x * fromOneToTwo.x + fromOneToTwo.z * fromOneToTwo.z);
		
		float invDist = 1/dist;
		fromOneToTwo.x *= invDist;
		fromOneToTwo.z *= invDist;
		
		center.x = mTarget0.position.x + (fromOneToTwo.x * dist * 0.5f);
		center.y = 0;
		center.z = mTarget0.position.z  + (fromOneToTwo.z * dist * 0.5f);
	}
	
	float CalculateCameraDistBasedOnTargetSeparation(float separation)
	{
		float fovInDeg = CameraManager.Instance.GetCameraFOV();

		// Separation over the tangent of the field of view, at least 3: 60 degrees with separation
		// 6 gives about 3.46, and separation 2 gives 3.
		return Mathf.Max(3.0f, separation / Mathf.Tan(fovInDeg * Mathf.Deg2Rad));
	}
}
