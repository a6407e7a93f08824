/*
 * Message carrying a single float. WriteData and ReadData move it through the buffer at offset,
 * and GetDataSize reports one float's size to match.
 */
using UnityEngine;

public class GenericFloatMessage : NetworkMessageBase
{
	public float mValue;

	public GenericFloatMessage()
	{
	}

	public GenericFloatMessage( float value )
	{
		mValue = value;
	}

	/// <summary>
	/// Returns an empty instance that ReadData can fill.
	/// </summary>
	public override NetworkMessageBase CreateMessageInstance()
	{
		return new GenericFloatMessage();
	}

	public override int GetDataSize()
	{
		return NetworkMessageBase.FloatSize() * 1;
	}

	public override void WriteData( byte[] data, ref int offset )
	{
		WriteFloat( mValue, data, ref offset );
	}

	public override void ReadData( byte[] data, ref int offset )
	{
		mValue = ReadFloat( data, ref offset );
	}
}
