/*
 * Keeps a game timer and a global time multiplier that callers slow down or speed up through
 * stacked tokens. ModifyTime pushes a Token. Each Update drops disposed tokens from the top of the
 * stack and targets the top token's multiplier, or 1 when the stack is empty. It then blends
 * mTimeMultiplier linearly toward that target. The multiplier scales both delta-time getters and
 * the audio pitch, while Unity's timeScale follows it only while a blade is exploding. Initialize
 * hands GetUpdateDeltaTime to the VFX manager as its time source.
 */
using UnityEngine;
using System.Collections.Generic;

public class TimingManager
{
	/// <summary>
	/// Dispose only sets a flag. The token leaves the stack once it is on top, so a disposed token
	/// under a live one stays until the one above it is gone.
	/// </summary>
	public class Token
	{
		public readonly float Multiplier;
		public float TransitionSpeed;

		public Token(float multiplier, float transitionSpeed)
		{
			Multiplier = multiplier;
			TransitionSpeed = transitionSpeed;
		}

		public bool IsDisposed
		{
			get;
			private set;
		}

		public void Dispose()
		{
			IsDisposed = true;
		}
	}

	/// <summary>
	/// Base fixed step in seconds; fixedDeltaTime is derived from it every Update.
	/// </summary>
	public const float kFixedUpdateTime = 0.02f;

	// Singleton operation
	private static TimingManager s_Instance = null;
	public static TimingManager Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new TimingManager();
			}
			
			return s_Instance;
		}
	}
	
	public void Initialize()
	{
		mTimerRunning = true;

		VFXEffectManager.Instance.SetSimulationTimeDelegate(GetUpdateDeltaTime);
		
		mOriginalFixedTimeDelta = Time.fixedDeltaTime;
	}
	
	public void Update(float dTime)
	{
		if (mTimerRunning)
		{
			mTimerTime += dTime;
		}

		// Linear blend over the transition. Example: from 1 toward 0.2 over 0.8 seconds, after 0.4
		// seconds d is 0.5 and the multiplier is 0.6.
		if (mTimeMultiplierTransitionLength > 0.001f)
		{
			mTimeMultiplierTransitionTime += dTime;
			if (mTimeMultiplierTransitionTime >= mTimeMultiplierTransitionLength)
			{
				mTimeMultiplierTransitionLength = 0.0f;
				mTimeMultiplier = mTimeMultiplierTargetValue;
			}
			else
			{
				float d = mTimeMultiplierTransitionTime / mTimeMultiplierTransitionLength;
				mTimeMultiplier = mTimeMultiplierStartValue + (mTimeMultiplierTargetValue - mTimeMultiplierStartValue) * d;
			}
		}

		while (tokens.Count > 0 && tokens.Peek().IsDisposed)
		{
			tokens.Pop();
		}
		// An empty stack means normal speed at the default rate.
		var newTimeMultiplierTargetValue = tokens.Count == 0 ? 1.0f : tokens.Peek().Multiplier;
		var newTransitionSpeed = tokens.Count == 0 ? 1.0f : tokens.Peek().TransitionSpeed;

		if(mCurrentTarget != newTimeMultiplierTargetValue)
		{
			mTimeMultiplierStartValue = mTimeMultiplier;
			mTimeMultiplierTargetValue = newTimeMultiplierTargetValue;
			mTimeMultiplierTransitionTime = 0.0f;
			// The length grows with the size of the jump, measured from the previous target.
			// Example: 1 to 0.2 with speed 1 lasts 0.8 seconds, and a larger TransitionSpeed makes
			// the change slower.
			mTimeMultiplierTransitionLength = Mathf.Abs( newTimeMultiplierTargetValue - mCurrentTarget ) * newTransitionSpeed;
			// Too short a transition to blend over takes the target at once.
			if (mTimeMultiplierTransitionLength <= 0.001f) mTimeMultiplier = newTimeMultiplierTargetValue;
			mCurrentTarget = newTimeMultiplierTargetValue;
		}
		
		// timeScale follows the multiplier only while either blade is exploding; otherwise it is
		// forced back to 1.
		if((BladeManager.Instance.GetLocalBlade() != null && BladeManager.Instance.GetLocalBlade().IsExploding)
			|| (BladeManager.Instance.GetRemoteBlade() != null && BladeManager.Instance.GetRemoteBlade().IsExploding))
		{
			Time.timeScale = mTimeMultiplier;
			// fixedDeltaTime scales with timeScale, so the physics step count per real second
			// stays the same. Example: a scale of 0.5 gives 0.01.
			Time.fixedDeltaTime = kFixedUpdateTime * Time.timeScale;
		}
		else
		{
			Time.timeScale = 1.0f;
			Time.fixedDeltaTime = kFixedUpdateTime * Time.timeScale;
		}
		
		AudioManager.Instance.SetPitch(mTimeMultiplier);
	}
	
	public void StartTimer(bool reset)
	{
		// With reset false the timer resumes from its stored value.
		if (reset)
		{
			mTimerTime = 0.0f;
		}
		
		mTimerRunning = true;
	}
	
	public void StopTimer()
	{
		mTimerRunning = false;
	}
	
	public float GetTimerValue()
	{
		return mTimerTime;
	}

	public float GetMultiplier()
	{
		return mTimeMultiplier;
	}

	public Token ModifyTime(float multiplier)
	{
		return ModifyTime(multiplier, 1.0f);
	}

	public Token ModifyTime(float multiplier, float transitionSpeed)
	{
		var token = new Token(multiplier, transitionSpeed);
		tokens.Push(token);
		return token;
	}

	public float GetFixedUpdateDeltaTime()
	{
		// Example: a multiplier of 0.5 and a game speed of 1 give 0.01 seconds.
		return kFixedUpdateTime * mTimeMultiplier * GameTuningValues.Instance.GameSpeedMultiplier;
	}
	
	public float GetUpdateDeltaTime()
	{
		// Uses the unscaled delta, so the multiplier is not applied on top of an equal timeScale.
		return Time.unscaledDeltaTime * mTimeMultiplier * GameTuningValues.Instance.GameSpeedMultiplier;
	}
	
	private Stack<Token> tokens = new Stack<Token>();
	private float mCurrentTarget = 1.0f;

	private float mTimeMultiplier = 1.0f;
	private float mTimeMultiplierTargetValue = 1.0f;
	
	private float mTimerTime = 0.0f;
	private bool mTimerRunning = false;
	
	private float mTimeMultiplierStartValue = 0.0f;
	private float mTimeMultiplierTransitionTime = 0.0f;
	private float mTimeMultiplierTransitionLength = 0.0f;
	
	private float mOriginalFixedTimeDelta = kFixedUpdateTime;
}
