/*
 * Variable update message. It holds an int id and, if that id is registered locally, an int frame
 * number followed by the variable's own payload. The sending constructor and the receiving
 * ReadData both look up the variable by id through the manager, so both sides must register the
 * same ids.
 */
using UnityEngine;

public class NetworkVariableMessage : NetworkMessageBase
{
	public int mVariableId;
	public int mFrameNum;

	public NetworkVariableBase mVariable;
	public NetworkVariableBase.BaseFrame mFrame;
	
	public NetworkVariableMessage()
	{
	}

	public NetworkVariableMessage( int variableId, int frameNum )
	{
		mVariableId = variableId;
		mFrameNum = frameNum;
		mVariable = NetworkVariableManager.Instance.GetVariable( variableId );
	}
	
	public override NetworkMessageBase CreateMessageInstance()
	{
		return new NetworkVariableMessage();
	}
	
	public override int GetDataSize()
	{
		if ( mVariable != null )
		{
			// Two ints plus the payload, so a Vector3 variable adds three floats.
			return NetworkMessageBase.IntSize() * 2 + mVariable.GetDataSize();
		}
		else
		{
			// An unknown id produces only the id on the wire, matching WriteData.
			return NetworkMessageBase.IntSize();
		}
	}
	
	public override void WriteData( byte[] data, ref int offset )
	{
		WriteInt( mVariableId, data, ref offset );
		if ( mVariable != null )
		{
			WriteInt( mFrameNum, data, ref offset );
			mVariable.WriteData( data, ref offset, mFrameNum );
		}
	}
	
	public override void ReadData( byte[] data, ref int offset )
	{
		mVariableId = NetworkMessageBase.ReadInt( data, ref offset );
		mVariable = NetworkVariableManager.Instance.GetVariable( mVariableId );
		// For an unknown id, reading stops after the id and mFrame stays null.
		if ( mVariable != null )
		{
			int frameNum = NetworkMessageBase.ReadInt( data, ref offset );
			mFrame = mVariable.ReadData( frameNum, data, ref offset );
		}
	}
}
