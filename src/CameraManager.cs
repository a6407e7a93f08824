using UnityEngine;

/// <summary>
/// Owns the game camera. Each fixed step the active camera behaviour (or the override) gives a
/// pose; a switch blends from the view at the switch to the new camera's over the given time, and
/// rendering interpolates between the last two steps.
/// </summary>
public class CameraManager
{
	private static CameraManager s_Instance;

	public static CameraManager Instance
	{
		get
		{
			if (s_Instance == null)
				s_Instance = new CameraManager();

			return s_Instance;
		}
	}

	const float kFieldOfView = 45.0f;

	const float kImpactDuration = 0.25f;
	const float kSmallImpact = 0.03f;
	const float kBigImpact = 0.1f;
	const float kImpactFrequency = 80.0f;

	Camera mCamera;
	RenderEffect mRenderEffect;
	Transform mOrigin;

	BaseCamera mActiveCamera;
	BaseCamera mOverrideCamera;

	Vector3 mPos;
	Quaternion mRot = Quaternion.identity;
	float mRoll;
	Vector3 mLastPos;
	Quaternion mLastRot = Quaternion.identity;

	Vector3 mBlendFromPos;
	Quaternion mBlendFromRot = Quaternion.identity;
	float mBlendFromRoll;
	float mBlendTime;
	float mBlendDuration;

	float mImpactTime;
	float mImpactStrength;

	/// <summary>
	/// Creates the game camera, with the light effects and the main light it drives.
	/// </summary>
	public void Initialize()
	{
		GameObject cameraObj = new GameObject("GameCamera");
		cameraObj.tag = "MainCamera";
		mCamera = cameraObj.AddComponent<Camera>();
		mCamera.fieldOfView = kFieldOfView;

		Light light = new GameObject("MainLight").AddComponent<Light>();
		light.type = LightType.Directional;
		mRenderEffect = cameraObj.AddComponent<RenderEffect>();
		mRenderEffect.MainLight = light;
		mRenderEffect.DefaultLightColor = light.color;
		mOrigin = new GameObject("CameraOrigin").transform;

		mActiveCamera = null;
		mOverrideCamera = null;
		mPos = mLastPos = Vector3.zero;
		mRot = mLastRot = Quaternion.identity;
		mRoll = 0;
		mBlendDuration = 0;
		mImpactTime = 0;
	}

	/// <summary>
	/// Makes a camera of the type its active one, blending from the current view over blendTime
	/// seconds (0 cuts). A camera given no target looks at the world origin.
	/// </summary>
	public void SetCamera(BaseCamera.CameraType type, Transform target0, Transform target1, float blendTime, Vector3 param1, Vector3 param2)
	{
		BaseCamera camera = CreateCamera(type);
		camera.SetTargets(target0 != null ? target0 : mOrigin, target1);
		camera.SetParams(param1, param2);
		mActiveCamera = camera;

		mBlendFromPos = mPos;
		mBlendFromRot = mRot;
		mBlendFromRoll = mRoll;
		mBlendTime = 0;
		mBlendDuration = blendTime;
	}

	public BaseCamera GetActiveCamera()
	{
		return mActiveCamera;
	}

	/// <summary>
	/// A camera used instead of the active one until this is called with null.
	/// </summary>
	public void SetCameraOverride(BaseCamera camera)
	{
		mOverrideCamera = camera;
	}

	/// <summary>
	/// Stops the active camera; the view holds where it is.
	/// </summary>
	public void KillCamera()
	{
		mActiveCamera = null;
		mBlendDuration = 0;
	}

	/// <summary>
	/// The automatic battle camera: following behind the local blade.
	/// </summary>
	public void SetToBattleDefault()
	{
		SetCamera(BaseCamera.CameraType.FOLLOWBEHIND, BladeManager.Instance.GetLocalBlade().transform, null, 1.0f, new Vector3(3, 2, 0), Vector3.zero);
	}

	/// <summary>
	/// Puts the camera back on the last step's pose, so the cameras see it as simulated rather than
	/// as rendered.
	/// </summary>
	public void StartUpdate()
	{
		mCamera.transform.position = mPos;
		mCamera.transform.rotation = mRot;
		mLastPos = mPos;
		mLastRot = mRot;
	}

	public void Update(float dTime)
	{
		if (mImpactTime > 0)
		{
			mImpactTime -= dTime;
		}

		BaseCamera camera = mOverrideCamera != null ? mOverrideCamera : mActiveCamera;
		if (camera == null)
		{
			return;
		}

		Vector3 pos = mPos;
		Quaternion rot = mRot;
		float roll = mRoll;
		camera.GetPositionAndRotation(dTime, ref pos, ref rot, ref roll);

		// The override is a cut; only the active camera blends in.
		if (mBlendDuration > 0 && camera == mActiveCamera)
		{
			mBlendTime += dTime;
			if (mBlendTime >= mBlendDuration)
			{
				mBlendDuration = 0;
			}
			else
			{
				float t = Mathf.SmoothStep(0.0f, 1.0f, mBlendTime / mBlendDuration);
				pos = Vector3.Lerp(mBlendFromPos, pos, t);
				rot = Quaternion.Slerp(mBlendFromRot, rot, t);
				roll = Mathf.Lerp(mBlendFromRoll, roll, t);
			}
		}

		mPos = pos;
		mRot = rot;
		mRoll = roll;
		mCamera.transform.position = mPos;
		mCamera.transform.rotation = mRot;
	}

	/// <summary>
	/// Places the rendered camera t (0..1) of the way from the last step's pose to this one's, with
	/// the roll and any impact shake.
	/// </summary>
	public void SetInterpolatedPos(float t)
	{
		Vector3 pos = Vector3.Lerp(mLastPos, mPos, t);
		Quaternion rot = Quaternion.Slerp(mLastRot, mRot, t) * Quaternion.AngleAxis(mRoll, Vector3.forward);
		if (mImpactTime > 0)
		{
			// A vertical shake that dies away over the impact.
			pos += (rot * Vector3.up) * (Mathf.Sin(mImpactTime * kImpactFrequency) * mImpactStrength * (mImpactTime / kImpactDuration));
		}
		mCamera.transform.position = pos;
		mCamera.transform.rotation = rot;
	}

	public void GetCameraPosAndAtDir(ref Vector3 pos, ref Vector3 atDir)
	{
		pos = mCamera.transform.position;
		atDir = mCamera.transform.forward;
	}

	public float GetCameraFOV()
	{
		return mCamera.fieldOfView;
	}

	/// <summary>
	/// Shakes the camera; big for spirit clashes.
	/// </summary>
	public void PlayCameraImpact(bool big)
	{
		mImpactTime = kImpactDuration;
		mImpactStrength = big ? kBigImpact : kSmallImpact;
	}

	public void SetLightToDark()
	{
		mRenderEffect.SetLightToDark();
	}

	public void PlayLightIntro(float duration)
	{
		mRenderEffect.PlayLightIntro(duration);
	}

	BaseCamera CreateCamera(BaseCamera.CameraType type)
	{
		switch (type)
		{
			case BaseCamera.CameraType.LOOKAT: return new LookAtCamera();
			case BaseCamera.CameraType.ORBIT: return new OrbitCamera();
			case BaseCamera.CameraType.FLYBY: return new FlyByCamera();
			case BaseCamera.CameraType.TRANSFORM: return new TransformCamera();
			case BaseCamera.CameraType.FOLLOW: return new FollowCamera();
			case BaseCamera.CameraType.FOLLOWBEHIND: return new FollowBehindCamera();
			case BaseCamera.CameraType.FRAME: return new FrameCamera();
			case BaseCamera.CameraType.TOPDOWN: return new TopDownCamera();
			default: return new FirstPersonCamera();
		}
	}
}
