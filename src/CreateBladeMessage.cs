/*
 * Carries the blade id, the three part ids and the three part levels as one network message.
 * WriteData and ReadData walk the same order (id, top, middle and bottom parts, then their
 * levels), so a change to one needs the same change to the other. CreateMessageInstance gives the
 * blank instance that ReadData fills.
 */
using UnityEngine;

/// <summary>
/// Builds blade mBladeId (0 the host or single player, 1 the client or the AI) on every peer.
/// </summary>
public class CreateBladeMessage : NetworkMessageBase
{
	public int mBladeId;
	public BladePartId mTopId;
	public BladePartId mMiddleId;
	public BladePartId mBottomId;
	/// <summary>
	/// Each level belongs to the part id of the same position above it, top to bottom.
	/// </summary>
	public int mTopLevel;
	public int mMiddleLevel;
	public int mBottomLevel;

	public CreateBladeMessage()
	{
	}

	public CreateBladeMessage( int bladeId, BladePartId topId, BladePartId middleId, BladePartId bottomId, int topLevel, int middleLevel, int bottomLevel )
	{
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
		return new CreateBladeMessage();
	}

	public override int GetDataSize()
	{
		// The four ints are the id and the three levels. Each part id is sized by BladePartIdSize
		// from its current value, so the total follows the ids set here.
		return NetworkMessageBase.IntSize() * 4 + BladePartIdSize( mTopId ) + BladePartIdSize( mMiddleId ) + BladePartIdSize( mBottomId );
	}

	public override void WriteData( byte[] data, ref int offset )
	{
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
		mBladeId = ReadInt( data, ref offset );
		mTopId = ReadBladePartId( data, ref offset );
		mMiddleId = ReadBladePartId( data, ref offset );
		mBottomId = ReadBladePartId( data, ref offset );
		mTopLevel = ReadInt( data, ref offset );
		mMiddleLevel = ReadInt( data, ref offset );
		mBottomLevel = ReadInt( data, ref offset );
	}
}
