/*
 * Runs a scripted encounter in up to two timed phases, an optional setup AI followed by an execute
 * AI, with both AI objects taken from AIBrain's shared table. Start enters the first phase that
 * exists. Update counts down time and moves from setup to execute. When the last phase ends,
 * Update notifies both blades and returns false. Stop cuts the scenario short.
 */
using System;
using UnityEngine;


public class AIScenario
{
    /// <summary>
    /// Only stores the configuration; no AI starts until Start is called.
    /// </summary>
    public AIScenario(AIScenarioType scenario, BaseAI.AIType setup, float setupDuration, BaseAI.AIType execute, float executeDuration)
    {
        Type = scenario;
        mSetup = setup;
        mExecute = execute;
        mState = 0;
        mCurrentAI = null;
        mSetupDuration = setupDuration;
        mExecuteDuration = executeDuration;
    }
    public enum AIScenarioType
    {
        LAUNCH,
        ATTACKATTACK,
        ATTACKCLASH,
        ATTACKDEFEND,
        ATTACKEVADE,
        ATTACKVULNERABLE,
        WANDER,
        SPECIALCIRCLEATTACK,
        VICTORYDANCE,
        CHARGEATTACK,
        BLADEBURST,
        GRAPPLE,
        TRIPLECHARGE,
        MULTIBASH,
        KERBEUS,
        RAGNARUK,
        VALKYRIE,
        SPRIGGAN,
        DEATHSCYTHER,
        WYVERN,
        HORUSOOD,
        NEPTUNE,
        ODIN,
        UNICORN,
        NUMSCENARIOS
    };


    //------------------------------------
    public AIScenarioType Type
    {
        get;
        private set;
    }
    //------------------------------------
    public void Start(BeyBlade blade1, BeyBlade blade2)
    {
        // mState is 0 when no AI is set, 1 in setup and 2 in execute. If both phases are NUMTYPES,
        // the state stays 0 and Update keeps reporting the scenario as running.
        mState = 0;
        mBlade1 = blade1;
        mBlade2 = blade2;
        mCurrentAI = null;
        if (mSetup != BaseAI.AIType.NUMTYPES)
        {
            mCurrentAI = AIBrain.Instance.GetAI(mSetup);
            mCurrentAI.Start(mBlade1, mBlade2);
            mTime = mSetupDuration;
            mState = 1;
        }
        else if (mExecute != BaseAI.AIType.NUMTYPES)
        {
            mCurrentAI = AIBrain.Instance.GetAI(mExecute);
            mCurrentAI.Start(mBlade1, mBlade2);
            mTime = mExecuteDuration;
            mState = 2;
        }
    }
    //------------------------------------
    public void Stop()
    {
        // Stop passes true to the AI, while the switch from setup to execute passes false; the
        // blades are notified only here and when the scenario ends.
        if (mCurrentAI != null)
        {
            mCurrentAI.Stop(true);
            mBlade1.HandleAIScenarioFinished(Type);
            mBlade2.HandleAIScenarioFinished(Type);
        }
    }
    //------------------------------------
    public bool Update(float dTime)
    {
        bool finished = false;
        
        if (mCurrentAI != null && mState != 0)
        {
            mTime -= dTime;            
            // A phase ends as soon as its AI's Update returns false or its time runs out.
            if (!mCurrentAI.Update(dTime) || mTime <= 0.0f)
            {
                finished = true;
                // Moving from setup to execute is not reported as finishing, and the blades are
                // not notified.
                if (mState == 1 &&  mExecute !=  BaseAI.AIType.NUMTYPES)
                {                    
                    mCurrentAI.Stop(false);
                    mCurrentAI = AIBrain.Instance.GetAI(mExecute);
                    mCurrentAI.Start(mBlade1, mBlade2);
                    mTime = mExecuteDuration;                    
                    finished = false;                    
                    mState = 2;
                }
                else
                {                                        
                    mBlade1.HandleAIScenarioFinished(Type);
                    mBlade2.HandleAIScenarioFinished(Type);
                }
            }
        }
        return !finished;
    }
    //------------------------------------
    public void HandleBladeCollision(Vector3 pos)
    {
        if (mCurrentAI != null)
        {
            mCurrentAI.HandleBladeCollision(pos);
        }
    }
	//---------------------------------------------------------------------
	public bool ProximitySlowMotionActive()
	{
		if(mCurrentAI!=null)
		{
			return mCurrentAI.ProximitySlowMotionActive();
		}
		
		return false;
	}
    //------------------------------------
    public bool IsSetupDone()
    {
        // Also true right after Start for scenarios without a setup phase.
        return mState >= 2;
    }
    //------------------------------------
    private BaseAI.AIType mSetup;
    private BaseAI.AIType mExecute;
    private BaseAI mCurrentAI;
    /// <summary>
    /// These are public so AIBrain can compare them to detect a change of roles.
    /// </summary>
    public BeyBlade mBlade1;
    public BeyBlade mBlade2;

    private int mState;
    private float mTime;

    private float mSetupDuration=1.0f;
    private float mExecuteDuration=1.0f;
}
