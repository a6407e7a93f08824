/*
 * Message carrying a single int frame delay, written and read at the buffer offset, with
 * GetDataSize reporting one int.
 */
using UnityEngine;

public class SyncPlayersMessage : NetworkMessageBase
{
	public int mFrameDelay;

	public SyncPlayersMessage()
	{
	}

	public SyncPlayersMessage( int frameDelay )
	{
		mFrameDelay = frameDelay;
	}

	public override NetworkMessageBase CreateMessageInstance()
	{
		return new SyncPlayersMessage();
	}

	public override int GetDataSize()
	{
		return NetworkMessageBase.IntSize() * 1;
	}

	public override void WriteData( byte[] data, ref int offset )
	{
		WriteInt( mFrameDelay, data, ref offset );
	}

	public override void ReadData( byte[] data, ref int offset )
	{
		mFrameDelay = ReadInt( data, ref offset );
	}
}
