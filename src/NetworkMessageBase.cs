using System;
using System.Buffers.Binary;
using System.Text;
using UnityEngine;

/// <summary>
/// Base of every network message. A registered prototype makes empty instances with
/// CreateMessageInstance, which ReadData then fills; GetDataSize must match what WriteData writes.
/// Numbers are written little-endian, four bytes each.
/// </summary>
public abstract class NetworkMessageBase
{
	public delegate void MessageHandlerDelegate( NetworkMessageBase message );

	/// <summary>
	/// Runs before the handler and may rewrite the message; returns true when it changed it.
	/// </summary>
	public delegate bool MessageValidationDelegate( NetworkMessageBase message );

	public static class MessageTypes
	{
		public const int CREATE_BLADE = 100;
		// Not 300: that is GameStateManager's state change, and this handler is unregistered
		// when blade selection ends.
		public const int STATE_CHANGE = 200;
	}

	public abstract NetworkMessageBase CreateMessageInstance();
	public abstract int GetDataSize();
	public abstract void WriteData( byte[] data, ref int offset );
	public abstract void ReadData( byte[] data, ref int offset );

	public static int IntSize()
	{
		return 4;
	}

	public static int FloatSize()
	{
		return 4;
	}

	public static void WriteInt( int value, byte[] data, ref int offset )
	{
		BinaryPrimitives.WriteInt32LittleEndian( data.AsSpan( offset ), value );
		offset += IntSize();
	}

	public static int ReadInt( byte[] data, ref int offset )
	{
		int value = BinaryPrimitives.ReadInt32LittleEndian( data.AsSpan( offset ) );
		offset += IntSize();
		return value;
	}

	/// <summary>
	/// A float is written as the int of its bits.
	/// </summary>
	public static void WriteFloat( float value, byte[] data, ref int offset )
	{
		WriteInt( BitConverter.SingleToInt32Bits( value ), data, ref offset );
	}

	public static float ReadFloat( byte[] data, ref int offset )
	{
		return BitConverter.Int32BitsToSingle( ReadInt( data, ref offset ) );
	}

	public static void WriteVector3( Vector3 value, byte[] data, ref int offset )
	{
		WriteFloat( value.x, data, ref offset );
		WriteFloat( value.y, data, ref offset );
		WriteFloat( value.z, data, ref offset );
	}

	public static Vector3 ReadVector3( byte[] data, ref int offset )
	{
		float x = ReadFloat( data, ref offset );
		float y = ReadFloat( data, ref offset );
		float z = ReadFloat( data, ref offset );
		return new Vector3( x, y, z );
	}

	/// <summary>
	/// A string is its UTF-8 byte count (-1 for null) followed by the bytes.
	/// </summary>
	protected static int StringSize( string value )
	{
		return IntSize() + ( value == null ? 0 : Encoding.UTF8.GetByteCount( value ) );
	}

	protected static void WriteString( string value, byte[] data, ref int offset )
	{
		if ( value == null )
		{
			WriteInt( -1, data, ref offset );
			return;
		}
		int count = Encoding.UTF8.GetBytes( value, 0, value.Length, data, offset + IntSize() );
		WriteInt( count, data, ref offset );
		offset += count;
	}

	protected static string ReadString( byte[] data, ref int offset )
	{
		int count = ReadInt( data, ref offset );
		if ( count < 0 ) return null;
		string value = Encoding.UTF8.GetString( data, offset, count );
		offset += count;
		return value;
	}

	/// <summary>
	/// A part id is its object name, variant and part type, the same fields BladePartId.Save
	/// writes.
	/// </summary>
	protected static int BladePartIdSize( BladePartId part )
	{
		return StringSize( part.ObjectName ) + IntSize() * 2;
	}

	protected static void WriteBladePartId( BladePartId part, byte[] data, ref int offset )
	{
		WriteString( part.ObjectName, data, ref offset );
		WriteInt( part.VariantId, data, ref offset );
		WriteInt( (int)part.PartType, data, ref offset );
	}

	protected static BladePartId ReadBladePartId( byte[] data, ref int offset )
	{
		string name = ReadString( data, ref offset );
		int variant = ReadInt( data, ref offset );
		return new BladePartId( name, variant, (BladeManager.BladePartType)ReadInt( data, ref offset ) );
	}
}
