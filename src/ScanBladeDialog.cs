/*
 * Reads a marker from the device camera and turns it into a reward, either a blade configuration
 * or an arena. Enter picks a camera and builds Id lookups of configurations and arenas. Update
 * then runs one of three modes each frame: the timed found screen for a detected blade, the found
 * screen for a detected arena, or the sweeping scan overlay, which searches the centre of each new
 * camera frame for exactly one marker. A reward the player already owns raises a popup instead,
 * and scanning resumes after DismissAlreadyScanned. Continue stores the reward. For a blade it
 * starts a battle with it; for an arena it starts the launch minigame with random blades.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ScanBladeDialog : DialogController
{
	/// <summary>
	/// Requested camera resolution. The device may deliver a different size, which Update reads
	/// into actualWidth and actualHeight on the first frame.
	/// </summary>
	public int requestWidth = 640;
	public int requestHeight = 480;

	public RawImage cameraImage;
	public GameObject scanningUI;
	public GameObject foundUI;
	public Text layerText;
	public Text diskText;
	public Text driverText;
	public Text arenaText;
	public RectTransform sweepLine;
	public RectTransform scanIcon;
	public HexGrid hexGrid;

	public CanvasGroup scanContainer;
	public CanvasGroup foundContainer;
	public GameObject foundOverlay;

	public GameObject bladeHeader;
	public GameObject arenaHeader;
	public Image arenaImage;

	public GameObject alreadyScannedPopup;

	private BladeIntro partsIntro;
	/// <summary>
	/// Position in the sweep cycle, kept in [0, 1) by the modulo in Update. In the first half the
	/// sweep line moves right, and in the second half it moves back left.
	/// </summary>
	private float scanState;
    /// <summary>
    /// Seconds since a blade or arena was detected. Enter resets it, and each found-screen step in
    /// Update fires once counter passes its delay constant.
    /// </summary>
    private float counter = 0;
	private ArenaDesc detectedArena;
	private BladeConfiguration detectedConfiguration;

	/// <summary>
	/// Sweep cycles per second, so one full right-and-back pass takes 1 / 0.75, about 1.33 seconds.
	/// </summary>
	private const float SWEEP_SPEED = 0.75f;
	/// <summary>
	/// The found container replaces the scan container once counter passes SUCCESS_DELAY +
	/// SUCCESS_FADE, 0.65 seconds after detection.
	/// </summary>
	private const float SUCCESS_DELAY = 0.5f;
	private const float SUCCESS_FADE = 0.15f;
	/// <summary>
	/// The camera stops 1.15 seconds after detection, and for a blade the parts intro also shows
	/// then. The blade header follows at 3.65 seconds and the arena header at 1.65.
	/// </summary>
	private const float PARTS_DELAY = 1.15f;
	private const float HEADER_DELAY = 3.65f;
	private const float ARENA_HEADER_DELAY = 1.65f;

	//Camera vars
	private bool isInitialized;
	/// <summary>
	/// The frame size the camera actually delivers, and the buffers sized from it, are set up on
	/// its first updated frame. isInitialized records that they exist, so Exit knows whether to
	/// release them.
	/// </summary>
	private int actualWidth;
	private int actualHeight;
	private Color32[] colorBuffer;
	private Texture2D texture;
	private OpenCVForUnity.Mat rgbaMat;
	private ArUcoDetector detector;
	
	private WebCamTexture webCamTexture;
	private WebCamDevice webCamDevice;
	
	/// <summary>
	/// Id-keyed lookups rebuilt on each Enter. A marker id plus one is looked up here, blades
	/// first.
	/// </summary>
	private Dictionary<int,BladeConfiguration> configurations;
	private Dictionary<int,ArenaDesc> arenas;
	
	public override void Enter()
	{
		// The parts intro is loaded fresh on every entry and stays hidden until Update reveals it
		// after a blade detection. Exit and Continue destroy it.
		partsIntro = GameObject.Instantiate(Resources.Load<BladeIntro>("UI/BladePartsIntro"));
		partsIntro.gameObject.SetActive(false);
		foundOverlay.SetActive(false);
		// Every element is put back into its scanning look, since a previous visit may have left
		// the found screen showing.
		hexGrid.Reset();
		sweepLine.gameObject.SetActive(true);
		counter = 0;
		scanContainer.alpha = 1;
		foundContainer.alpha = 0;
		bladeHeader.SetActive(false);
		arenaHeader.SetActive(false);
		foundUI.SetActive(false);
		scanningUI.SetActive(true);
		arenaImage.gameObject.SetActive(false);
		
		// A camera is chosen only when none is held, and Exit clears webCamTexture, so each entry
		// after an exit picks again. The first back-facing device wins and the first device
		// overall is the fallback. With no devices webCamTexture stays null, and Update never
		// reads a frame.
		if(webCamTexture == null)
		{
			detector = new ArUcoDetector();
			for (int idx = 0; idx < WebCamTexture.devices.Length; idx++)
			{
				if (!WebCamTexture.devices[idx].isFrontFacing)
				{
					webCamDevice = WebCamTexture.devices[idx];
					webCamTexture = new WebCamTexture(webCamDevice.name, requestWidth, requestHeight);
					break;
				}
			}
			
			if (webCamTexture == null && WebCamTexture.devices.Length > 0)
			{
				webCamDevice = WebCamTexture.devices[0];
				webCamTexture = new WebCamTexture(webCamDevice.name, requestWidth, requestHeight);
			}
		}
		
		if (webCamTexture != null)
		{
			webCamTexture.Play();
		}
		cameraImage.texture = webCamTexture;
		
		// If two entries share an Id, the later one replaces the earlier.
		configurations = new Dictionary<int, BladeConfiguration>();
		foreach (BladeConfiguration config in BladeManager.Instance.GetBladeConfigurations()) {
			configurations [config.Id] = config;
		}
		arenas = new Dictionary<int, ArenaDesc>();
		foreach (ArenaDesc arena in ArenaManager.Instance.GetArenaDescs()) {
			arenas [arena.Id] = arena;
		}
		base.Enter ();
		Entered ();
	}

	/// <summary>
	/// Clears the camera and detection state so the next Enter finds and initialises a camera
	/// again, and releases the parts intro and the frame buffers this entry made.
	/// </summary>
	public override void Exit(bool terminate)
	{
		base.Exit (terminate);
		if (webCamTexture != null)
		{
			webCamTexture.Stop();
		}
		webCamTexture = null;
		// rgbaMat and texture exist only after a first camera frame has been processed, so they
		// are released only in that case.
		if (isInitialized)
		{
			rgbaMat.release();
			GameObject.Destroy (texture);
		}
		isInitialized = false;
		if (partsIntro != null)
		{
			GameObject.Destroy (partsIntro.gameObject);
		}

		configurations = null;
		detectedConfiguration = null;
		detectedArena = null;
		Exited ();
	}

	private void Update ()
	{
        // Blade found: counter drives the timed reveal. The container alphas jump straight to 1
        // and 0 once counter passes 0.65 seconds.
        if(detectedConfiguration != null)
        {
            counter += Time.deltaTime;

            if (counter > SUCCESS_DELAY + SUCCESS_FADE) {
                float successElapsed = Mathf.Clamp01((counter - SUCCESS_DELAY) / SUCCESS_FADE);
                foundContainer.alpha = 1;
                scanContainer.alpha = 0;
            }
            if(counter > PARTS_DELAY)
            {
                webCamTexture.Stop();
                partsIntro.gameObject.SetActive(true);
            }
            // The activeSelf check means the header is switched on only once.
            if(counter > HEADER_DELAY && !bladeHeader.activeSelf)
            {
                bladeHeader.SetActive(true);
            }
        } else if(detectedArena != null) {
            // Arena found: the same container swap and camera stop as for a blade, but with no
            // parts intro. The header and arena thumbnail appear at 1.65 seconds.
            counter += Time.deltaTime;
            
            if (counter > SUCCESS_DELAY + SUCCESS_FADE) {
                float successElapsed = Mathf.Clamp01((counter - SUCCESS_DELAY) / SUCCESS_FADE);
                foundContainer.alpha = 1;
                scanContainer.alpha = 0;
            }
            if (counter > PARTS_DELAY) {
                webCamTexture.Stop();
            }
            if (counter > ARENA_HEADER_DELAY && !arenaHeader.activeSelf) {
                arenaHeader.SetActive(true);
                arenaImage.gameObject.SetActive(true);
            }
			
			
		} else if (!alreadyScannedPopup.activeSelf) {
			// Searching mode, which pauses while the already-scanned popup is up. At scanState
			// 0.25 the line sits at 0.25 * 2 * 636 - 318 = 0, the centre. At 0.75 it is at (1 -
			// 0.5) * 636 - 318 = 0 again on the way back, flipped by the negative x scale.
			scanState = (scanState + Time.deltaTime * SWEEP_SPEED) % 1f;
			if (scanState < 0.5f) {
                sweepLine.anchoredPosition = new Vector2(scanState * 2f * 636f - 318f, 0);
                sweepLine.localScale = new Vector3(1, 1, 1);
			} else {
                sweepLine.anchoredPosition = new Vector2((1f - (scanState - 0.5f) * 2f) * 636f - 318f, 0);
				sweepLine.localScale = new Vector3(-1, 1, 1);
			}
            // The icon turns in 12 steps of -60 degrees per sweep cycle, so it spins twice per
            // cycle. For example, scanState 0.5 gives rotIdx 6, which is -360 degrees.
            int rotIdx = Mathf.FloorToInt(scanState * 12);
            scanIcon.localEulerAngles = new Vector3(0, 0, rotIdx * -360f / 6f);
			
			//Camera Code
			
			if (webCamTexture == null || !webCamTexture.didUpdateThisFrame)
				return;
			
			// On the first updated frame, buffers are sized from the real frame and the image's
			// vertical scale is set to screenAspect / texAspect. For a 16:9 screen and a 640x480
			// feed that is 1.78 / 1.33, about 1.33, negated when the camera reports a vertically
			// mirrored picture.
			if (!isInitialized) {
				actualWidth = webCamTexture.width;
				actualHeight = webCamTexture.height;
				colorBuffer = new Color32[actualWidth * actualHeight];
				rgbaMat = new OpenCVForUnity.Mat (actualHeight, actualWidth, OpenCVForUnity.CvType.CV_8UC4);
				texture = new Texture2D(actualWidth, actualHeight, TextureFormat.RGBA32, false);
				float screenAspect = (float)Screen.width / Screen.height;
				float texAspect = (float)actualWidth / actualHeight;
				float vertFlip = webCamTexture.videoVerticallyMirrored ? -1 : 1f;
				cameraImage.rectTransform.localScale = new Vector3 (1f, screenAspect / texAspect * vertFlip, 1f);
				isInitialized = true;
				cameraImage.color = Color.white;
			}
			// Counter-rotates the image by the angle the camera reports, reread on every frame.
			cameraImage.rectTransform.localEulerAngles = new Vector3(0, 0, -webCamTexture.videoRotationAngle);
			
			// Only a centred square one third of the frame height on a side is searched. For
			// 640x480 the side is 160 and xOffset is 240, covering rows 160 to 320 and columns 240
			// to 400.
			OpenCVForUnity.Utils.webCamTextureToMat (webCamTexture, rgbaMat, colorBuffer);
			int side = actualHeight / 3;
			int xOffset = (actualWidth - side) / 2;
			OpenCVForUnity.Mat centreSquare = rgbaMat.submat (side, side + side, xOffset, xOffset+side); 
			List<ArUcoMarker> markers = detector.detectMarkers (centreSquare);
			centreSquare.release();
			// Frames with zero or several markers are ignored. The lookup code is the marker id
			// plus one, so marker 0 maps to Id 1. Blade configurations are tried before arenas,
			// and a miss in both leaves both fields null.
			if (markers.Count == 1) {
				int code = markers [0].id + 1;
				if (configurations.TryGetValue (code, out detectedConfiguration) || arenas.TryGetValue (code, out detectedArena)) {
					if (detectedConfiguration != null) {
						// An owned blade or unlocked arena clears the detection again, so the
						// found mode never starts. It also raises the popup, which halts scanning
						// until DismissAlreadyScanned.
						if (PlayerSaveDataManager.Instance.HasBladeBeenScanned(detectedConfiguration)) {
							alreadyScannedPopup.SetActive (true);
							detectedConfiguration = null;
							return;
						} else {
							partsIntro.LoadDescription(detectedConfiguration.GetTopPartId(), detectedConfiguration.GetMiddlePartId(), detectedConfiguration.GetBottomPartId());
							layerText.text = detectedConfiguration.Layer.PartName.ToUpper();
						}
					} else if (detectedArena != null) {
						if (PlayerSaveDataManager.Instance.IsArenaUnlocked(detectedArena.Id)) {
							alreadyScannedPopup.SetActive (true);
							detectedArena = null;
							return;
						}
						else {
							arenaText.text = detectedArena.ArenaName.ToUpper();
							arenaImage.sprite = Resources.Load<Sprite>("UI/ArenaIcons/Thumbs/" + detectedArena.Thumbnail);

						}
					}
					
					// Reached for any new blade or arena. The scan overlay locks and the found
					// screen shows, while counter, zeroed in Enter, starts counting on the next
					// Update.
					sweepLine.gameObject.SetActive(false);
					hexGrid.Lock();
					foundUI.SetActive(true);
					scanningUI.SetActive(false);
					foundOverlay.SetActive(true);
				}
				
			}
			
		}



	}

	public void DismissAlreadyScanned ()
	{
		alreadyScannedPopup.SetActive (false);
	}

	public void Back ()
	{
		GameStateManager.Instance.SwitchToState(BaseState.StateType.CHOOSEBLADE, -1);
	}

	public void Continue ()
	{
        // Blade reward: the player fights with the scanned parts at stats 10, 10, 10 against
        // random parts at 1, 1, 1. The copy saved to the player's collection uses 1, 1, 1 and
        // keeps the configuration Id, and it is saved before the battle begins.
        if(detectedConfiguration != null)
        {
            //Needs to be destroyed so the resources get unloaded
            GameObject.Destroy (partsIntro.gameObject);

            BladeDescription playerBladeDesc = new BladeDescription (detectedConfiguration.Layer.GetBladePartId(), detectedConfiguration.Disk.GetBladePartId(), detectedConfiguration.Driver.GetBladePartId(), 10, 10, 10);
            BladeManager.Instance.SetLocalBlade(BladeManager.Instance.CreateBeyBlade(0, true, playerBladeDesc));
            
            BladePartId enemyTop = null;
            BladePartId enemyMiddle = null;
            BladePartId enemyBottom = null;
            BladeManager.Instance.GetRandomParts(ref enemyTop, ref enemyMiddle, ref enemyBottom);
            BladeDescription enemyData = new BladeDescription (enemyTop, enemyMiddle, enemyBottom, 1, 1, 1);
            BladeManager.Instance.SetRemoteBlade(BladeManager.Instance.CreateBeyBlade(1,true,enemyData));
            
            
            BladeDescription newBlade = new BladeDescription(detectedConfiguration.Layer.GetBladePartId(), detectedConfiguration.Disk.GetBladePartId(), detectedConfiguration.Driver.GetBladePartId(), 1, 1, 1);
            newBlade.Id = detectedConfiguration.Id;
            PlayerSaveDataManager.Instance.AddBlade(newBlade, true);
            AnalyticsManager.Instance.RecordBladePurchase(detectedConfiguration.ProjectNumItemName, detectedConfiguration.Id, true);
            
            PlayerSaveDataManager.Instance.SavePlayerData();
            BeginLaunch();
        } else if(detectedArena != null) {

            PlayerSaveDataManager.Instance.UnlockArena(detectedArena.Id);
            PlayerSaveDataManager.Instance.SavePlayerData();
            AnalyticsManager.Instance.RecordArenaPurchase(detectedArena.Id, true);
            PlayLaunchMinigame ();

        }

		
	}

	/// <summary>
	/// Builds two random blades, reusing the three part variables for the enemy once the player's
	/// blade is made. It then resets the shared match state and switches to LAUNCH. The stored
	/// current arena is applied only when it is non-negative.
	/// </summary>
	private void PlayLaunchMinigame ()
	{
		BladePartId playerTop = null;
		BladePartId playerMiddle = null;
		BladePartId playerBottom = null;
		BladeManager.Instance.GetRandomParts(ref playerTop, ref playerMiddle, ref playerBottom);
		BladeDescription playerBladeDesc = new BladeDescription (playerTop, playerMiddle, playerBottom, 1, 1, 1);
		BladeManager.Instance.SetLocalBlade(BladeManager.Instance.CreateBeyBlade(0, true, playerBladeDesc));
		
		BladeManager.Instance.GetRandomParts(ref playerTop, ref playerMiddle, ref playerBottom);
		BladeDescription enemyData = new BladeDescription (playerTop, playerMiddle, playerBottom, 1, 1, 1);
		BladeManager.Instance.SetRemoteBlade(BladeManager.Instance.CreateBeyBlade(1,true,enemyData));
		
		if (PlayerSaveDataManager.Instance.CurrentArena >= 0) {
			ArenaManager.Instance.SetCurrentArena (PlayerSaveDataManager.Instance.CurrentArena);
		}
		
		BeyBlade playerBlade = BladeManager.Instance.GetLocalBlade();
		BeyBlade enemyBlade = BladeManager.Instance.GetRemoteBlade();
		playerBlade.Reset();
		enemyBlade.Reset();
		NetworkVariableManager.Instance.ResetAndSync();
		
		ArenaManager.Instance.ShowArena(true);
		MatchManager.Instance.NewRound();
		ArenaManager.Instance.PlayIntroAnim(0.01f);
		CameraManager.Instance.PlayLightIntro(0.01f);
		
		UIManager.Instance.FadeIn(true, true, 1f);
		
		GameStateManager.Instance.SwitchToState(BaseState.StateType.LAUNCH, 1);
	}
	
	/// <summary>
	/// The same match reset as PlayLaunchMinigame, but with the blades Continue already set. It
	/// switches to BATTLE and then launches both blades at once.
	/// </summary>
	private void BeginLaunch () 
	{
		BeyBlade playerBlade = BladeManager.Instance.GetLocalBlade();
		BeyBlade enemyBlade = BladeManager.Instance.GetRemoteBlade();
		playerBlade.Reset();
		enemyBlade.Reset();
		
		NetworkVariableManager.Instance.ResetAndSync();
		
		ArenaManager.Instance.ShowArena (true);
		MatchManager.Instance.NewRound();
		ArenaManager.Instance.PlayIntroAnim(0.01f); 
		CameraManager.Instance.PlayLightIntro (0.01f);
		
		UIManager.Instance.FadeIn(true, true, 1f);
		
		GameStateManager.Instance.SwitchToState(BaseState.StateType.BATTLE, 1);
		// The blades are placed from the camera, which still holds the blade room's view: it is cut
		// to the arena's launch view first.
		CameraManager.Instance.SetCamera (BaseCamera.CameraType.ORBIT, ArenaManager.Instance.ArenaRoot.transform, null, 0.0f, new Vector3 (0.0f, 9.0f, 1.0f), new Vector3 (0.01f, 0.0f, 0.0f));
		CameraManager.Instance.Update (0.0f);
		CameraManager.Instance.SetCamera (BaseCamera.CameraType.FIRSTPERSON, BladeManager.Instance.GetLocalBlade().transform, BladeManager.Instance.GetRemoteBlade().transform,
		                                  0.001f, new Vector3 (1.5f, 0.75f, 0f), new Vector3 (7f, 3.5f, 0f));
		
		LaunchBlades ();
	}

	/// <summary>
	/// Places both blades two units in front of the camera and half a unit lower, then launches
	/// them at speed 50 after a turn of 4 radians (about 229.2 degrees), one way for the player and
	/// the other for the enemy. The enemy start is the player's start mirrored through the world's
	/// vertical axis, with x and z negated, so (2, 1, -5) becomes (-2, 1, 5). The look direction is
	/// mirrored the same way.
	/// </summary>
	private void LaunchBlades ()
	{
		float playerXSign = 1f;
		float enemyXSign = -1f;
		Vector3 launchPos = Vector3.zero;
		Vector3 lookAt = Vector3.forward;
		CameraManager.Instance.GetCameraPosAndAtDir(ref launchPos,ref lookAt);
		launchPos = launchPos + lookAt * 2f;
		launchPos.y = launchPos.y - 0.5f;

		BeyBlade playerBlade = BladeManager.Instance.GetLocalBlade();
		playerBlade.gameObject.SetActive (true);
		playerBlade.SetState (BeyBlade.BeyBladeState.ACTIVE);
		Quaternion launchDir = new Quaternion ();
		float yAng = playerXSign * 4f * Mathf.Rad2Deg;
		launchDir.eulerAngles = new Vector3 (0f, yAng, 0f);
		Vector3 dir = launchDir * lookAt;
		playerBlade.MoveComponent.Launch(launchPos, dir, 50f);
		
		launchPos.x = launchPos.x * -1f;
		launchPos.z = launchPos.z * -1f;
		lookAt.x = lookAt.x * -1f;
		lookAt.z = lookAt.z * -1f;
		
		BeyBlade enemyBlade = BladeManager.Instance.GetRemoteBlade();
		enemyBlade.gameObject.SetActive (true);
		enemyBlade.SetState (BeyBlade.BeyBladeState.ACTIVE);
		yAng = enemyXSign * 4f * Mathf.Rad2Deg;
		launchDir.eulerAngles = new Vector3 (0f, yAng, 0f);
		dir = launchDir * lookAt;
		enemyBlade.MoveComponent.Launch(launchPos, dir, 50f);
		
		AIBrain.Instance.StartMatch ();
		CameraManager.Instance.SetCamera (BaseCamera.CameraType.FIRSTPERSON, BladeManager.Instance.GetLocalBlade().transform, BladeManager.Instance.GetRemoteBlade().transform,
		                                  0.001f, new Vector3 (1.5f, 0.75f, 0f), new Vector3 (7f, 3.5f, 0f));
	}
}
