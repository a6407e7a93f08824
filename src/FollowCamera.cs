/*
 * Pulls the camera across the ground plane toward mTargetDist from mTarget0 with a damped spring
 * on its current position, then sets its height and aims it at the target. SetParams reads the
 * distance and the height above the target.
 */
using UnityEngine;

public class FollowCamera : BaseCamera
{
	Vector3 mVel = new Vector3();
	float mSpringK = 40.0f;
	float mSpringDamp = 15.0f;

    float mTargetDist = 4.0f;
    float mAboveDist = 3.0f;

	public FollowCamera() 
	{
	}

    public override void SetParams(Vector3 vParam1, Vector3 vParam2)
    {
        mTargetDist = vParam1.x;
        mAboveDist = vParam1.y;
    }

	public override void GetPositionAndRotation(float dTime, ref Vector3 pos, ref Quaternion rotation, ref float roll) 
	{
		Vector3 at = mTarget0.position;
		pos = mCamera.position;

		Vector3 delta = at - pos;
		float dist = Mathf.Sqrt(delta.x*delta.x + delta.z*delta.z);
		if (dist < 0.001f)
		{
			// we seem to be at the at position, this is not good, so find somewhere that's not going to cause us discomfort
			Vector3 cameraPos = Vector3.zero;
			Vector3 cameraFwd = Vector3.zero;
			CameraManager.Instance.GetCameraPosAndAtDir(ref cameraPos, ref cameraFwd);

			pos = cameraPos;
			at = cameraFwd;
			at += pos;
			return;
		}

		float invDist = 1/dist;
		delta.x *= invDist;
		delta.z *= invDist;
		
		// The spring acts along the unit horizontal direction to the target: at distance 6 with
		// mTargetDist 4, it is 80 toward the target, less damping.
		Vector3 accel = (delta * (mSpringK * (dist - mTargetDist))) - (mVel * mSpringDamp);

		pos = pos + (mVel * dTime);
		mVel += accel * dTime;

		// Height is the target plus mAboveDist, and at least 0.025 above the ground.
		pos.y = Mathf.Max(at.y + mAboveDist, ArenaManager.Instance.GetGroundYValueAtLocation(pos) + 0.025f);

		roll = mRoll;
		rotation = ConvertAtToQuaternion(pos, at);
	}
}
