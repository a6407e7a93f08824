/*
 * Sends a single int. The size counts one int, and WriteData and ReadData touch only mValue.
 */
using UnityEngine;

public class GenericIntMessage : NetworkMessageBase
{
	public int mValue;

	public GenericIntMessage()
	{
	}

	public GenericIntMessage( int value )
	{
		mValue = value;
	}

	/// <summary>
	/// Blank instance whose mValue ReadData then sets.
	/// </summary>
	public override NetworkMessageBase CreateMessageInstance()
	{
		return new GenericIntMessage();
	}

	public override int GetDataSize()
	{
		return NetworkMessageBase.IntSize() * 1;
	}

	public override void WriteData( byte[] data, ref int offset )
	{
		WriteInt( mValue, data, ref offset );
	}

	public override void ReadData( byte[] data, ref int offset )
	{
		mValue = ReadInt( data, ref offset );
	}
}
