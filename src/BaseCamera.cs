using UnityEngine;

/// <summary>
/// A camera behaviour that CameraManager evaluates once a step: up to two targets, two parameter
/// vectors that each type reads its own way, and the pose it wants the game camera to take.
/// </summary>
public class BaseCamera
{
	public enum CameraType
	{
		LOOKAT,
		ORBIT,
		FLYBY,
		TRANSFORM,
		FOLLOW,
		FOLLOWBEHIND,
		FRAME,
		TOPDOWN,
		FIRSTPERSON
	}

	/// <summary>
	/// The live game camera, as it stands before this step's pose is applied.
	/// </summary>
	protected Transform mCamera;
	protected Transform mTarget0;
	protected Transform mTarget1;
	protected float mRoll;

	public BaseCamera()
	{
		mCamera = Camera.main.transform;
	}

	public void SetTargets(Transform target0, Transform target1)
	{
		mTarget0 = target0;
		mTarget1 = target1;
	}

	public virtual void SetParams(Vector3 vParam1, Vector3 vParam2)
	{
	}

	/// <summary>
	/// Gives this step's pose. The default leaves the pose it is handed, so the camera holds still.
	/// </summary>
	public virtual void GetPositionAndRotation(float dTime, ref Vector3 pos, ref Quaternion rotation, ref float roll)
	{
	}

	public CameraType GetCameraType()
	{
		if (this is LookAtCamera) return CameraType.LOOKAT;
		if (this is OrbitCamera) return CameraType.ORBIT;
		if (this is FlyByCamera) return CameraType.FLYBY;
		if (this is TransformCamera) return CameraType.TRANSFORM;
		if (this is FollowCamera) return CameraType.FOLLOW;
		if (this is FollowBehindCamera) return CameraType.FOLLOWBEHIND;
		if (this is FrameCamera) return CameraType.FRAME;
		if (this is TopDownCamera) return CameraType.TOPDOWN;
		return CameraType.FIRSTPERSON;
	}

	protected Quaternion ConvertAtToQuaternion(Vector3 pos, Vector3 at)
	{
		return Quaternion.LookRotation(at - pos, Vector3.up);
	}

	/// <summary>
	/// Flat unit vector from the centre out to the live camera.
	/// </summary>
	protected Vector3 GetCameraVec(Vector3 centre)
	{
		Vector3 vec = mCamera.position - centre;
		vec.y = 0;
		return vec.normalized;
	}

	/// <summary>
	/// Heading of a flat vector in degrees, 0..360, measured from +x towards +z: (cos a, 0, sin a)
	/// gives a.
	/// </summary>
	protected float GetVectorAngle(Vector3 vec)
	{
		float angle = Mathf.Atan2(vec.z, vec.x) * Mathf.Rad2Deg;
		if (angle < 0)
		{
			angle += 360.0f;
		}
		return angle;
	}
}
