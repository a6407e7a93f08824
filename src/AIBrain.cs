/*
 * A singleton that picks and runs scripted AI scenarios for a match between the local and remote
 * blade. Initialize builds one shared instance of each AI behaviour and each scenario, then
 * registers the network handlers. Each frame, Update ticks the current scenario. On the server or
 * offline, it also chooses the next scenario from the blades' buffs and encounter vulnerability
 * and sends a start-scenario message. The switch happens only when HandleStartAIScenarioMessage
 * receives that message, which also clears mNewScenarioSent so that another choice can be sent.
 * Initialize must run before StartMatch, StartVictoryLap or any message arrives.
 */
using System;
using UnityEngine;


public class AIBrain
{
	const float k_vulnerabeThreshold=0.75f;

    /// <summary>
    /// One shared AI object per BaseAI.AIType, indexed by the enum value, so every scenario that
    /// names the same type reuses the same object.
    /// </summary>
    private BaseAI[] mAIs;
    /// <summary>
    /// One scenario per AIScenarioType, indexed by the enum value; scenarios are reused across
    /// matches and restarted through AIScenario.Start.
    /// </summary>
    private AIScenario[] mScenarios;
    /// <summary>
    /// Set by StartMatch and StartVictoryLap and cleared by StopMatch; while false, Update still
    /// ticks the current scenario but never chooses a new one or drives abilities.
    /// </summary>
    private bool mActive;
    /// <summary>
    /// Null before the first match and after StopMatch; Update does nothing while it is null.
    /// </summary>
    private AIScenario mCurrentScenario;
    private float mAIActionTime;
    private int mAIActionState;
	/// <summary>
	/// Multipliers returned by GetLevelDiffDamageModifier; they stay 1 until StartMatch computes
	/// them, and StartVictoryLap sets both to 0.
	/// </summary>
	private float mLocalAttackingRemoteDamageMod=1.0f;
	private float mRemoteAttackingLocalDamageMod=1.0f;

	/// <summary>
	/// True from the moment a start-scenario message is sent until HandleStartAIScenarioMessage
	/// handles one; Update sends nothing else while it is set.
	/// </summary>
	private bool mNewScenarioSent=false;
	/// <summary>
	/// Countdown in seconds before the offline AI fires its spirit ability; a negative value means
	/// nothing is scheduled.
	/// </summary>
	private float mAISpiritAbilityTime=-1.0f;
    /// <summary>
    /// Countdown in seconds before the offline AI fires its driver ability; a negative value means
    /// nothing is scheduled.
    /// </summary>
    private float mAIDriverAbilityTime=-1.0f;
	/// <summary>
	/// Set when a driver ability is activated, so that the next eligible Update re-evaluates the
	/// scenario even in the middle of one.
	/// </summary>
	private bool mForceEncounterCheck=false;

	//---------------------------------------------------------------------
	private static AIBrain s_Instance;
	//---------------------------------------------------------------------
	public static AIBrain Instance
	{
		// Created lazily on first access; construction fills nothing, so Initialize has to be
		// called separately.
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new AIBrain();
			}
			return s_Instance;
		}
	}
    //------------------------------------
    public void Initialize()
    {
        // The array has NUMTYPES slots, so NUMTYPES itself is not a valid index; scenarios use it
        // to mean "no AI for this phase".
        mAIs = new BaseAI[(int)BaseAI.AIType.NUMTYPES];
        mAIs[(int)BaseAI.AIType.LAUNCH] = new LaunchAI();
        mAIs[(int)BaseAI.AIType.WANDER] = new WanderAI();
        mAIs[(int)BaseAI.AIType.DUELATTACK] = new DuelAttackAI();
        mAIs[(int)BaseAI.AIType.DUELATTACKCLASH] = new DuelAttackClashAI();
        mAIs[(int)BaseAI.AIType.ATTACKDEFENDER] = new AttackDefenderAI();
        mAIs[(int)BaseAI.AIType.ATTACKEVADER] = new AttackEvaderAI();
        mAIs[(int)BaseAI.AIType.ATTACKVULNERABLE] = new AttackVulnerableAI();
        mAIs[(int)BaseAI.AIType.SETUPATTACKATTACK] = new SetupAttackAttackAI();
        mAIs[(int)BaseAI.AIType.SETUPATTACKDEFENDER] = new SetupAttackDefendAI();
        mAIs[(int)BaseAI.AIType.SETUPATTACKEVADER] = new SetupAttackEvadeAI();
        mAIs[(int)BaseAI.AIType.SETUPATTACKVULNERABLE] = new SetupAttackVulnerableAI();
		mAIs[(int)BaseAI.AIType.SETUPCHARGEATTACK] = new SetupChargeAttackAI();
		mAIs[(int)BaseAI.AIType.SETUPINSTANTCENTERCHARGE] = new SetupInstantCenterCharge();
		mAIs[(int)BaseAI.AIType.KERBEUSSETUP]= new KerbeusSetup();
		mAIs[(int)BaseAI.AIType.RAGNARUKSETUP]= new RagnarukSetup();
		mAIs[(int)BaseAI.AIType.VALKYRIESETUP]= new ValkyrieSetup();
		mAIs[(int)BaseAI.AIType.SPRIGGANSETUP]= new SprigganSetup();
		mAIs[(int)BaseAI.AIType.DEATHSCYTHERSETUP]= new DeathScytherSetup();
		mAIs[(int)BaseAI.AIType.WYVERNSETUP]= new WyvernSetup();
		mAIs[(int)BaseAI.AIType.HORUSOODSETUP]= new HorusoodSetup();
		mAIs[(int)BaseAI.AIType.NEPTUNESETUP]= new NeptuneSetup();
		mAIs[(int)BaseAI.AIType.ODINSETUP]= new OdinSetup();
		mAIs[(int)BaseAI.AIType.UNICORNSETUP]= new UnicornSetup();
		mAIs[(int)BaseAI.AIType.CIRCLEATTACKCLASH]= new CircleAttackClashAI();
		mAIs[(int)BaseAI.AIType.CHARGEATTACK]= new ChargeAttackAI();
		mAIs[(int)BaseAI.AIType.GRAPPLE]= new GrappleAI();
		mAIs[(int)BaseAI.AIType.TRIPLEIMAGE]= new CenterChargeTripleImage();
		mAIs[(int)BaseAI.AIType.KERBEUSATTACK]= new KerbeusAttack();
		mAIs[(int)BaseAI.AIType.RAGNARUKATTACK]= new RagnarukAttack();
		mAIs[(int)BaseAI.AIType.VALKYRIEATTACK]= new ValkyrieAttack();
		mAIs[(int)BaseAI.AIType.SPRIGGANATTACK]= new SprigganAttack();
		mAIs[(int)BaseAI.AIType.DEATHSCYTHERATTACK]= new DeathScytherAttack();
		mAIs[(int)BaseAI.AIType.WYVERNATTACK]= new WyvernAttack();
		mAIs[(int)BaseAI.AIType.HORUSOODATTACK]= new HorusoodAttack();
		mAIs[(int)BaseAI.AIType.NEPTUNEATTACK]= new NeptuneAttack();
		mAIs[(int)BaseAI.AIType.ODINATTACK]= new OdinAttack();
		mAIs[(int)BaseAI.AIType.UNICORNATTACK]= new UnicornAttack();
		mAIs[(int)BaseAI.AIType.VICTORYDANCE]= new VictoryDanceAI();
		mAIs[(int)BaseAI.AIType.BLADEBURST]= new BladeBurstAI();
        
        
        // Arguments are type, setup AI, setup seconds, execute AI and execute seconds. A setup of
        // NUMTYPES starts straight in the execute phase. A phase ends when its AI's Update returns
        // false or its time runs out, so a 1000-second limit leaves the end to the AI. For
        // example, ATTACKEVADE runs SETUPATTACKEVADER for at most 0.5 s, then ATTACKEVADER.
        mScenarios = new AIScenario[(int)AIScenario.AIScenarioType.NUMSCENARIOS];
        mScenarios[(int)AIScenario.AIScenarioType.LAUNCH] = new AIScenario(AIScenario.AIScenarioType.LAUNCH, BaseAI.AIType.NUMTYPES, 4.0f, BaseAI.AIType.LAUNCH, 1000.0f);
        mScenarios[(int)AIScenario.AIScenarioType.ATTACKATTACK] = new AIScenario(AIScenario.AIScenarioType.ATTACKATTACK, BaseAI.AIType.SETUPATTACKATTACK, 2.0f, BaseAI.AIType.DUELATTACK, 1000.0f);
        mScenarios[(int)AIScenario.AIScenarioType.ATTACKCLASH] = new AIScenario(AIScenario.AIScenarioType.ATTACKCLASH, BaseAI.AIType.NUMTYPES, 0.0f, BaseAI.AIType.DUELATTACKCLASH, 1000.0f);
        mScenarios[(int)AIScenario.AIScenarioType.ATTACKDEFEND] = new AIScenario(AIScenario.AIScenarioType.ATTACKDEFEND, BaseAI.AIType.SETUPATTACKDEFENDER, 2.0f, BaseAI.AIType.ATTACKDEFENDER, 1000.0f);
        mScenarios[(int)AIScenario.AIScenarioType.ATTACKEVADE] = new AIScenario(AIScenario.AIScenarioType.ATTACKEVADE, BaseAI.AIType.SETUPATTACKEVADER, 0.5f, BaseAI.AIType.ATTACKEVADER, 1000.0f);
        mScenarios[(int)AIScenario.AIScenarioType.ATTACKVULNERABLE] = new AIScenario(AIScenario.AIScenarioType.ATTACKVULNERABLE, BaseAI.AIType.SETUPATTACKVULNERABLE, 3.0f, BaseAI.AIType.ATTACKVULNERABLE, 1000.0f);
        mScenarios[(int)AIScenario.AIScenarioType.WANDER] = new AIScenario(AIScenario.AIScenarioType.WANDER, BaseAI.AIType.NUMTYPES, 0.0f, BaseAI.AIType.WANDER, 1000.0f);
		mScenarios[(int)AIScenario.AIScenarioType.SPECIALCIRCLEATTACK] = new AIScenario(AIScenario.AIScenarioType.SPECIALCIRCLEATTACK, BaseAI.AIType.NUMTYPES, 1.0f, BaseAI.AIType.CIRCLEATTACKCLASH, 1000.0f);
        mScenarios[(int)AIScenario.AIScenarioType.VICTORYDANCE] = new AIScenario(AIScenario.AIScenarioType.VICTORYDANCE, BaseAI.AIType.NUMTYPES, 1.0f, BaseAI.AIType.VICTORYDANCE, 1000.0f);
        mScenarios[(int)AIScenario.AIScenarioType.CHARGEATTACK] = new AIScenario(AIScenario.AIScenarioType.CHARGEATTACK, BaseAI.AIType.SETUPCHARGEATTACK, 2.0f, BaseAI.AIType.CHARGEATTACK, 1000.0f);
        // BLADEBURST runs the burst AI for up to 4 s, then reuses the victory dance as its execute
        // phase.
        mScenarios[(int)AIScenario.AIScenarioType.BLADEBURST] = new AIScenario(AIScenario.AIScenarioType.BLADEBURST, BaseAI.AIType.BLADEBURST, 4.0f, BaseAI.AIType.VICTORYDANCE, 1000.0f);
        // GRAPPLE reuses DUELATTACK as an open-ended approach, then grapples for at most 10 s.
        mScenarios[(int)AIScenario.AIScenarioType.GRAPPLE] = new AIScenario(AIScenario.AIScenarioType.GRAPPLE, BaseAI.AIType.DUELATTACK,1000, BaseAI.AIType.GRAPPLE, 10.0f);
        mScenarios[(int)AIScenario.AIScenarioType.TRIPLECHARGE] = new AIScenario(AIScenario.AIScenarioType.TRIPLECHARGE, BaseAI.AIType.SETUPINSTANTCENTERCHARGE, 1, BaseAI.AIType.TRIPLEIMAGE, 10.0f);
        mScenarios[(int)AIScenario.AIScenarioType.MULTIBASH] = new AIScenario(AIScenario.AIScenarioType.MULTIBASH, BaseAI.AIType.SETUPINSTANTCENTERCHARGE, 0.01f, BaseAI.AIType.DUELATTACKCLASH, 1000.0f);
        mScenarios[(int)AIScenario.AIScenarioType.KERBEUS] = new AIScenario(AIScenario.AIScenarioType.KERBEUS, BaseAI.AIType.KERBEUSSETUP, 1000, BaseAI.AIType.KERBEUSATTACK, 1000);
        mScenarios[(int)AIScenario.AIScenarioType.RAGNARUK] = new AIScenario(AIScenario.AIScenarioType.RAGNARUK, BaseAI.AIType.RAGNARUKSETUP, 1000, BaseAI.AIType.RAGNARUKATTACK, 1000);
		mScenarios[(int)AIScenario.AIScenarioType.VALKYRIE] =new AIScenario(AIScenario.AIScenarioType.VALKYRIE, BaseAI.AIType.VALKYRIESETUP, 1000, BaseAI.AIType.VALKYRIEATTACK, 1000);
		mScenarios[(int)AIScenario.AIScenarioType.SPRIGGAN] =new AIScenario(AIScenario.AIScenarioType.SPRIGGAN, BaseAI.AIType.SPRIGGANSETUP, 1000, BaseAI.AIType.SPRIGGANATTACK, 1000);
		mScenarios[(int)AIScenario.AIScenarioType.DEATHSCYTHER] =new AIScenario(AIScenario.AIScenarioType.DEATHSCYTHER, BaseAI.AIType.DEATHSCYTHERSETUP, 1000, BaseAI.AIType.DEATHSCYTHERATTACK, 1000);
		mScenarios[(int)AIScenario.AIScenarioType.WYVERN] =new AIScenario(AIScenario.AIScenarioType.WYVERN, BaseAI.AIType.WYVERNSETUP, 1000, BaseAI.AIType.WYVERNATTACK, 1000);
		mScenarios[(int)AIScenario.AIScenarioType.HORUSOOD] =new AIScenario(AIScenario.AIScenarioType.HORUSOOD, BaseAI.AIType.HORUSOODSETUP, 1000, BaseAI.AIType.HORUSOODATTACK, 1000);
		mScenarios[(int)AIScenario.AIScenarioType.NEPTUNE] =new AIScenario(AIScenario.AIScenarioType.NEPTUNE, BaseAI.AIType.NEPTUNESETUP, 1000, BaseAI.AIType.NEPTUNEATTACK, 1000);
		mScenarios[(int)AIScenario.AIScenarioType.ODIN] =new AIScenario(AIScenario.AIScenarioType.ODIN, BaseAI.AIType.ODINSETUP, 1000, BaseAI.AIType.ODINATTACK, 1000);
		mScenarios[(int)AIScenario.AIScenarioType.UNICORN] =new AIScenario(AIScenario.AIScenarioType.UNICORN, BaseAI.AIType.UNICORNSETUP, 1000, BaseAI.AIType.UNICORNATTACK, 1000);
		

        // The start-scenario, blade-damage and minigame-result messages have no validation
        // delegate; only ability activation goes through ValidateActivateAbilityMessage before its
        // handler.
        NetworkMessageManager.Instance.RegisterMessageHandler(NetworkMessageIds.START_AI_SCENARIO_MESSAGE_ID, 
                                                              new StartAIScenarioMessage(), 
                                                              new NetworkMessageBase.MessageHandlerDelegate(HandleStartAIScenarioMessage),
                                                              null);
        NetworkMessageManager.Instance.RegisterMessageHandler(NetworkMessageIds.ACTIVATE_ABILITY_MESSAGE_ID, 
                                                              new ActivateAbilityMessage(), 
                                                              new NetworkMessageBase.MessageHandlerDelegate(HandleActivateAbilityMessage),
                                                              new NetworkMessageBase.MessageValidationDelegate(ValidateActivateAbilityMessage));
		NetworkMessageManager.Instance.RegisterMessageHandler(NetworkMessageIds.BLADE_DAMAGE_MESSAGE_ID, 
			new BladeDamageMessage(), 
			new NetworkMessageBase.MessageHandlerDelegate(HandleBladeDamageMessage),
			null);
		NetworkMessageManager.Instance.RegisterMessageHandler(NetworkMessageIds.SPIRIT_MINIGAME_RESULTS_MESSAGE_ID, 
			new GenericFloatMessage(), 
			new NetworkMessageBase.MessageHandlerDelegate(HandleSpiritMinigameResultsMessage),
			null);
    }
    //------------------------------------
	private bool IsScanning()
	{
		// True only while the current game state is a LaunchState that reports scanning; any other
		// state counts as not scanning.
		LaunchState launchState=GameStateManager.Instance.GetCurrentState() as LaunchState;
		if(launchState!=null)
		{
			return launchState.IsScanning();
		}
		return false;
	}
	public void Update(float dTime)
    {        
        BeyBlade localBlade = BladeManager.Instance.GetLocalBlade();
        BeyBlade remoteBlade = BladeManager.Instance.GetRemoteBlade();
        // The current scenario is ticked only when it and both blades exist; this happens even
        // when mActive is false.
        if (mCurrentScenario != null && localBlade != null && remoteBlade != null)
        {
            // AIScenario.Update returns true while the scenario is still running, so this is true
            // once it has finished.
            bool scenarioDone = !mCurrentScenario.Update(dTime);       
            
            // New scenarios and AI abilities are considered only while the match is active, both
            // blades are ACTIVE, neither blade has its spirit ability running, and the launch
            // state is not scanning.
            if (mActive &&
                localBlade.GetState() == BeyBlade.BeyBladeState.ACTIVE &&
                remoteBlade.GetState() == BeyBlade.BeyBladeState.ACTIVE &&
                !localBlade.IsSpiritActive() &&
                !remoteBlade.IsSpiritActive()&& 
				!IsScanning() )
            {               
                // Only the server, or the game when offline, decides scenarios; clients just
                // follow the start messages they receive.
                if (NetworkConnectionManager.Instance.IsServer() ||
                    !NetworkConnectionManager.Instance.IsMultiplayer())
                {
                    // While a message is pending, the choice waits until
                    // HandleStartAIScenarioMessage clears the flag, so only one start request is
                    // in flight at a time.
                    if (!mNewScenarioSent)
                    {
						
						// A forced check runs whatever scenario is current. The flag is cleared
						// after this one evaluation, even when the result matches the running
						// scenario.
						if(mForceEncounterCheck==true)
						{
							BeyBlade blade1=null,blade2=null;
							AIScenario.AIScenarioType scenarioType = GetDesiredScenario(dTime,ref blade1,ref blade2);
							mForceEncounterCheck=false;
							// A change in type, or in which blade holds each role, counts as a new
							// scenario. GetDesiredScenario orders the blades by role, so a swap
							// alone triggers a restart.
							if (mCurrentScenario.Type != scenarioType ||
								mCurrentScenario.mBlade1 != blade1 ||
								mCurrentScenario.mBlade2 != blade2)
							{
								mNewScenarioSent=true;
								NetworkMessageManager.Instance.SendMessage(NetworkMessageIds.START_AI_SCENARIO_MESSAGE_ID, new StartAIScenarioMessage(blade1.Id,
													   blade2.Id,
													   (int)scenarioType),
											true);
							}
						}
						else if (scenarioDone)
						{
							// A scenario that ended on its own falls back to WANDER, with the
							// local blade first.
							mNewScenarioSent=true;
							NetworkMessageManager.Instance.SendMessage(NetworkMessageIds.START_AI_SCENARIO_MESSAGE_ID, new StartAIScenarioMessage(localBlade.Id,
											   remoteBlade.Id,
											   (int)AIScenario.AIScenarioType.WANDER),
											true);
						
						}
						else if (mCurrentScenario.Type == AIScenario.AIScenarioType.WANDER||
							(mCurrentScenario.Type == AIScenario.AIScenarioType.LAUNCH && mCurrentScenario.IsSetupDone()))
						{                           
							// Outside a forced check, the desired scenario is polled only while
							// wandering or after the launch setup phase; other scenarios run until
							// they end.
							BeyBlade blade1 = null, blade2 = null;
							AIScenario.AIScenarioType scenarioType = GetDesiredScenario(dTime, ref blade1, ref blade2);                            
							if (mCurrentScenario.Type != scenarioType ||
								mCurrentScenario.mBlade1 != blade1 ||
								mCurrentScenario.mBlade2 != blade2)
							{
								// A WANDER result does not cut short LAUNCH's execute phase; the
								// launch keeps running until it ends, and the scenarioDone branch
								// then sends WANDER.
								if (scenarioType != AIScenario.AIScenarioType.WANDER ||
									mCurrentScenario.Type != AIScenario.AIScenarioType.LAUNCH)
								{
									mNewScenarioSent=true;
									NetworkMessageManager.Instance.SendMessage(NetworkMessageIds.START_AI_SCENARIO_MESSAGE_ID, new StartAIScenarioMessage(blade1.Id,
														   blade2.Id,
														   (int)scenarioType),
													true);
								}
							}
						}
					}
                }

				// The remote blade's abilities are automated only offline; in multiplayer they
				// come from the other player.
				if(!NetworkConnectionManager.Instance.IsMultiplayer())
				{
                	UpdateAIAbilities(dTime);
				}
            }
        }
    }
    //------------------------------------
    public AIScenario.AIScenarioType GetDesiredScenario(float dTime, ref BeyBlade blade1, ref BeyBlade blade2)
    {
        blade1 = BladeManager.Instance.GetLocalBlade();
        blade2 = BladeManager.Instance.GetRemoteBlade();
        // Each call ticks the encounter component and learns whether that blade is vulnerable. The
        // remote blade's component is not ticked on calls where the local one reports true.
        bool blade1Vulnerable = blade1.EncounterComponent.Update(dTime);
        bool blade2Vulnerable = false;
        if (!blade1Vulnerable)
        {
            blade2Vulnerable = blade2.EncounterComponent.Update(dTime);
        }

        // Matching speed boosts or matching shields give ATTACKATTACK; a mixed speed-boost and
        // shield pair falls through to the shield checks below.
        if ((blade1.HasBuff(BaseBuff.BuffType.SPEEDBOOST) && blade2.HasBuff(BaseBuff.BuffType.SPEEDBOOST)) ||
            (blade1.HasBuff(BaseBuff.BuffType.SHIELD) && blade2.HasBuff(BaseBuff.BuffType.SHIELD))
            )
        {
            return AIScenario.AIScenarioType.ATTACKATTACK;
        }
        else if (!blade1.HasBuff(BaseBuff.BuffType.STAMINA) && blade2.HasBuff(BaseBuff.BuffType.STAMINA))
        {            
            // In the evade pair, the blade with STAMINA is always placed second.
            return AIScenario.AIScenarioType.ATTACKEVADE;
        }
        else if (blade1.HasBuff(BaseBuff.BuffType.STAMINA) && !blade2.HasBuff(BaseBuff.BuffType.STAMINA))
        {
            BeyBlade temp = blade2;
            blade2 = blade1;
            blade1 = temp;
            return AIScenario.AIScenarioType.ATTACKEVADE;            
        }
        else if (!blade1.HasBuff(BaseBuff.BuffType.SHIELD) && blade2.HasBuff(BaseBuff.BuffType.SHIELD))
        {
            // In the defend pair, the blade with SHIELD is always placed second.
            return AIScenario.AIScenarioType.ATTACKDEFEND;            
        }
        else if (blade1.HasBuff(BaseBuff.BuffType.SHIELD) && !blade2.HasBuff(BaseBuff.BuffType.SHIELD))
        {
            BeyBlade temp = blade2;
            blade2 = blade1;
            blade1 = temp;
            return AIScenario.AIScenarioType.ATTACKDEFEND;            
        }
        else if (blade1.HasBuff(BaseBuff.BuffType.STAMINA) && blade2.HasBuff(BaseBuff.BuffType.STAMINA))
        {
            // Both blades having STAMINA reuses the LAUNCH scenario.
            return AIScenario.AIScenarioType.LAUNCH;
        }
        else if (blade1.HasBuff(BaseBuff.BuffType.SPEEDBOOST))
        {
            // Reached only when neither blade holds SHIELD or STAMINA alone; the blade with
            // SPEEDBOOST is placed first.
            return AIScenario.AIScenarioType.ATTACKCLASH;
        }
        else if (blade2.HasBuff(BaseBuff.BuffType.SPEEDBOOST))
        {
            BeyBlade temp = blade2;
            blade2 = blade1;
            blade1 = temp;            
            return AIScenario.AIScenarioType.ATTACKCLASH;            
        }
        else if (blade1Vulnerable)
        {
            // In the vulnerable case, the vulnerable blade is placed first; the swap below does
            // the same when only the remote blade is vulnerable.
            return AIScenario.AIScenarioType.ATTACKVULNERABLE;
        }
        else if (blade2Vulnerable)
        {
            BeyBlade temp = blade2;
            blade2 = blade1;
            blade1 = temp;
            return AIScenario.AIScenarioType.ATTACKVULNERABLE;
        }
        return AIScenario.AIScenarioType.WANDER;
    }
    //------------------------------------
    public void StartMatch()
    {
        mActive = true;
		// The level-difference modifiers are computed once per match, one for each attack
		// direction.
		mLocalAttackingRemoteDamageMod = PlayerSaveDataManager.GetLevelDifferenceDamageModifier(BladeManager.Instance.GetLocalBlade(), BladeManager.Instance.GetRemoteBlade());
		mRemoteAttackingLocalDamageMod = PlayerSaveDataManager.GetLevelDifferenceDamageModifier(BladeManager.Instance.GetRemoteBlade(), BladeManager.Instance.GetLocalBlade());
		mAISpiritAbilityTime=-1.0f;
		mAIDriverAbilityTime=-1.0f;
        // Every match starts with LAUNCH, which is started directly here rather than through a
        // network message.
        mCurrentScenario = mScenarios[(int)AIScenario.AIScenarioType.LAUNCH];       
        if (NetworkConnectionManager.Instance.IsClient())
        {
            // On a client, the blades are passed remote first; otherwise they are passed local
            // first.
            mCurrentScenario.Start(BladeManager.Instance.GetRemoteBlade(), BladeManager.Instance.GetLocalBlade());
        }
        else
        {
            mCurrentScenario.Start(BladeManager.Instance.GetLocalBlade(), BladeManager.Instance.GetRemoteBlade());
        }
    }
    //------------------------------------
    public void StartVictoryLap()
    {
        // The victory lap zeroes both damage modifiers, moves the remote blade to the origin, and
        // starts the victory dance locally without sending a message.
        mActive = true;
		mLocalAttackingRemoteDamageMod=0.0f;
		mRemoteAttackingLocalDamageMod=0.0f;
		mAISpiritAbilityTime=-1.0f;
		mAIDriverAbilityTime=-1.0f;
		                        
        BladeManager.Instance.GetRemoteBlade().MoveComponent.Teleport(new Vector3(0, 0, 0),new Vector3(0, 0, 0),true);
	
        mCurrentScenario = mScenarios[(int)AIScenario.AIScenarioType.VICTORYDANCE];
		
        mCurrentScenario.Start(BladeManager.Instance.GetLocalBlade(), BladeManager.Instance.GetRemoteBlade());
    }
	//------------------------------------
	public void PlayEndRoundScenario()
	{
		// Only the server or an offline game sends end-of-round scenarios. The flag is set first
		// so that Update sends nothing else in the meantime.
		if(NetworkConnectionManager.Instance.IsServer()||
		   !NetworkConnectionManager.Instance.IsMultiplayer())
		{
			mNewScenarioSent=true;
			// Checks run in priority order: exploding before dying, and remote before local. The
			// surviving blade is always passed first.
			if(BladeManager.Instance.GetRemoteBlade().IsExploding)
			{
				NetworkMessageManager.Instance.SendMessage(NetworkMessageIds.START_AI_SCENARIO_MESSAGE_ID,
				                                           new StartAIScenarioMessage(BladeManager.Instance.GetLocalBlade().Id, 
				                                                                      BladeManager.Instance.GetRemoteBlade().Id,
				                                                                      (int)AIScenario.AIScenarioType.BLADEBURST),
				                                           true);
			}
			else if(BladeManager.Instance.GetLocalBlade().IsExploding)
			{
				NetworkMessageManager.Instance.SendMessage(NetworkMessageIds.START_AI_SCENARIO_MESSAGE_ID,
				                                           new StartAIScenarioMessage(BladeManager.Instance.GetRemoteBlade().Id, 
				                                                                      BladeManager.Instance.GetLocalBlade().Id,
				                                                                      (int)AIScenario.AIScenarioType.BLADEBURST),
				                                           true);
	
			}
			else if(BladeManager.Instance.GetRemoteBlade().IsDying)
			{
				NetworkMessageManager.Instance.SendMessage(NetworkMessageIds.START_AI_SCENARIO_MESSAGE_ID,
				                                           new StartAIScenarioMessage(BladeManager.Instance.GetLocalBlade().Id, 
		                                                                      BladeManager.Instance.GetRemoteBlade().Id,
		                                                                      (int)AIScenario.AIScenarioType.VICTORYDANCE),
		                                   true);
			}
			else if(BladeManager.Instance.GetLocalBlade().IsDying)
			{
				NetworkMessageManager.Instance.SendMessage(NetworkMessageIds.START_AI_SCENARIO_MESSAGE_ID,
				                                           new StartAIScenarioMessage(BladeManager.Instance.GetRemoteBlade().Id, 
		                                                                      BladeManager.Instance.GetLocalBlade().Id,
		                                                                      (int)AIScenario.AIScenarioType.VICTORYDANCE),
		                                   true);
			}
		}

	}
	//------------------------------------
    public void StopMatch()
    {
        // Once stopped, Update does nothing until a match or victory lap starts again, because
        // mCurrentScenario is null.
        mActive = false;
        if (mCurrentScenario != null)
        {
            mCurrentScenario.Stop();
            mCurrentScenario = null;
        }
    }
	//------------------------------------
	public void RunAIScenario(AIScenario.AIScenarioType type, BeyBlade blade1, BeyBlade blade2)
	{
		// This takes the same message path as Update, so the scenario changes only when
		// HandleStartAIScenarioMessage handles the message.
		mNewScenarioSent=true;
		NetworkMessageManager.Instance.SendMessage(NetworkMessageIds.START_AI_SCENARIO_MESSAGE_ID,
			new StartAIScenarioMessage(blade1.Id, 
				blade2.Id,
				(int)type),
			true);
	}
    //------------------------------------
    public void HandleBladeCollision(Vector3 pos)
    {
        // Collisions are forwarded to whichever AI is running the current scenario phase.
        if (mCurrentScenario != null)
        {
            mCurrentScenario.HandleBladeCollision(pos);
        }
    }
	//---------------------------------------------------------------------
	public bool ProximitySlowMotionActive()
	{
		if(mCurrentScenario!=null)
		{
			// Slow motion is never reported while either blade's hit points are below 0.2.
			if(BladeManager.Instance.GetLocalBlade().Attributes.GetHitPoints()<0.2f||
		   	   BladeManager.Instance.GetRemoteBlade().Attributes.GetHitPoints()<0.2f)
			{
				return false;
			}
			return mCurrentScenario.ProximitySlowMotionActive();
		}
		
		return false;	
	}
    //------------------------------------
	public Vector3 GetAttackLocationBetweenBlades()
	{
		// Finds a hit point between the blades, weighted by their driving-force modifiers.
		BeyBlade local=BladeManager.Instance.GetLocalBlade();
		BeyBlade remote=BladeManager.Instance.GetRemoteBlade();
		
		Vector3 local_velocity = local.MoveComponent.GetVelocity();
		Vector3 remote_velocity = remote.MoveComponent.GetVelocity();
		
		// Each position is projected 0.02 s ahead along its current velocity.
		Vector3 local_pos = local.MoveComponent.Position()+local_velocity * 0.02f * 1.0f;
		Vector3 remote_pos = remote.MoveComponent.Position()+remote_velocity * 0.02f * 1.0f;
		
		//Normalize Dir
		Vector3 dir = remote_pos - local_pos;
		// The length is measured on the XZ plane only; below 0.01 the midpoint is returned
		// instead.
		float dir_mag_sq = dir.x * dir.x + dir.z * dir.z;
		float dir_distance = Mathf.Sqrt(dir_mag_sq);
		if (dir_distance > 0.01f)
		{
			float inv_length = 1.0f / dir_distance;
			dir *= inv_length;
			
			//determine forcepoint between
			float local_driving_force_speed_mod = local.MoveComponent.GetDrivingForceSpeedModifier();
			// The point lies this fraction of the way from the local blade to the remote blade.
			// For example, with a local modifier of 1, a remote modifier of 3 and a distance of 4,
			// the ratio is 0.25 and the point lies 1 unit from the local blade.
			float force_ratio = local_driving_force_speed_mod  / (local_driving_force_speed_mod + remote.MoveComponent.GetDrivingForceSpeedModifier());
			Vector3 attack_pos = local_pos + dir * dir_distance * force_ratio;			

			return attack_pos;
		}
		return (local_pos+remote_pos)/2.0f;
	}
    //------------------------------------
    public BaseAI GetAI(BaseAI.AIType type)
    {
        // There is no bounds check, so passing NUMTYPES throws; AIScenario checks for NUMTYPES
        // before calling this.
        return mAIs[(int)type];
    }
	//------------------------------------
	public float GetLevelDiffDamageModifier(BeyBlade attacker)
	{
		// Any blade other than the local one is treated as the remote attacker.
		if(attacker==BladeManager.Instance.GetLocalBlade())
		{
			return mLocalAttackingRemoteDamageMod;
		}
		else
		{
			return mRemoteAttackingLocalDamageMod;
		}
	}
    //------------------------------------
    private void UpdateBladeAI()
    {        
    }  
    //------------------------------------
    private void UpdateAIAbilities(float dTime)
    {
		// This function is for the single player AI only.
        BeyBlade blade = BladeManager.Instance.GetRemoteBlade(); 
        // Both countdowns pause while the remote blade has any of the three buffs or while either
        // blade's spirit ability is running.
        if (!blade.HasBuff(BaseBuff.BuffType.SPEEDBOOST) &&
            !blade.HasBuff(BaseBuff.BuffType.STAMINA) &&
            !blade.HasBuff(BaseBuff.BuffType.SHIELD) &&
            !blade.IsSpiritActive()&&
			!BladeManager.Instance.GetOtherBlade(blade).IsSpiritActive())
        {
            // A scheduled driver ability counts down and sends the activation when the countdown
            // reaches zero. Once the value is negative, the else branch can arm it again the next
            // time the charge is full.
            if (mAIDriverAbilityTime >= 0.0f)
            {
                mAIDriverAbilityTime -= dTime;
                if (mAIDriverAbilityTime <= 0.0f)
                {
                    NetworkMessageManager.Instance.SendMessage(NetworkMessageIds.ACTIVATE_ABILITY_MESSAGE_ID, 
                                                               new ActivateAbilityMessage(blade.Id, (int)ActivateAbilityMessage.ABILITYTYPE.DRIVERABILITY),
                                                               true);
                }
            }
            else
            {
                // Determine if we should ABILITY
                if (blade.Attributes.GetAbilityCharge() >= 1.0f)
                {
                    // UnityEngine.Random.value lies in [0, 1], so the delay is between 0 and 10
                    // seconds.
                    mAIDriverAbilityTime = UnityEngine.Random.value * 10.0f;
                }
            }
            
            // The spirit countdown works the same way as the driver countdown but is gated on
            // spirit instead of ability charge.
            if (mAISpiritAbilityTime >= 0.0f)
            {
                mAISpiritAbilityTime -= dTime;
                if (mAISpiritAbilityTime <= 0.0f)
                {
                    NetworkMessageManager.Instance.SendMessage(NetworkMessageIds.ACTIVATE_ABILITY_MESSAGE_ID, 
                                                               new ActivateAbilityMessage(blade.Id, (int)ActivateAbilityMessage.ABILITYTYPE.SPIRIT),
                                                               true);
                }
            }
            else
            {
                // Determine if we should ABILITY
                if (blade.Attributes.GetSpirit() >= 1.0f)
                {
                    // The delay ranges from 2 to 10 seconds.
                    mAISpiritAbilityTime = 2.0f + UnityEngine.Random.value * 8.0f;
                }
            }
        }
    }        
    //------------------------------------
    private void HandleStartAIScenarioMessage(NetworkMessageBase message)
    {
        StartAIScenarioMessage startScenarioMsg = (StartAIScenarioMessage)message;        
        // An out-of-range scenario index or an unknown blade id is ignored without changing
        // anything.
        if (mScenarios == null ||
            startScenarioMsg.mScenario < 0 ||
            startScenarioMsg.mScenario >= mScenarios.Length ||
            mScenarios[startScenarioMsg.mScenario] == null)
        {
            return;
        }
        BeyBlade scenarioBlade0 = BladeManager.Instance.GetBladeById(startScenarioMsg.mBlade0);
        BeyBlade scenarioBlade1 = BladeManager.Instance.GetBladeById(startScenarioMsg.mBlade1);
        if (scenarioBlade0 == null || scenarioBlade1 == null)
        {
            return;
        }
        // The old scenario is stopped first so its AI halts and both blades are told it finished.
        // This also applies when the same scenario object is restarted.
        if (mCurrentScenario != null)
        {
            mCurrentScenario.Stop();
        }        
        mCurrentScenario = mScenarios[startScenarioMsg.mScenario];        
        // The blades are passed in message order, which decides their roles in the scenario.
        mCurrentScenario.Start(scenarioBlade0,
                               scenarioBlade1);
        // Clearing the flag lets the authoritative Update send its next choice.
        mNewScenarioSent = false;
    }
    //------------------------------------
    private void HandleActivateAbilityMessage(NetworkMessageBase message)
    {
        ActivateAbilityMessage actMsg = (ActivateAbilityMessage)message;
        BeyBlade blade = BladeManager.Instance.GetBladeById(actMsg.mBladeId);
        if (blade == null)
        {
            return;
        }

        // INVALID, which ValidateActivateAbilityMessage sets, and any unknown type fall through to
        // the default case and do nothing.
        switch ((ActivateAbilityMessage.ABILITYTYPE)actMsg.mAbilityType)
        {
            case ActivateAbilityMessage.ABILITYTYPE.SPIRIT:
                {
                    blade.ActivateSpiritAbility();                    
                } break;
            case ActivateAbilityMessage.ABILITYTYPE.DRIVERABILITY:
                {
					// Using a driver ability makes the next eligible Update re-pick the scenario
					// immediately.
					mForceEncounterCheck=true;
                    blade.ActivateAbility();
                } break;
            default:
                {
                }break;
        }                
    }
	//---------------------------------------------------------------------
	public bool IsSpiritAbiltyUsable()
	{
		BeyBlade local_blade = BladeManager.Instance.GetLocalBlade();
		BeyBlade remote_blade = BladeManager.Instance.GetRemoteBlade();
		// Abilities are usable only while both blades are ACTIVE and neither blade's spirit
		// ability is running.
		if (local_blade.IsSpiritActive() ||
		    remote_blade.IsSpiritActive() ||
		    local_blade.GetState() != BeyBlade.BeyBladeState.ACTIVE ||
		    remote_blade.GetState() != BeyBlade.BeyBladeState.ACTIVE)            
		{
			return false;            
		}

		return true;
	}
    //------------------------------------
    private bool ValidateActivateAbilityMessage(NetworkMessageBase message)
    {        
		// When abilities are not usable, the message is rewritten to INVALID so its handler
		// ignores it, and true is returned only in that case. This blocks both spirit and driver
		// activations.
		if(!IsSpiritAbiltyUsable())
		{            

            ActivateAbilityMessage actMsg = (ActivateAbilityMessage)message;
            actMsg.mAbilityType = (int)ActivateAbilityMessage.ABILITYTYPE.INVALID;
            return true;
        }        
        return false;
    } 
	//------------------------------------
	private void HandleBladeDamageMessage(NetworkMessageBase message)
	{
		BladeDamageMessage damageMessage = (BladeDamageMessage)message;
		BeyBlade blade = BladeManager.Instance.GetBladeById(damageMessage.mBlade0);
		BeyBlade otherBlade = BladeManager.Instance.GetBladeById(damageMessage.mBlade1);
		// Damage is applied only when both ids resolve; otherwise neither blade is touched.
		if (blade == null || otherBlade == null)
		{
			return;
		}
		// Each blade takes its own health and spirit damage and stability impact, and both play
		// their impact at the same hit position.
		blade.Attributes.HandleDamage(damageMessage.mBlade0Dmg,damageMessage.mBlade0SpiritDmg);
		blade.StabilityComponent.HandleImpact(damageMessage.mBlade0Dmg);
		blade.HandleImpact(damageMessage.mHitPos);

		blade = otherBlade;
		blade.Attributes.HandleDamage(damageMessage.mBlade1Dmg,damageMessage.mBlade1SpiritDmg);
		blade.StabilityComponent.HandleImpact(damageMessage.mBlade1Dmg);
		blade.HandleImpact(damageMessage.mHitPos);
	}
	//---------------------------------------------------------------------
	private void HandleSpiritMinigameResultsMessage(NetworkMessageBase message)
	{
		GenericFloatMessage score_message = (GenericFloatMessage)message;

		string effect;

		// Scores below 0.7 count as weak, scores from 0.7 up to but not including 1.0 count as
		// strong, and 1.0 or more counts as perfect.
		if(score_message.mValue<0.7f)
		{
			effect= "VFX/UI/WeakAttackFeedback";
		}
		else if(score_message.mValue<1.0f)
		{
			effect= "VFX/UI/StrongAttackFeedback";
		}
		else
		{
			effect= "VFX/UI/PerfectAttackFeedback";
		}
		 
		FeedbackText txt=EffectManager.Instance.PlayEffect(effect) as FeedbackText;
		// The score is shown as a whole percentage; for example, 0.856 becomes "86%".
		txt.SetNumberValue(string.Format("{0:f0}%", score_message.mValue*100.0f));
		
		// The score goes to the blade whose spirit ability is running, with the local blade
		// checked first. If neither is running, only the feedback is shown.
		BeyBlade blade=BladeManager.Instance.GetLocalBlade();
		if (blade.IsSpiritActive())
		{
			blade.GetSpiritAbility().SetMinigameScore(score_message.mValue); 
			return;
		}

		blade=BladeManager.Instance.GetRemoteBlade();
		if (blade.IsSpiritActive())
		{
			blade.GetSpiritAbility().SetMinigameScore(score_message.mValue); 
			return;
		}
	}
	//---------------------------------------------------------------------
}
