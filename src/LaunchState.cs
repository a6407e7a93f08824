/*
 * Runs the launch phase before a battle. It resets the round and plays an intro camera fly-by on
 * round one, or goes straight to the launcher on later rounds. It builds a camera-attached
 * launcher with a generated arc mesh and lets the player steer the aim while the rip mini-game
 * dialog collects power. Readiness is exchanged through network state-change messages. Once
 * counting down, after the launch time plus the wait time, a launch message carries both sides'
 * angle and power, and its handler spawns and launches both blades before switching to battle or,
 * when scanning, ending the state itself.
 */
using UnityEngine;

public class LaunchState : BaseState
{
    /// <summary>
    /// Seconds of countdown before the battle or tutorial dialog appears; GetTimeLeft counts down
    /// to this value.
    /// </summary>
    public const float k_LaunchTime = 5.0f;
	/// <summary>
	/// Extra seconds after k_LaunchTime before the launch message goes out, so the launch happens
	/// at 6.9 seconds of countdown.
	/// </summary>
	public const float k_WaitTime = 1.9f;
    private const float k_LauncherYPos = -0.1f;
    private const float k_LauncherZPos = -0.4f;
    /// <summary>
    /// Texture scroll per second on the arc; it is negative, so the wrapped offset runs through
    /// (-1, 0].
    /// </summary>
    private const float k_UVAnimSpeed = -1.73313f;
    /// <summary>
    /// Length along local z covered by the arc mesh, split evenly over its segments.
    /// </summary>
    private const float k_LauncherArcDist = 32.0f;
    /// <summary>
    /// Final value of the line material's _Dist, reached at the end of launcher phase 2.
    /// </summary>
    private const float k_LauncherViewDistMax = 35.0f;
    private const float k_LauncherIntroAnimDuration = 0.6f;
    private const float k_LaunchLineIntroAnimDuration = 0.6f;

    /// <summary>
    /// Set by BeginCountdown; only then does Update advance mTime toward the launch.
    /// </summary>
    private bool mCountingDown = false;
    private bool mRemoteReady = false;
    private bool mLocalReady = false;
    private float mTime = 0.0f;
    private float mStartTiltX = 0.0f;
    private float mStartTiltY = 0.0f;
    /// <summary>
    /// Mode passed to StartState: 0 is a battle, 1 scanning and 2 tutorial, as read by IsScanning,
    /// IsInTutorial and the dialog choice in Update.
    /// </summary>
    private int mParameter = 0;
    private bool mActive = true;
    /// <summary>
    /// Set once EndState has destroyed the launcher and unregistered the handlers. It stops
    /// UpdateLauncherArc from touching destroyed objects and sends a second EndState call to the
    /// scanning teardown branch.
    /// </summary>
    private bool cleaned = false;
    /// <summary>
    /// Player aim, kept in [-0.5, 0.5]. It drives where the launcher sits and, multiplied by 4 and
    /// read as radians, the launch direction.
    /// </summary>
    private float mCameraAngle = 0.0f;
    private float mLaunchPower = 0.0f;
    private GameObject mLauncher = null;
    private GameObject mLauncherObj = null;
    private GameObject mLauncherLine = null;
    private Material mLauncherLineMat = null;
    private float mLaunchArcUVOffset = 0.0f;
    private float mLauncherViewDist = 0.0f;
    private float mLauncherViewDistAnimTime = 0.0f;
    /// <summary>
    /// Launcher intro phase: 0 idle, 1 launcher rises into view, 2 aim tilt applies and the line
    /// extends, 3 steady.
    /// </summary>
    private int mAnimateLauncherState = 0;
    private MeshRenderer mLaunchArcRenderer = null;
    private RipMiniGame mRipMiniGame = null;
    private bool mPlayingFlyBy = false;
	private bool mStartedBattleDialog = false;
	
    /// <summary>
    /// Per-step driver. It advances the countdown and fires the launch, lets the player steer the
    /// aim, and either animates the launcher or waits for the fly-by to finish. Once mActive is
    /// cleared after the launch is sent, none of this body runs again.
    /// </summary>
    public override void Update(float dTime)
    {
        if (mActive)
        {
            if (mCountingDown)
            {
                mTime += dTime;

				// The dialog flag makes this fire once; mode 1 shows no dialog but still sets the
				// flag.
				if (mTime >= LaunchState.k_LaunchTime && !mStartedBattleDialog)
				{
					if (mParameter == 0)
					{
						DialogManager.Instance.Show("BattleDialog");
					}
					else if (mParameter == 2)
					{
						DialogManager.Instance.Show("TutorialDialog");
					}
					mStartedBattleDialog = true;
				}
				
				// Reached at 6.9 seconds. A multiplayer client sends its own angle and power in
				// the client fields, with zeros in the server fields. A multiplayer server sends
				// nothing here and launches when the client's message arrives.
				if (mTime >= LaunchState.k_LaunchTime + LaunchState.k_WaitTime)
                {
					if (NetworkConnectionManager.Instance.IsMultiplayer())
					{
						// Send the server a variable update to get client in motion
						if (NetworkConnectionManager.Instance.IsClient())
						{
							NetworkMessageManager.Instance.SendMessage(EngineMessageTypes.MESSAGE_LAUNCH_BLADES, new LaunchBladesMessage(0.0f, 0.0f, mCameraAngle, mLaunchPower));
						}
					}
					else if (!NetworkConnectionManager.Instance.IsMultiplayer())
					{
						// Single player makes up the opponent: an aim of magnitude 0.25 to 0.5
						// with a random sign, and a power of 0.5 to 1.0, both in the client
						// fields. The player's aim and power go in the server fields, which
						// HandleLaunchBladesMessage reads as local.
						float clientTilt = 0.25f + (UnityEngine.Random.value * 0.25f);
						if (UnityEngine.Random.value < 0.5f)
						{
							clientTilt *= -1.0f;
						}

						NetworkMessageManager.Instance.SendMessage(EngineMessageTypes.MESSAGE_LAUNCH_BLADES, new LaunchBladesMessage(mCameraAngle, mLaunchPower, clientTilt, UnityEngine.Random.Range(0.5f, 1.0f)));
					}
					// Clearing this ends all further work in Update, so the launch message is sent
					// only once.
					mActive = false;
                }
            }

            BaseCamera activeCam = CameraManager.Instance.GetActiveCamera();
            if (activeCam != null && mRipMiniGame != null)
            {
                if (activeCam.GetCameraType() == BaseCamera.CameraType.FLYBY ||
                    activeCam.GetCameraType() == BaseCamera.CameraType.ORBIT)
                {
                    // Steering works only while the mini-game allows movement and until the local
                    // player has confirmed ready.
                    if (mRipMiniGame.CanMove() && !mLocalReady)
                    {
                        // diff the touch vector and apply it
                        Vector2 diff = InputManager.Instance.GetAxisDelta();
                        // Horizontal input moves the aim slowly: a delta of 100 over a 0.02 s step
                        // adds 0.2. The mini-game receives the aim doubled, a range of -1 to 1.
                        mCameraAngle += dTime * 0.1f * diff.x;
                        mCameraAngle = Mathf.Clamp(mCameraAngle, -0.5f, 0.5f);
                        mRipMiniGame.SetLaunchPosition(mCameraAngle * 2.0f);
                    }
                }
            }

            if (!mPlayingFlyBy)
            {
                // Scrolls the arc texture. Subtracting the truncated integer keeps only the
                // fractional part, so -1.2 becomes -0.2 and the value never grows without bound.
                mLaunchArcUVOffset += k_UVAnimSpeed * dTime;
                mLaunchArcUVOffset = mLaunchArcUVOffset - (int)mLaunchArcUVOffset;
                mLaunchArcRenderer.material.mainTextureOffset = new Vector2(0, mLaunchArcUVOffset);
                UpdateLauncherArc();
            }
            else
            {
                // In this branch the active camera is taken to be the fly-by set up by
                // StartCamera(true).
                FlyByCamera curFlyByCam = (FlyByCamera)(CameraManager.Instance.GetActiveCamera());
                if (curFlyByCam.GetTimeFactor() >= 1.0f)
                {
                    // Fly-by finished, so the launcher is built here, before _Dist is reset on the
                    // line material it creates. Phase 1 is set directly because
                    // StartMiniGame(false) does no fade and so never reaches FadeInComplete.
                    mPlayingFlyBy = false;
                    BuildLauncherArc();
                    AudioManager.Instance.PlayCue("Audio/Cues/LauncherAppear", 400, true);
                    mLauncherLineMat.SetFloat("_Dist", 0.0f);
                    mLauncherViewDistAnimTime = 0.0f;
                    mAnimateLauncherState = 1;
                    StartMiniGame(false);
                }
            }
        }
    }

    public bool IsInTutorial()
    {
        return mParameter == 2;
    }

    public bool IsScanning()
    {
        return mParameter == 1;
    }

    /// <summary>
    /// Entry point for each round's launch phase. It resets readiness and timing, records the
    /// starting tilt and registers both network handlers. Round one plays the fly-by and builds the
    /// launcher later in Update; later rounds build it at once.
    /// </summary>
    public override void StartState(int parameter)
    {
        cleaned = false;
        MusicManager.Instance.Play("Theme_BattleRoundIntro", true);
        mParameter = parameter;
        mActive = true;
		mStartedBattleDialog = false;
		
        mTime = 0.0f;
        mRemoteReady = false;
        mLocalReady = false;
        ArenaManager.Instance.ShowArena(true);

        SetupRound();

        // Let's kick off the tilt collection
        Vector2 accel = InputManager.Instance.GetAccel();
        mStartTiltX = accel.x;
        mStartTiltY = accel.y;

        mCameraAngle = 0.0f;

        // The validator is registered together with the launch handler; EndState removes both
        // registrations.
        NetworkMessageManager.Instance.RegisterMessageHandler(EngineMessageTypes.MESSAGE_LAUNCH_BLADES, new LaunchBladesMessage(), HandleLaunchBladesMessage, ValidateLaunchBladesMessage);
        NetworkMessageManager.Instance.RegisterMessageHandler(EngineMessageTypes.MESSAGE_STATE_CHANGE, new StateChangeMessage(), HandleStateChangeMessage);

        if (MatchManager.Instance.GetCurrentRound() == 1)
        {
            StartCamera(true);
            AudioManager.Instance.PlayCue("Audio/Cues/Battle_Intro", 0, false);
        }
        else
        {
            AudioManager.Instance.PlayCue("Audio/Cues/LauncherAppear", 1400, true);
            // Must run before StartCamera(false), which writes to the line material this call
            // creates.
            BuildLauncherArc();
            StartCamera(false);
            StartMiniGame(true);
        }
    }

    /// <summary>
    /// The first call destroys the launcher and, if the arc was built, its mesh and line material;
    /// it also hides the mini-game and unregisters the handlers. A later call, once cleaned, only
    /// does the scanning teardown: it clears power-ups, stops the AI and hides the unlock dialog.
    /// In scanning mode, HandleLaunchBladesMessage makes the first call itself.
    /// </summary>
    public override void EndState()
    {
        if (!cleaned)
        {
            //Make GameObjects Unparented, then destroy them. 
            //Ensures that during destroy all adjacent RectTransforms are safely updated. 
            mLauncher.transform.SetParent(null);
            if (mLaunchArcRenderer != null)
            {
                // The arc's mesh and line material were made for this launcher alone.
                MonoBehaviour.Destroy(mLaunchArcRenderer.GetComponent<MeshFilter>().sharedMesh);
                MonoBehaviour.Destroy(mLauncherLineMat);
            }
            MonoBehaviour.Destroy(mLauncher);
            mLauncher = null;
            DialogManager.Instance.Hide("RipMiniGame");

            NetworkMessageManager.Instance.UnregisterMessageHandler(EngineMessageTypes.MESSAGE_LAUNCH_BLADES);
            NetworkMessageManager.Instance.UnregisterMessageHandler(EngineMessageTypes.MESSAGE_STATE_CHANGE);
            cleaned = true;
        }
        else if (IsScanning())
        {
            PowerUpManager.Instance.Clear();
            AIBrain.Instance.StopMatch();

            DialogManager.Instance.Hide("ScanArenaUnlockDialog");
        }
    }

    /// <summary>
    /// Headless variant used with SimulateUpdate: it only sets up the round, with no camera,
    /// launcher, dialogs or handlers.
    /// </summary>
    public override void SimulateStartState(int parameter)
    {
        mActive = true;
        SetupRound();
    }

    /// <summary>
    /// On its first step it launches both blades with the current aim and zero power, then switches
    /// straight to battle. Zero power is below the 0.05 threshold, so both blades get the
    /// launch-fail buff, except the local one in tutorial mode.
    /// </summary>
    public override void SimulateUpdate(float dTime)
    {
        if (mActive)
        {
            // simulate the launch message here
            LaunchTheBlades(mCameraAngle, 0.0f, mCameraAngle, 0.0f);

            // complete the state
            GameStateManager.Instance.SwitchToState(BaseState.StateType.BATTLE, 0);
            mActive = false;
        }
    }

    /// <summary>
    /// Seconds until k_LaunchTime, never below zero; it stays at 5 until BeginCountdown is called.
    /// </summary>
    public float GetTimeLeft()
    {
        return Mathf.Max(0.0f, LaunchState.k_LaunchTime - mTime);
    }

    public bool CountingDown()
    {
        return mCountingDown;
    }

    public void BeginCountdown()
    {
        mCountingDown = true;
    }

    /// <summary>
    /// Readiness handshake for the local side. Single player marks both sides ready and starts the
    /// mini-game at once. A server broadcasts READY_TO_LAUNCH only if the client was already ready.
    /// A client reports to the server with a state-change message.
    /// </summary>
    public void SetPlayerReady()
    {
        mLocalReady = true;

        if (!NetworkConnectionManager.Instance.IsMultiplayer())
        {
            mRemoteReady = true;
            mRipMiniGame.BeginMinigame();
        }
        else if (NetworkConnectionManager.Instance.IsServer())
        {
            if (mRemoteReady)
            {
                NetworkMessageManager.Instance.SendMessage(EngineMessageTypes.MESSAGE_STATE_CHANGE, new StateChangeMessage(StateChangeMessage.READY_TO_LAUNCH, 0));
            }
        }
        else
        {
            NetworkMessageManager.Instance.SendMessage(EngineMessageTypes.MESSAGE_STATE_CHANGE, new StateChangeMessage(1, 0));
        }
    }

    public bool IsRemotePlayerReady()
    {
        return mRemoteReady;
    }

    public void SetLaunchPower(float power)
    {
        mLaunchPower = power;
    }

    /// <summary>
    /// Other half of the handshake. READY_TO_LAUNCH marks the opponent ready and starts the
    /// mini-game. Any other state arriving at the server marks the client ready, and the server
    /// broadcasts READY_TO_LAUNCH if its own player is ready too. Whichever side becomes ready
    /// second triggers the broadcast.
    /// </summary>
    private void HandleStateChangeMessage(NetworkMessageBase message)
    {
        StateChangeMessage stateChange = (StateChangeMessage)(message);
        if (stateChange.mState == StateChangeMessage.READY_TO_LAUNCH)
        {
            mRemoteReady = true;
            mRipMiniGame.BeginMinigame();
        }
        else if(NetworkConnectionManager.Instance.IsServer())
        {
            mRemoteReady = true;
            if (mLocalReady)
            {
                NetworkMessageManager.Instance.SendMessage(EngineMessageTypes.MESSAGE_STATE_CHANGE, new StateChangeMessage(StateChangeMessage.READY_TO_LAUNCH, 0));
            }
        }
    }

    /// <summary>
    /// Starts a new round in the match and resets both blades and the synced network variables. It
    /// then hides both blades until LaunchTheBlades activates them.
    /// </summary>
    private void SetupRound()
    {
        MatchManager.Instance.NewRound();

        BeyBlade localBlade = BladeManager.Instance.GetLocalBlade();
        BeyBlade remoteBlade = BladeManager.Instance.GetRemoteBlade();

        localBlade.Reset();
        remoteBlade.Reset();

        NetworkVariableManager.Instance.ResetAndSync();

        localBlade.gameObject.SetActive(false);
        remoteBlade.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets either the round-one fly-by or a fixed orbit view. The client's orbit differs from the
    /// server's only by 180 against 0 in the first vector. The orbit branch also resets the line so
    /// that it extends from zero again.
    /// </summary>
    private void StartCamera(bool playFlyBy)
    {
        if (playFlyBy)
        {
            CameraManager.Instance.SetCamera(BaseCamera.CameraType.FLYBY, ArenaManager.Instance.ArenaRoot.transform, null, 0.0f, new Vector3(0.25f, 90.0f, 60.0f), new Vector3(0.01f, 8.5f, 2.15f));
            UIManager.Instance.FadeIn(true, true, 0.3f);
            ArenaManager.Instance.DarkenArena();
            ArenaManager.Instance.PlayIntroAnim(1.2f);
            mPlayingFlyBy = true;
        }
        else
        {
            if (NetworkConnectionManager.Instance.IsClient())
            {
                CameraManager.Instance.SetCamera(BaseCamera.CameraType.ORBIT, ArenaManager.Instance.ArenaRoot.transform, null, 0.0f, new Vector3(180.0f, 9.0f, 1.0f), new Vector3(0.01f, 0.0f, 0.0f));
            }
            else
            {
                CameraManager.Instance.SetCamera(BaseCamera.CameraType.ORBIT, ArenaManager.Instance.ArenaRoot.transform, null, 0.0f, new Vector3(0.0f, 9.0f, 1.0f), new Vector3(0.01f, 0.0f, 0.0f));
            }
            mLauncherLineMat.SetFloat("_Dist", 0.0f);
            mLauncherViewDistAnimTime = 0.0f;
            mAnimateLauncherState = 0;
            mPlayingFlyBy = false;
        }
    }

    /// <summary>
    /// Restarts the countdown clock and opens the mini-game dialog, keeping the returned
    /// RipMiniGame for steering and ready calls. When darkening, the fade's completion callback
    /// starts the launcher intro.
    /// </summary>
    private void StartMiniGame(bool darkenArena)
    {
        mTime = 0.0f;
        mCountingDown = false;

        mRipMiniGame = DialogManager.Instance.Show("RipMiniGame") as RipMiniGame;

        if (darkenArena)
        {
            ArenaManager.Instance.DarkenArena();
            CameraManager.Instance.SetLightToDark();
            UIManager.Instance.FadeIn(true, true, 1.0f, FadeInComplete);
        }
    }

    /// <summary>
    /// Fade-in callback; setting phase 1 starts the launcher rising in UpdateLauncherArc.
    /// </summary>
    private void FadeInComplete()
    {
        ArenaManager.Instance.PlayIntroAnim(1.2f);
        CameraManager.Instance.PlayLightIntro(1.2f);
        mAnimateLauncherState = 1;
    }

    /// <summary>
    /// Maps the message onto local and remote sides. The server and single player treat the server
    /// fields as their own; a client treats the client fields as its own. Scanning mode hides the
    /// opponent and ends the state here; other modes switch to battle with the same parameter.
    /// </summary>
    private void HandleLaunchBladesMessage(NetworkMessageBase message)
    {
        LaunchBladesMessage launch = (LaunchBladesMessage)(message);

        if (!NetworkConnectionManager.Instance.IsMultiplayer() || NetworkConnectionManager.Instance.IsServer())
        {
            LaunchTheBlades(launch.mServerBladeAngle, launch.mServerBladePower, launch.mClientBladeAngle, launch.mClientBladePower);
        }
        else
        {
            LaunchTheBlades(launch.mClientBladeAngle, launch.mClientBladePower, launch.mServerBladeAngle, launch.mServerBladePower);
        }

        if (mParameter == 1)
        {
            BladeManager.Instance.GetRemoteBlade().gameObject.SetActive(false);
            EndState();
        }
        else
        {
            GameStateManager.Instance.SwitchToState(BaseState.StateType.BATTLE, mParameter);
        }
    }

    /// <summary>
    /// Registered with the launch handler. It always accepts, but first overwrites the server
    /// fields with this side's aim and power, replacing the zeros a client sends.
    /// </summary>
    private bool ValidateLaunchBladesMessage(NetworkMessageBase message)
    {
        LaunchBladesMessage launch = (LaunchBladesMessage)(message);
        launch.mServerBladeAngle = mCameraAngle;
        launch.mServerBladePower = mLaunchPower;
        return true;
    }

    private Vector3 GetLaunchVector(Vector3 camPos, Vector3 camAt)
    {
        Vector3 camDir = camAt - camPos;
        camDir.y = 0.0f;
        camDir.Normalize();
        return camDir;
    }

    /// <summary>
    /// Spawns both blades from the camera: the local blade at a camera-derived point, the remote
    /// blade at that point reflected through the vertical axis at the origin. Power sets hit points
    /// and picks a launch or launch-fail buff. Scanning then starts the AI's victory lap with the
    /// unlock dialog; otherwise the AI starts the match.
    /// </summary>
    private void LaunchTheBlades(float localAngle, float localPower, float remoteAngle, float remotePower)
    {
        // calculate the ticks

        if (NetworkConnectionManager.Instance.IsServer() || !NetworkConnectionManager.Instance.IsMultiplayer())
        {
            // Only the server or a single-player game sends the tick count.
            NetworkMessageManager.Instance.SendMessage(EngineMessageTypes.MESSAGE_TICKS, new GenericIntMessage((int)System.DateTime.Now.Ticks));
        }

        // get the camera direction vector
        Vector3 camPos = Vector3.zero;
        Vector3 camDir = Vector3.forward;
        CameraManager.Instance.GetCameraPosAndAtDir(ref camPos, ref camDir);

        // The launch point is 2 units along the camera direction and half a unit below the camera.
        camPos += camDir * 2.0f;
        camPos.y -= 0.5f;

        BeyBlade localBlade = BladeManager.Instance.GetLocalBlade();
        localBlade.gameObject.SetActive(true);
        localBlade.SetState(BeyBlade.BeyBladeState.ACTIVE);
        Quaternion rot = new Quaternion();
        // Aim is scaled by 4 and read as radians: an aim of 0.25 turns 1 radian, about 57.3
        // degrees, around the vertical axis. The ±0.5 clamp limits this to about ±114.6 degrees.
        float angle = localAngle * 4.0f * Mathf.Rad2Deg;
        rot.eulerAngles = new Vector3(0, angle, 0);
        Vector3 launchDir = rot * camDir;
        localBlade.MoveComponent.Launch(camPos, launchDir, 50.0f);

		float minHP = 0.865f;

        // Hit points run from 0.865 at zero power to 1.0 at full power; power 0.5 gives 0.9325.
        localBlade.Attributes.SetHitPoints(minHP + ((1.0f - minHP) * localPower));
        // Power under 0.05 counts as a failed launch, except for the local blade in the tutorial.
        // Otherwise the buff's strength is the power and its duration is 7 + 5 × power, so 9.5 at
        // power 0.5.
        if (localPower < 0.05f && !IsInTutorial())
        {
            localBlade.AddBuff(BaseBuff.BuffType.LAUNCHFAIL, 1.0f, 1.0f);
        }
        else
        {
            localBlade.AddBuff(BaseBuff.BuffType.LAUNCH, localPower, 7.0f + (5.0f * localPower));
        }

        // Negating x and z turns both position and direction half a turn around the vertical axis,
        // so the remote blade starts opposite the local one.
        camPos.x *= -1.0f;
        camPos.z *= -1.0f;
        camDir.x *= -1.0f;
        camDir.z *= -1.0f;

        BeyBlade remoteBlade = BladeManager.Instance.GetRemoteBlade();
        remoteBlade.gameObject.SetActive(true);
        remoteBlade.SetState(BeyBlade.BeyBladeState.ACTIVE);
        angle = remoteAngle * 4.0f * Mathf.Rad2Deg;
        rot.eulerAngles = new Vector3(0, angle, 0);
        launchDir = rot * camDir;
        remoteBlade.MoveComponent.Launch(camPos, launchDir, 50.0f);
        // The remote side gets the same hit point and buff rules, but without the tutorial
        // exemption.
        remoteBlade.Attributes.SetHitPoints(minHP + ((1.0f - minHP) * remotePower));
        if (remotePower < 0.05f)
        {
            remoteBlade.AddBuff(BaseBuff.BuffType.LAUNCHFAIL, 1.0f, 1.0f);
        }
        else
        {
            remoteBlade.AddBuff(BaseBuff.BuffType.LAUNCH, remotePower, 7.0f + (5.0f * remotePower));
        }

        if (IsScanning())
        {
            AIBrain.Instance.StartVictoryLap();

            CameraManager.Instance.SetCamera(BaseCamera.CameraType.ORBIT, ArenaManager.Instance.ArenaRoot.transform, null, 2.0f, new Vector3(0.0f, 12.0f, 1.0f), new Vector3(0.01f, 0.0f, 0.0f));

            // Show the scanning area unlock dialog overlay
            DialogManager.Instance.Show("ScanArenaUnlockDialog");
        }
        else
        {
            AIBrain.Instance.StartMatch();
        }

        AudioManager.Instance.PlayCue("Audio/Cues/Launch", 0, false);
    }

    /// <summary>
    /// Poses the camera-attached launcher by the aim and runs the intro phases. It advances on
    /// Time.deltaTime, not on the step time passed to Update.
    /// </summary>
    private void UpdateLauncherArc()
    {
        if (cleaned)
            return;

        if (mAnimateLauncherState == 1)
        {
            mLauncherViewDistAnimTime += Time.deltaTime;
            // t rises from 0 to 1 over 0.6 s; the (1 - t) term starts the launcher 1 unit lower
            // and lifts it into place.
            float t = mLauncherViewDistAnimTime / k_LauncherIntroAnimDuration;
            if (mLauncherViewDistAnimTime >= k_LauncherIntroAnimDuration)
            {
                mLauncherViewDistAnimTime = 0.0f;
                mAnimateLauncherState = 2;
                t = 1.0f;
            }

            Quaternion rot = new Quaternion();
            rot.eulerAngles = new Vector3(0.0f, mCameraAngle * Mathf.Rad2Deg, mCameraAngle * Mathf.Rad2Deg * 1.0f);
            mLauncher.transform.localRotation = rot;
            // The cosine term lowers the launcher as the aim moves off centre: aim 0.5 gives 0.5 ×
            // (cos 1 - 1), about -0.23.
            mLauncher.transform.localPosition = new Vector3(mCameraAngle * -0.75f, k_LauncherYPos + ((1.0f - t) * -1.0f) + (0.5f * (Mathf.Cos(Mathf.Abs(mCameraAngle * 2.0f)) - 1.0f)), k_LauncherZPos);
            mLauncherObj.transform.localPosition = new Vector3(0.0f, -0.3f, 1.0f + Mathf.Abs(mCameraAngle) * 0.75f);
        }
        else if (mAnimateLauncherState == 2)
        {
            Quaternion rot = new Quaternion();
            // Backward tilt in degrees grows with the square of the aim: aim 0.5 gives 3.75² =
            // 14.0625.
            float tiltX = mCameraAngle * 7.5f;
            tiltX *= tiltX;
            rot.eulerAngles = new Vector3(-tiltX, mCameraAngle * Mathf.Rad2Deg, mCameraAngle * Mathf.Rad2Deg * 1.0f);
            mLauncher.transform.localRotation = rot;
            mLauncher.transform.localPosition = new Vector3(mCameraAngle * -0.75f, k_LauncherYPos + (0.5f * (Mathf.Cos(Mathf.Abs(mCameraAngle * 2.0f)) - 1.0f)), k_LauncherZPos);
            mLauncherObj.transform.localPosition = new Vector3(0.0f, -0.3f, 1.0f + Mathf.Abs(mCameraAngle) * 0.75f);

            mLauncherViewDistAnimTime += Time.deltaTime;
            // The line's _Dist grows linearly from 0 to 35 over 0.6 s, then holds as the phase
            // moves to 3.
            if (mLauncherViewDistAnimTime >= k_LaunchLineIntroAnimDuration)
            {
                mLauncherLineMat.SetFloat("_Dist", k_LauncherViewDistMax);
                mAnimateLauncherState = 3;
            }
            else
            {
                float t = mLauncherViewDistAnimTime / k_LaunchLineIntroAnimDuration;
                mLauncherLineMat.SetFloat("_Dist", k_LauncherViewDistMax * t);
            }
        }
        else if (mAnimateLauncherState == 3)
        {
            Quaternion rot = new Quaternion();
            float tiltX = mCameraAngle * 7.5f;
            tiltX *= tiltX;
            rot.eulerAngles = new Vector3(-tiltX, mCameraAngle * Mathf.Rad2Deg, mCameraAngle * Mathf.Rad2Deg * 1.0f);
            mLauncher.transform.localRotation = rot;
            mLauncher.transform.localPosition = new Vector3(mCameraAngle * -0.75f, k_LauncherYPos + (0.5f * (Mathf.Cos(Mathf.Abs(mCameraAngle * 2.0f)) - 1.0f)), k_LauncherZPos);
            mLauncherObj.transform.localPosition = new Vector3(0.0f, -0.3f, 1.0f + Mathf.Abs(mCameraAngle) * 0.75f);
        }
    }

    /// <summary>
    /// Instantiates the launcher under the main camera and generates the arc mesh on its second
    /// child. The arc is 40 quads along a sine curve from π to 1.75π, each 0.8 units further along
    /// z, narrowing from 2.0 to 0.5 wide. Children are taken by index, so the prefab must keep the
    /// launcher, line and prism at positions 0, 1 and 2.
    /// </summary>
    private void BuildLauncherArc()
    {
        mLauncher = MonoBehaviour.Instantiate(Resources.Load<GameObject>("LaunchAssets/LaunchObject"));
        mLauncher.transform.SetParent(UnityEngine.Camera.main.transform, false);
        mLauncher.transform.localPosition = new Vector3(0.0f, -1.1f, k_LauncherZPos);
        float radius = 3.0f;
        float minArcDistScale = 2.0f;
        float maxArcDistScale = 0.5f;
        int segmentCount = 40;
        float startAngle = Mathf.PI;
        float endAngle = 1.75f * Mathf.PI;
        float arcAngle = endAngle - startAngle;
        float arcDist = k_LauncherArcDist;

        mLauncherObj = mLauncher.transform.GetChild(0).gameObject;
        mLauncherLine = mLauncher.transform.GetChild(1).gameObject;
        MeshFilter[] meshFilters = mLauncherLine.GetComponents<MeshFilter>();
        MeshRenderer[] meshRenderers = mLauncherLine.GetComponents<MeshRenderer>();

        if (meshFilters != null && meshFilters.Length > 0 && meshRenderers != null && meshRenderers.Length > 0)
        {
            // Each segment needs four vertices and six indices, so 40 segments give 160 vertices
            // and 240 indices.
            Vector3[] vertices = new Vector3[segmentCount * 4];
            Vector2[] uvs = new Vector2[segmentCount * 4];
            int[] indices = new int[segmentCount * 6];
            meshFilters[0].sharedMesh = new Mesh();

            // sin(π) is zero, so this offset is near zero and the arc starts at y = 0; it then
            // dips, ending at 3 × sin(1.75π) ≈ -2.12.
            float yOffset = Mathf.Sin(startAngle) * radius;
            float deltaAngle = arcAngle / segmentCount;
            float deltaZOffset = arcDist / segmentCount;
            // This step is negative, so the width shrinks by 0.0375 per segment.
            float deltaWidth = (maxArcDistScale - minArcDistScale) / segmentCount;

            int index = 0;
            int vert = 0;
            for (int i = 0; i < segmentCount; ++i)
            {
                // The segment index doubles as the texture v coordinate, so the texture repeats
                // once per segment and the scrolling offset in Update animates it.
                AddPolygon(vertices, uvs, indices, ref index, ref vert, i,
                    (minArcDistScale + i * deltaWidth), (minArcDistScale + (i+1) * deltaWidth),
                    (Mathf.Sin(i * deltaAngle + startAngle) * radius - yOffset),
                    (Mathf.Sin((i + 1) * deltaAngle + startAngle) * radius - yOffset),
                    (deltaZOffset * i), (deltaZOffset * (i + 1)));
            }

            meshFilters[0].sharedMesh.vertices = vertices;
            meshFilters[0].sharedMesh.uv = uvs;
            meshFilters[0].sharedMesh.SetIndices(indices, MeshTopology.Triangles, 0);

            mLaunchArcRenderer = meshRenderers[0];
            meshRenderers[0].sharedMaterial = Resources.Load<Material>("LaunchAssets/LaunchLine");
            // Reading material gives this renderer its own copy, which the _Dist animation then
            // changes.
            mLauncherLineMat = meshRenderers[0].material;

            BladeLayer primaryLayer = BladeManager.Instance.GetLocalBlade().Top.GetComponent<BladeLayer>();
            meshRenderers[0].sharedMaterial.SetColor("_MainColor", primaryLayer.PrimaryColor);
        }

        // Every material on the prism's renderers gets the current arena's environment cubemap.
        Cubemap arenaEnvMap = ArenaManager.Instance.GetArenaDescs()[ArenaManager.Instance.GetCurrentArena()].ArenaEnveMap;
        GameObject prism = mLauncher.transform.GetChild(2).GetChild(0).gameObject;
        meshRenderers = prism.GetComponents<MeshRenderer>();
        if(meshRenderers != null && meshRenderers.Length > 0)
        {
            for(int i=0; i<meshRenderers.Length; ++i)
            {
                for(int j=0; j<meshRenderers[i].materials.Length; ++j)
                {
                    meshRenderers[i].materials[j].SetTexture("_CubeTex", arenaEnvMap);
                }
            }
        }
    }

    /// <summary>
    /// Writes one quad as two triangles, (v, v+2, v+3) and (v, v+3, v+1), plus four vertices. The
    /// near edge sits at y0, z0 and the far edge at y1, z1, each centred on x = 0. index advances
    /// by 6 and vert by 4, so callers must size the arrays to match.
    /// </summary>
    private void AddPolygon(Vector3[] positions, Vector2[] uvs, int[] indices, ref int index, ref int vert, float uv,
        float w0, float w1, float y0, float y1, float z0, float z1)
    {
        indices[index++] = vert;
        indices[index++] = vert + 2;
        indices[index++] = vert + 3;
        indices[index++] = vert;
        indices[index++] = vert + 3;
        indices[index++] = vert + 1;

        // 0
        float width = w0 * 0.5f;
        positions[vert].x = -width;
        positions[vert].y = y0;
        positions[vert].z = z0;
        uvs[vert].x = 0.0f;
        uvs[vert].y = uv;

        ++vert;

        // 1
        positions[vert].x = width;
        positions[vert].y = y0;
        positions[vert].z = z0;
        uvs[vert].x = 1.0f;
        uvs[vert].y = uv;

        ++vert;

        // 2
        width = w1 * 0.5f;
        positions[vert].x = -width;
        positions[vert].y = y1;
        positions[vert].z = z1;
        uvs[vert].x = 0.0f;
        uvs[vert].y = uv + 1.0f;

        ++vert;

        // 3
        positions[vert].x = width;
        positions[vert].y = y1;
        positions[vert].z = z1;
        uvs[vert].x = 1.0f;
        uvs[vert].y = uv + 1.0f;

        ++vert;
    }
}
