/*
 * Shared table of 256 random floats built from a seed, so peers using the same seed draw the same
 * sequence. Value steps through the table and wraps back to the start after the last entry. A tick
 * message rebuilds the table from the received int and rewinds it. Initialize must run before
 * Value, since it allocates the table.
 */
using System;
using UnityEngine;

public class NetworkedRandom
{
	private const int kNumValues = 256;
	private const int kSeed = 7094857;
	private static NetworkedRandom s_Instance;
	public static NetworkedRandom Instance
	{
		get
		{
			if ( s_Instance == null ) s_Instance = new NetworkedRandom();
			return s_Instance;
		}
	}
	
	private float[] mValues;
	private int mNextValue;
	
	public NetworkedRandom()
	{
	}
	
	public void Initialize()
	{
		mValues = new float[kNumValues];
		BuildRandomTable( kSeed );
		
		NetworkMessageManager.Instance.RegisterMessageHandler( EngineMessageTypes.MESSAGE_TICKS, new GenericIntMessage(), new NetworkMessageBase.MessageHandlerDelegate(HandleSeedRandomMessage), null );
	}
	
	public float Value()
	{
		float val = mValues[mNextValue];
		++mNextValue;
		// After index 255 the cursor returns to 0, so the 257th draw repeats the first.
		if ( mNextValue >= kNumValues ) mNextValue = 0;
		return val;
	}
	
	public void Reset()
	{
		mNextValue = 0;
	}
	
	private void HandleSeedRandomMessage( NetworkMessageBase message )
	{
		GenericIntMessage seedMessage = message as GenericIntMessage;
		BuildRandomTable( seedMessage.mValue );
		mNextValue = 0;
	}
	
	private void BuildRandomTable( int seed )
	{
		UnityEngine.Random.seed = seed;
		for ( int i = 0; i < kNumValues; ++i )
		{
			mValues[i] = UnityEngine.Random.value;
		}
		// Reseeding from the clock afterward keeps other users of UnityEngine.Random off the fixed
		// sequence.
		UnityEngine.Random.seed = (int)System.DateTime.Now.Ticks;
	}
}
