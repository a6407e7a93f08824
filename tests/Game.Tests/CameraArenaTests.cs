/*
 * Drives the camera manager and the arena floor by hand at a fixed 60 Hz step, with no game loop
 * running them. Setup resets the player loop before it initialises the two managers, so each test
 * that calls it starts from fresh camera and arena state. The floor test skips Setup and only
 * reads heights. RunCamera calls StartUpdate before every Update. CameraPos and the tests read the
 * view back through GetCameraPosAndAtDir.
 */
using UnityEngine;
using Xunit;

public class CameraArenaTests
{
	/// <summary>
	/// One frame at 60 Hz. RunCamera(0.5f) is therefore 30 steps and RunCamera(kStep) is exactly
	/// one.
	/// </summary>
	const float kStep = 1.0f / 60.0f;

	static void Setup()
	{
		PlayerLoop.Reset();
		CameraManager.Instance.Initialize();
		ArenaManager.Instance.Initialize();
	}

	static void RunCamera(float seconds)
	{
		// Rounding turns the float quotient into a whole step count. For 0.5 / (1/60) it gives 30,
		// even if the division lands a hair under 30.
		for (int i = 0; i < Mathf.RoundToInt(seconds / kStep); i++)
		{
			CameraManager.Instance.StartUpdate();
			CameraManager.Instance.Update(kStep);
		}
	}

	static Vector3 CameraPos()
	{
		// Both vectors are zeroed because ref arguments must be assigned before the call.
		Vector3 pos = Vector3.zero, dir = Vector3.zero;
		CameraManager.Instance.GetCameraPosAndAtDir(ref pos, ref dir);
		return pos;
	}

	[Fact]
	public void FloorIsABowlLowestAtTheCentre()
	{
		ArenaManager arena = ArenaManager.Instance;
		// The query at the centre is taken at y = 5, yet 0 is expected, so the height has to come
		// from x and z alone.
		float centre = arena.GetGroundYValueAtLocation(new Vector3(0, 5, 0));
		float near = arena.GetGroundYValueAtLocation(new Vector3(2, 0, 0));
		float far = arena.GetGroundYValueAtLocation(new Vector3(0, 0, -6));

		Assert.Equal(0.0f, centre);
		// The distances from the centre are 2 for near and 6 for far, so the floor must rise as it
		// moves outward.
		Assert.True(near > centre && far > near);
		// The same height all round at one distance from the centre.
		Assert.Equal(near, arena.GetGroundYValueAtLocation(new Vector3(0, 0, -2)), 5);
	}

	[Fact]
	public void CameraSwitchBlendsFromTheOldViewOverTheGivenTime()
	{
		Setup();
		Vector3 a = new Vector3(0, 2, -10);
		Vector3 b = new Vector3(10, 4, 0);
		// A blend time of 0 makes the switch immediate, which is why a single step is enough to
		// reach a exactly.
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.LOOKAT, null, null, 0, a, Vector3.zero);
		RunCamera(kStep);
		Assert.True(CameraPos() == a);

		// The blend takes one second. a and b are about 14.3 apart, so after 30 of its 60 steps
		// the view must sit more than 1 unit from both ends.
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.LOOKAT, null, null, 1.0f, b, Vector3.zero);
		RunCamera(0.5f);
		Vector3 halfway = CameraPos();
		Assert.True(Vector3.Distance(halfway, a) > 1.0f && Vector3.Distance(halfway, b) > 1.0f);

		// This brings the total to 60 steps, the full second, so the blend must have landed
		// exactly on b.
		RunCamera(0.5f);
		Vector3 pos = Vector3.zero, dir = Vector3.zero;
		CameraManager.Instance.GetCameraPosAndAtDir(ref pos, ref dir);
		Assert.True(pos == b);
		// The view at b looks at the origin, so the direction is the unit vector from b toward
		// zero.
		Assert.True(dir == -b.normalized);
		Assert.Equal(BaseCamera.CameraType.LOOKAT, CameraManager.Instance.GetActiveCamera().GetCameraType());
	}

	[Fact]
	public void KilledCameraHoldsTheView()
	{
		Setup();
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.ORBIT, ArenaManager.Instance.ArenaRoot.transform, null, 0, new Vector3(0, 9, 1), new Vector3(0.25f, 0, 0));
		RunCamera(0.5f);
		Vector3 held = CameraPos();

		// Killing the camera leaves no active camera, but the last view is kept rather than reset.
		CameraManager.Instance.KillCamera();
		RunCamera(0.5f);
		Assert.Null(CameraManager.Instance.GetActiveCamera());
		Assert.True(CameraPos() == held);
	}

	[Fact]
	public void FrameCameraStartsFromTheDistanceOfTheView()
	{
		Setup();
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.LOOKAT, null, null, 0, new Vector3(0, 2, -10), Vector3.zero);
		RunCamera(kStep);
		// The two targets sit 2 apart around the origin. The earlier LOOKAT view was 10 from the
		// origin horizontally, so after one step the framing camera must still be over 9 away.
		Transform one = new GameObject("One").transform, two = new GameObject("Two").transform;
		one.position = new Vector3(-1, 0, 0);
		two.position = new Vector3(1, 0, 0);

		CameraManager.Instance.SetCamera(BaseCamera.CameraType.FRAME, one, two, 0, Vector3.zero, Vector3.zero);
		RunCamera(kStep);
		Vector3 pos = CameraPos();
		Assert.True(new Vector3(pos.x, 0, pos.z).magnitude > 9.0f);
	}

	[Fact]
	public void TransformCameraMovedAtOnceDuringABlendStaysWhereItWasPut()
	{
		Setup();
		Vector3 a = new Vector3(0, 2, -10);
		Vector3 b = new Vector3(10, 4, 0);
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0, a, Vector3.zero);
		// A TRANSFORM camera is a TransformCamera, which gives access to MoveCamera.
		TransformCamera camera = (TransformCamera)CameraManager.Instance.GetActiveCamera();

		// Starts a one-second linear move to b. Halfway through, a zero-time move back to a must
		// replace it, and a further second must not carry the old move on. The second pass repeats
		// this with the Vector3 rotation argument.
		camera.MoveCamera(b, Quaternion.identity, 50, 1.0f, TransformCamera.LerpType.LINEAR);
		RunCamera(0.5f);
		camera.MoveCamera(a, Quaternion.identity, 50, 0, TransformCamera.LerpType.LINEAR);
		RunCamera(1.0f);
		Assert.True(CameraPos() == a);

		camera.MoveCamera(b, Vector3.zero, 50, 1.0f, TransformCamera.LerpType.LINEAR);
		RunCamera(0.5f);
		camera.MoveCamera(a, Vector3.zero, 50, 0, TransformCamera.LerpType.LINEAR);
		RunCamera(1.0f);
		Assert.True(CameraPos() == a);
	}

	[Fact]
	public void LightFlashEndsOnTheColourAndDarknessSetBeforeIt()
	{
		Setup();
		// One frame is waited so the effect on the main camera has run before it is driven.
		RenderEffect effect = Camera.main.GetComponent<RenderEffect>();
		PlayerLoop.Wait(kStep);

		effect.SetLightColor(new Color(1, 0, 0));
		// The one-second wait must outlast the flash. After it, the red set beforehand has to be
		// back, not white.
		effect.PlayLightFlash(Color.white, 3.0f, 0.5f);
		PlayerLoop.Wait(1);
		Assert.Equal(new Color(1, 0, 0), effect.MainLight.color);

		// After the light is set dark, the flash must end at intensity 0 rather than at the level
		// the flash used.
		effect.SetLightToDark();
		effect.PlayLightFlash(Color.white, 3.0f, 0.5f);
		PlayerLoop.Wait(1);
		Assert.Equal(0.0f, effect.MainLight.intensity);
	}
}
