using UnityEngine;

/// <summary>
/// Lobby handshake: each side's name and blade, sent once connected.
/// </summary>
public class PlayerInfoMessage : NetworkMessageBase
{
	public string mPlayerName;
	public int mBladeId;
	public BladePartId mTopId;
	public BladePartId mMiddleId;
	public BladePartId mBottomId;
	public int mTopLevel;
	public int mMiddleLevel;
	public int mBottomLevel;

	public PlayerInfoMessage()
	{
	}

	public PlayerInfoMessage( string playerName, int bladeId, BladePartId topId, BladePartId middleId, BladePartId bottomId, int topLevel, int middleLevel, int bottomLevel )
	{
		mPlayerName = playerName;
		mBladeId = bladeId;
		mTopId = topId;
		mMiddleId = middleId;
		mBottomId = bottomId;
		mTopLevel = topLevel;
		mMiddleLevel = middleLevel;
		mBottomLevel = bottomLevel;
	}

	public override NetworkMessageBase CreateMessageInstance()
	{
		return new PlayerInfoMessage();
	}

	public override int GetDataSize()
	{
		return StringSize( mPlayerName ) + NetworkMessageBase.IntSize() * 4 + BladePartIdSize( mTopId ) + BladePartIdSize( mMiddleId ) + BladePartIdSize( mBottomId );
	}

	public override void WriteData( byte[] data, ref int offset )
	{
		WriteString( mPlayerName, data, ref offset );
		WriteInt( mBladeId, data, ref offset );
		WriteBladePartId( mTopId, data, ref offset );
		WriteBladePartId( mMiddleId, data, ref offset );
		WriteBladePartId( mBottomId, data, ref offset );
		WriteInt( mTopLevel, data, ref offset );
		WriteInt( mMiddleLevel, data, ref offset );
		WriteInt( mBottomLevel, data, ref offset );
	}

	public override void ReadData( byte[] data, ref int offset )
	{
		mPlayerName = ReadString( data, ref offset );
		mBladeId = ReadInt( data, ref offset );
		mTopId = ReadBladePartId( data, ref offset );
		mMiddleId = ReadBladePartId( data, ref offset );
		mBottomId = ReadBladePartId( data, ref offset );
		mTopLevel = ReadInt( data, ref offset );
		mMiddleLevel = ReadInt( data, ref offset );
		mBottomLevel = ReadInt( data, ref offset );
	}
}
