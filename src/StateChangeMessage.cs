/*
 * Network message carrying a state number and a parameter as two ints. The BaseState.StateType
 * constructor stores the enum's int value. CreateMessageInstance returns an empty instance for
 * ReadData to fill.
 */
using UnityEngine;

public class StateChangeMessage : NetworkMessageBase
{
	/// <summary>
	/// Ready handshake of the launch; it must differ from 1, the client's "I am ready".
	/// </summary>
	public const int READY_TO_LAUNCH = 2;

	public int mState;
	public int mParameter;

	public StateChangeMessage()
	{
	}

	public StateChangeMessage( int state, int parameter )
	{
		mState = state;
		mParameter = parameter;
	}

	public StateChangeMessage( BaseState.StateType state, int parameter )
	{
		mState = (int)state;
		mParameter = parameter;
	}

	public override NetworkMessageBase CreateMessageInstance()
	{
		return new StateChangeMessage();
	}

	public override int GetDataSize()
	{
		return NetworkMessageBase.IntSize() * 2;
	}

	public override void WriteData( byte[] data, ref int offset )
	{
		// The field order here must match ReadData, and GetDataSize counts exactly these two ints.
		WriteInt( mState, data, ref offset );
		WriteInt( mParameter, data, ref offset );
	}

	public override void ReadData( byte[] data, ref int offset )
	{
		mState = ReadInt( data, ref offset );
		mParameter = ReadInt( data, ref offset );
	}
}
