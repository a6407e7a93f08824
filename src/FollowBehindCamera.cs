/*
 * Keeps the camera trailing mTarget0 with two damped springs, one on horizontal distance and one
 * on yaw around the target. SetParams reads distance and height, then seeds distance and yaw from
 * the live camera pose given by CameraManager. Each frame both springs step, and the camera is
 * placed at that yaw and distance. The yaw spring aims opposite the target's movement since the
 * last frame.
 */
using UnityEngine;

public class FollowBehindCamera : BaseCamera
{
	float mDistVelocity;
	float mCurrentDist;

	Vector3 mLastTargetPos;

	float mCurrentRotation;
    float mAngularVelocity;

	float mDistSpringK = 30.0f;
	float mDistSpringDamp = 15.0f;

    float mTargetDist = 4.0f;
    float mAboveDist = 3.0f;

    float mAngularSpringK = 10.0f;
    float mAngularSpringDamp = 5.0f;

	public FollowBehindCamera () 
	{
	}

    public override void SetParams(Vector3 vParam1, Vector3 vParam2)
    {
        mTargetDist = vParam1.x;
        mAboveDist = vParam1.y;

		mLastTargetPos = mTarget0.position;
		Vector3 cameraPos = Vector3.zero;
		Vector3 cameraFwd = Vector3.zero;
		CameraManager.Instance.GetCameraPosAndAtDir(ref cameraPos, ref cameraFwd);
		cameraFwd.y = 0;
		cameraFwd.Normalize();
		cameraFwd *= -1;
		
		float x = cameraPos.x - mTarget0.position.x;
		float z = cameraPos.z - mTarget0.position.z;
		mCurrentDist = Mathf.Sqrt((x*x) + (z*z));
		mDistVelocity = 0;
		
		mCurrentRotation = GetVectorAngle(cameraFwd);
        mAngularVelocity = 0;
    }

	public override void GetPositionAndRotation(float dTime, ref Vector3 pos, ref Quaternion rotation, ref float roll) 
	{
		UpdateDist(dTime);
		UpdateRotation(dTime);

		Vector3 dir = GetRotatedVector(mCurrentRotation);
		pos = mTarget0.position + (dir * mCurrentDist);
		// Height is the target plus mAboveDist, but never less than 0.025 above the ground under
		// the camera.
		pos.y = Mathf.Max(mTarget0.position.y + mAboveDist, ArenaManager.Instance.GetGroundYValueAtLocation(pos) + 0.025f);

		Vector3 at = mTarget0.position;

		// Stored only after UpdateRotation, which measures movement from the previous value.
		mLastTargetPos = mTarget0.position;

		roll = mRoll;
		rotation = ConvertAtToQuaternion(pos, at);
	}

	/// <summary>
	/// Measures the live camera's horizontal distance rather than mCurrentDist. With a target of 4
	/// and a live distance of 5, deltaDist is -1 and, at rest, accel is -30, pulling inward.
	/// Position steps with the old velocity before the velocity is updated.
	/// </summary>
	void UpdateDist(float dTime)
	{
		Vector3 cameraPos = Vector3.zero;
		Vector3 cameraFwd = Vector3.zero;
		CameraManager.Instance.GetCameraPosAndAtDir(ref cameraPos, ref cameraFwd);

		float x = cameraPos.x - mTarget0.position.x;
		float z = cameraPos.z - mTarget0.position.z;
		float dist = Mathf.Sqrt((x*x) + (z*z));
		
		float deltaDist = mTargetDist - dist;
		
		float accel = (mDistSpringK * deltaDist) - (mDistVelocity * mDistSpringDamp);
		
		mCurrentDist += mDistVelocity * dTime;
		mDistVelocity += accel * dTime;
	}

	void UpdateRotation(float dTime)
	{
		Vector3 toTarget = Vector3.zero;
		Vector3 toCamera = Vector3.zero;
		if (GetTargetAndCameraVectors(ref toTarget, ref toCamera))
		{
			// Restarts from the live camera's yaw each frame, so only the angular velocity carries
			// over.
			mCurrentRotation = GetVectorAngle(toCamera);
			
			// work out angle between current and target
			float targetRotation = GetVectorAngle(toTarget);

			float deltaAngle = targetRotation - mCurrentRotation;

			// Takes the short way round: a target of 10 and a current of 350 give -340, which
			// becomes 20.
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
			// With no target movement only damping acts, so the yaw coasts to a stop.
			float accel = -1 * (mAngularVelocity * mAngularSpringDamp);
			mCurrentRotation = ClampRotation(mCurrentRotation + (mAngularVelocity * dTime));
			mAngularVelocity += accel * dTime;
		}
	}
	
	/// <summary>
	/// Returns true with target set to the unit horizontal direction opposite the last movement.
	/// Under 0.001 of movement, both outputs become the flattened, reversed camera forward and it
	/// returns false.
	/// </summary>
	bool GetTargetAndCameraVectors(ref Vector3 target, ref Vector3 camera)
	{
		target = mTarget0.position - mLastTargetPos;
		target.y = 0;
		float distance = target.magnitude;
		if (distance > 0.001f)
		{
			float invDist = -1.0f/distance;
			target = target * invDist;
			
			Vector3 cameraPos = Vector3.zero;
			Vector3 cameraFwd = Vector3.zero;
			CameraManager.Instance.GetCameraPosAndAtDir(ref cameraPos, ref cameraFwd);
			cameraFwd.y = 0;
			cameraFwd.Normalize();
			cameraFwd *= -1;
			camera = cameraFwd;
			return true;
		}
		else
		{
			Vector3 cameraPos = Vector3.zero;
			Vector3 cameraFwd = Vector3.zero;
			CameraManager.Instance.GetCameraPosAndAtDir(ref cameraPos, ref cameraFwd);
			cameraFwd.y = 0;
			cameraFwd.Normalize();
			cameraFwd *= -1;
			target = cameraFwd;
			
			camera = target;
			return false;
		}
	}

	float GetVectorAngle( Vector3 vec ) 
	{
		// Expects a unit xz vector: acos of x gives 0 to 180, and negative z mirrors it, so
		// (0,0,-1) gives 270.
		float angle = Mathf.Acos(vec.x) * Mathf.Rad2Deg;
		if (vec.z < 0)
		{
			angle = 360 - angle;
		}
		return angle;
	}

	Vector3 GetRotatedVector(float angle) 
	{
		// Inverse of GetVectorAngle: 270 gives (0,0,-1).
		return new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), 0, Mathf.Sin(angle * Mathf.Deg2Rad));
	}


	float ClampRotation(float angle) 
	{
		// Wraps into [0, 360), so 370 gives 10 and -30 gives 330.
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
}
