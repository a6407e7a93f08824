/*
 * Keeps one instance of each game state, indexed by its StateType, and runs the current one every
 * frame. A state change is sent as a network message by SwitchToState. The handler for that
 * message only records a pending state and parameter, and the next Update ends the old state and
 * starts the new one. While the battle simulator is active, Update uses the states' Simulate
 * variants for the same steps. Initialize must run before any switch can take effect, since the
 * handler ignores messages until the state table exists.
 */
using UnityEngine;
using System;

public class GameStateManager
{
    /// <summary>
    /// Code under which state-change messages are both sent and registered; both must use the same
    /// value.
    /// </summary>
    private const int StateChangeMessageCode = 300;
    /// <summary>
    /// Extra destination argument that SwitchToState passes only for CHOOSEBLADE changes.
    /// </summary>
    private const int ServerId = 0;

    /// <summary>
    /// Created on the first read of Instance.
    /// </summary>
    private static GameStateManager s_Instance = null;

    private BaseState mCurrentState = null;
    /// <summary>
    /// NUMSTATES serves as "none". This holds the state that was active before the last switch
    /// applied outside simulation, and GoBack targets it.
    /// </summary>
    private BaseState.StateType mPrevState = BaseState.StateType.NUMSTATES;
    /// <summary>
    /// NUMSTATES means no switch is pending; Update consumes a pending value and resets it.
    /// </summary>
    private BaseState.StateType mNextState = BaseState.StateType.NUMSTATES;
    /// <summary>
    /// Handed to StartState or SimulateStartState of the pending state when the switch is applied.
    /// </summary>
    private int mNextStateParameter = 0;
    /// <summary>
    /// One slot per StateType below NUMSTATES. States are reused across switches, so an instance
    /// keeps its field values from earlier visits.
    /// </summary>
    private BaseState[] mStates;

    public static GameStateManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new GameStateManager();
            }
            
            return s_Instance;
        }
    }

    /// <summary>
    /// Tags each state with its own type so that mCurrentState.Type matches its slot, which the
    /// duplicate checks rely on. Slots not filled here stay null, so SwitchToStateNonNetworked
    /// callers must pass a type assigned here.
    /// </summary>
    public void Initialize()
    {
        mStates = new BaseState[(int)BaseState.StateType.NUMSTATES];

        mStates[(int)BaseState.StateType.BLADESELECTOR] = new BladeSelectorState();
        mStates[(int)BaseState.StateType.BLADESELECTOR].SetStateType(BaseState.StateType.BLADESELECTOR);

        mStates[(int)BaseState.StateType.CHOOSEBLADE] = new ChooseBladesState();
        mStates[(int)BaseState.StateType.CHOOSEBLADE].SetStateType(BaseState.StateType.CHOOSEBLADE);

        mStates[(int)BaseState.StateType.LAUNCH] = new LaunchState();
        mStates[(int)BaseState.StateType.LAUNCH].SetStateType(BaseState.StateType.LAUNCH);

        mStates[(int)BaseState.StateType.BATTLE] = new BattleState();
        mStates[(int)BaseState.StateType.BATTLE].SetStateType(BaseState.StateType.BATTLE);

        mStates[(int)BaseState.StateType.RESULTS] = new BattleResultsState();
        mStates[(int)BaseState.StateType.RESULTS].SetStateType(BaseState.StateType.RESULTS);

        mStates[(int)BaseState.StateType.MULTIPLAYERSETUP] = new MultiplayerSetupState();
        mStates[(int)BaseState.StateType.MULTIPLAYERSETUP].SetStateType(BaseState.StateType.MULTIPLAYERSETUP);

        mStates[(int)BaseState.StateType.GAMETYPE] = new GameTypeState();
        mStates[(int)BaseState.StateType.GAMETYPE].SetStateType(BaseState.StateType.GAMETYPE);

        mStates[(int)BaseState.StateType.BATTLEINTRO] = new BattleIntro();
        mStates[(int)BaseState.StateType.BATTLEINTRO].SetStateType(BaseState.StateType.BATTLEINTRO);

        mStates[(int)BaseState.StateType.SCAN] = new ScanState();
        mStates[(int)BaseState.StateType.SCAN].SetStateType(BaseState.StateType.SCAN);
        
        mStates[(int)BaseState.StateType.BATTLE_HISTORY] = new BattleHistoryState();
        mStates[(int)BaseState.StateType.BATTLE_HISTORY].SetStateType(BaseState.StateType.BATTLE_HISTORY);
		
		mStates[(int)BaseState.StateType.INTRO] = new IntroState();
		mStates[(int)BaseState.StateType.INTRO].SetStateType(BaseState.StateType.INTRO);
		
		mStates[(int)BaseState.StateType.SCAN_UNLOCK] = new ScanUnlockState();
		mStates[(int)BaseState.StateType.SCAN_UNLOCK].SetStateType(BaseState.StateType.SCAN_UNLOCK);
		
		mStates[(int)BaseState.StateType.STORE] = new StoreState();
		mStates[(int)BaseState.StateType.STORE].SetStateType(BaseState.StateType.STORE);
		
		mStates[(int)BaseState.StateType.CHOOSEOPPONENT] = new ChooseOpponentState();
		mStates[(int)BaseState.StateType.CHOOSEOPPONENT].SetStateType(BaseState.StateType.CHOOSEOPPONENT);
		
		mStates[(int)BaseState.StateType.SINGLEPLAYERSETUP] = new SinglePlayerSetupState();
		mStates[(int)BaseState.StateType.SINGLEPLAYERSETUP].SetStateType(BaseState.StateType.SINGLEPLAYERSETUP);
		
		mStates[(int)BaseState.StateType.TOURNAMENTMENU] = new TournamentMenuState();
		mStates[(int)BaseState.StateType.TOURNAMENTMENU].SetStateType(BaseState.StateType.TOURNAMENTMENU);
		
		mStates[(int)BaseState.StateType.AVATARTRACKRESULTS] = new AvatarTrackResultsState();
		mStates[(int)BaseState.StateType.AVATARTRACKRESULTS].SetStateType(BaseState.StateType.AVATARTRACKRESULTS);

		// Routes incoming messages with StateChangeMessageCode to HandleStateChangeMessage.
		NetworkMessageManager.Instance.RegisterMessageHandler(StateChangeMessageCode, new StateChangeMessage(), new NetworkMessageBase.MessageHandlerDelegate(HandleStateChangeMessage), null);
    }

    /// <summary>
    /// A pending switch is applied before the update call, so a new state gets its first Update in
    /// the same frame it starts.
    /// </summary>
    public void Update(float dTime)
    {      
        if (!BattleSimulator.Instance.IsActive())
        {
            if (mNextState != BaseState.StateType.NUMSTATES)
            {
                if( mCurrentState != null )
                {
                    // Recorded before EndState so that GoBack can return to the outgoing state.
                    mPrevState = mCurrentState.Type;
                    mCurrentState.EndState();
                }
                
                mCurrentState = mStates[(int)mNextState];
                // Cleared before StartState, so a switch requested from inside StartState survives
                // until the next frame instead of being wiped.
                mNextState    = BaseState.StateType.NUMSTATES;

                mCurrentState.StartState(mNextStateParameter);
            }
            
            if (mCurrentState != null)
            {
                mCurrentState.Update(dTime);
            }
        }
        else
        {
            // Same order as above, but mPrevState is not updated, so GoBack after simulated
            // switches still targets the last non-simulated state.
            if (mNextState != BaseState.StateType.NUMSTATES)
            {
                if( mCurrentState != null )
                {
                    mCurrentState.SimulateEndState();
                }
                
                mCurrentState = mStates[(int)mNextState];
                mNextState    = BaseState.StateType.NUMSTATES;

                mCurrentState.SimulateStartState(mNextStateParameter);
            }
            
            if (mCurrentState != null)
            {
                mCurrentState.SimulateUpdate(dTime);
            }
        }
    }
    
    /// <summary>
    /// Sent as a networked switch. If no switch has been applied yet, mPrevState is NUMSTATES,
    /// which equals mStates.Length, so the handler drops it.
    /// </summary>
    public void GoBack(int parameter = -1 )
    {
        SwitchToState(mPrevState, parameter);
    }
    
    /// <summary>
    /// Changes state locally, without a message. The request is ignored if that state is already
    /// pending or current, so a running state is not restarted; for example, asking for BATTLE
    /// while in BATTLE does nothing.
    /// </summary>
    public void SwitchToStateNonNetworked(BaseState.StateType state, int parameter)
    {
        if (mNextState != state)
        {
            if (mCurrentState == null || mCurrentState.Type != state)
            {
                mNextState = state;
                mNextStateParameter = parameter;
            }
        }
    }
    
    /// <summary>
    /// Changes nothing locally. The switch takes effect only when HandleStateChangeMessage receives
    /// the message and a later Update applies it.
    /// </summary>
    public void SwitchToState(BaseState.StateType state, int parameter = 0)
    {
		if( state == BaseState.StateType.CHOOSEBLADE )
	    	NetworkMessageManager.Instance.SendMessage(StateChangeMessageCode, new StateChangeMessage((int)state, parameter), true, ServerId);
		else
	    	NetworkMessageManager.Instance.SendMessage(StateChangeMessageCode, new StateChangeMessage((int)state, parameter), true);
    }
    
    public BaseState GetCurrentState()
    {
        return mCurrentState;
    }
	
	/// <summary>
	/// Drops indices outside the table or with an empty slot, then applies the same pending/current
	/// duplicate filter as SwitchToStateNonNetworked.
	/// </summary>
	private void HandleStateChangeMessage(NetworkMessageBase message)
	{
		StateChangeMessage stateChangeMessage = (StateChangeMessage)message;
		
		if( mStates == null || stateChangeMessage.mState < 0 || stateChangeMessage.mState >= mStates.Length || mStates[stateChangeMessage.mState] == null )
			return;
		
		if( mNextState != (BaseState.StateType)stateChangeMessage.mState )
		{
			if( mCurrentState == null || mCurrentState.Type != (BaseState.StateType)stateChangeMessage.mState )
			{
				mNextState = (BaseState.StateType)stateChangeMessage.mState;
				mNextStateParameter = stateChangeMessage.mParameter;
			}
		}
	}
	
}
