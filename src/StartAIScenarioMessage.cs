/*
 * Network message of three ints: two blade ids and a scenario number. CreateMessageInstance
 * returns an empty instance for ReadData to fill, and GetDataSize gives the byte count that
 * WriteData writes.
 */
using UnityEngine;

public class StartAIScenarioMessage : NetworkMessageBase
{
	public int mBlade0;
	public int mBlade1;
	public int mScenario;

	public StartAIScenarioMessage()
	{
	}

	public StartAIScenarioMessage( int blade0, int blade1, int scenario )
	{
		mBlade0 = blade0;
		mBlade1 = blade1;
		mScenario = scenario;
	}

	public override NetworkMessageBase CreateMessageInstance()
	{
		return new StartAIScenarioMessage();
	}

	public override int GetDataSize()
	{
		return NetworkMessageBase.IntSize() * 3;
	}

	public override void WriteData( byte[] data, ref int offset )
	{
		// ReadData reads the fields back in this same order, so a change to one method must be
		// made in the other too.
		WriteInt( mBlade0, data, ref offset );
		WriteInt( mBlade1, data, ref offset );
		WriteInt( mScenario, data, ref offset );
	}

	public override void ReadData( byte[] data, ref int offset )
	{
		mBlade0 = ReadInt( data, ref offset );
		mBlade1 = ReadInt( data, ref offset );
		mScenario = ReadInt( data, ref offset );
	}
}
