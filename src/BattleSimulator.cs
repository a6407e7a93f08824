/*
 * Runs headless battles between two blades and tallies the outcome. Simulate, which is ignored
 * while a run is active, installs the blades, starts a match and sets SIMULATING. Each Update then
 * drives RunSimulation, which alternates between requesting LAUNCH and stepping every manager by
 * the fixed network step until the state reaches RESULTS. Finished matches are counted and a new
 * one is started until the requested number is done; then the blades and camera are cleared,
 * BLADESELECTOR is entered and the done delegate receives the results.
 */
using UnityEngine;

public class BattleSimulator {

    public delegate void SimulationDoneDelegate(SimulationResults results);

    public enum SimulationState {
        INACTIVE,
        SIMULATING,
        SIMULATINGROUND,
    };

    public class SimulationResults {
        public int mNumSimulations;
        public int mBlade0NumWins;
        public int mBlade0NumBursts;
        public int mBlade1NumWins;
        public int mBlade1NumBursts;
        public float mTotalTime;
        public float mLongestMatch;
        /// <summary>
        /// Starts high so that the first finished match always replaces it.
        /// </summary>
        public float mShortestMatch = 10000.0f;
        public float mAveTime;
    };
	
	private int mSimulationCount;
	private int mNumSimulationsToRun;

    /// <summary>
    /// -1 makes Update loop RunSimulation until the whole run finishes within one call; a positive
    /// value caps the number of steps per call.
    /// </summary>
    private int mUpdatesPerFrame = -1;

    private SimulationState mState;
    private SimulationDoneDelegate mDoneDelegate;
    private SimulationResults mResults;

    private static BattleSimulator s_Instance;

    public static BattleSimulator Instance { 
        get {            
            if (s_Instance == null) {
                s_Instance = new BattleSimulator();
            }
            return s_Instance;
        }
    }

    public void Initialize() {
    }

    public void Update() {
        if (mState != SimulationState.INACTIVE) {
            if (mUpdatesPerFrame == -1) {
                while (mState != SimulationState.INACTIVE) {
                    RunSimulation();
                }
            } else {
                for (int i = 0; i < mUpdatesPerFrame && mState != SimulationState.INACTIVE; ++i) {
                    RunSimulation();                    
                }
            }
        }
    }

    public bool IsActive() {
        return mState != SimulationState.INACTIVE;
    }

    public void Simulate(SimulationDoneDelegate doneDelegate, BeyBlade blade0, BeyBlade blade1, int numTimes, int updatesPerFrame = -1) {
        if (mState == SimulationState.INACTIVE) {
            mDoneDelegate = doneDelegate;
            mResults = new SimulationResults();

            BladeManager.Instance.SetLocalBlade(blade0);
            BladeManager.Instance.SetRemoteBlade(blade1);

            // The count is decremented only when a match ends and checked afterwards, so numTimes
            // 3 plays three matches, and 0 or less still plays one.
            mSimulationCount = numTimes;
            mUpdatesPerFrame = updatesPerFrame;

            MatchManager.Instance.NewMatch();
            mState = SimulationState.SIMULATING;
        }
    }

    private void RunSimulation() {
        if (mState == SimulationState.SIMULATING) {
            // Entering LAUNCH and updating once sets up a round; the following calls step the
            // round itself.
            GameStateManager.Instance.SwitchToState(BaseState.StateType.LAUNCH, 0);
            GameStateManager.Instance.Update(NetworkConnection.k_dTime);
            mState = SimulationState.SIMULATINGROUND;
        } else {
            // Each step keeps a fixed order: start-of-frame hooks, simulation updates,
            // end-of-frame hooks, then camera and frame cleanup, all using the network tick as the
            // time step.
            BladeManager.Instance.StartUpdate();
            CameraManager.Instance.StartUpdate();
            ProjectileManager.Instance.StartUpdate();

            TimingManager.Instance.Update(NetworkConnection.k_dTime);
            NetworkConnectionManager.Instance.Update(NetworkConnection.k_dTime);
            GameStateManager.Instance.Update(NetworkConnection.k_dTime);
            AIBrain.Instance.Update(NetworkConnection.k_dTime);
            BladeManager.Instance.Update(NetworkConnection.k_dTime);
            BladeCollider.Instance.Update(NetworkConnection.k_dTime);
            ProjectileManager.Instance.Update(NetworkConnection.k_dTime);
            TrailManager.Instance.Update(NetworkConnection.k_dTime);

            BladeManager.Instance.EndUpdate();
            ProjectileManager.Instance.EndUpdate();
            PlatformCore.UpdateCore(NetworkConnection.k_dTime);
            CameraManager.Instance.Update(NetworkConnection.k_dTime);
            
            NetworkVariableManager.Instance.CleanOldFrames();

            if (GameStateManager.Instance.GetCurrentState().Type == BaseState.StateType.RESULTS) {
                if (MatchManager.Instance.MatchIsOver()) {
                    // Winner 1 counts for blade0 and 2 for blade1; a null winner becomes -1 and
                    // adds no win, though the match still counts toward the totals.
                    int winnerIndex = MatchManager.Instance.GetMatchWinner() ?? -1;
                    if (winnerIndex == 1) {
                        mResults.mBlade0NumWins++;
                        if (MatchManager.Instance.GetBurst()) {
                            mResults.mBlade0NumBursts++;
                        }
                    }
                    else if (winnerIndex == 2) {
                        mResults.mBlade1NumWins++;
                        if (MatchManager.Instance.GetBurst()) {
                            mResults.mBlade1NumBursts++;
                        }
                    }

                    ++mResults.mNumSimulations;

                    float time = MatchManager.Instance.GetRoundTime();
                    mResults.mTotalTime += time;

                    if (time < mResults.mShortestMatch) {
                        mResults.mShortestMatch = time;
                    }

                    if (time > mResults.mLongestMatch) {
                        mResults.mLongestMatch = time;
                    }

                    AIBrain.Instance.StopMatch();
                    --mSimulationCount;

                    if (mSimulationCount > 0) {
                        MatchManager.Instance.NewMatch();
                    } else {
                        BladeManager.Instance.ClearBlades();
                        CameraManager.Instance.KillCamera();
                        // The average is taken over all counted matches; mNumSimulations is at
                        // least one here, because the match that just ended was counted.
                        mResults.mAveTime = mResults.mTotalTime / mResults.mNumSimulations;
                        GameStateManager.Instance.SwitchToState(BaseState.StateType.BLADESELECTOR, 0);
                        GameStateManager.Instance.Update(NetworkConnection.k_dTime);
                        mDoneDelegate(mResults);
                        // The delegate gets the results object; the simulator drops its own
                        // reference and goes idle so that Simulate can start another run.
                        mResults = null;
                        mState = SimulationState.INACTIVE;
                    }
                } else {
                    // The round ended but the match continues, so the next call launches another
                    // round.
                    mState = SimulationState.SIMULATING;
                }
            }
        }
    }

}
