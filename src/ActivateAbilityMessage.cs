using UnityEngine;

public class ActivateAbilityMessage : NetworkMessageBase
{
	/// <summary>
	/// The battle buttons send 0 for the spirit and 1 for the driver ability; the validator writes
	/// INVALID when abilities cannot be used.
	/// </summary>
	public enum ABILITYTYPE
	{
		SPIRIT = 0,
		DRIVERABILITY = 1,
		INVALID = 2
	}

	public int mBladeId;
	public int mAbilityType;

	public ActivateAbilityMessage()
	{
	}

	public ActivateAbilityMessage( int bladeId, int abilityType )
	{
		mBladeId = bladeId;
		mAbilityType = abilityType;
	}

	public override NetworkMessageBase CreateMessageInstance()
	{
		return new ActivateAbilityMessage();
	}

	public override int GetDataSize()
	{
		return NetworkMessageBase.IntSize() * 2;
	}

	public override void WriteData( byte[] data, ref int offset )
	{
		WriteInt( mBladeId, data, ref offset );
		WriteInt( mAbilityType, data, ref offset );
	}

	public override void ReadData( byte[] data, ref int offset )
	{
		mBladeId = ReadInt( data, ref offset );
		mAbilityType = ReadInt( data, ref offset );
	}
}
