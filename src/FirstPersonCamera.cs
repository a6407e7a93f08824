using UnityEngine;

/// <summary>
/// Looks past the first target at the second from behind the first. The camera backs off and
/// rises as the targets separate: the first parameter is the nearest (distance, height), the
/// second the farthest.
/// </summary>
public class FirstPersonCamera : BaseCamera
{
	Vector3 mNear;
	Vector3 mFar;

	public FirstPersonCamera()
	{
	}

	public override void SetParams(Vector3 vParam1, Vector3 vParam2)
	{
		mNear = vParam1;
		mFar = vParam2;
	}

	public override void GetPositionAndRotation(float dTime, ref Vector3 pos, ref Quaternion rotation, ref float roll)
	{
		Vector3 behind = mTarget0.position - mTarget1.position;
		behind.y = 0;
		float t = Mathf.InverseLerp(mNear.x, mFar.x, behind.magnitude);

		pos = mTarget0.position + behind.normalized * Mathf.Lerp(mNear.x, mFar.x, t);
		// Kept at least 0.025 above the ground under the camera.
		pos.y = Mathf.Max(mTarget0.position.y + Mathf.Lerp(mNear.y, mFar.y, t), ArenaManager.Instance.GetGroundYValueAtLocation(pos) + 0.025f);

		roll = mRoll;
		rotation = ConvertAtToQuaternion(pos, mTarget1.position);
	}
}
