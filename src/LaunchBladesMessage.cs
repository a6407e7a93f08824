/*
 * Message carrying an angle and a power for each of the two blades, server side first and then
 * client side, packed as four floats.
 */
using UnityEngine;

public class LaunchBladesMessage : NetworkMessageBase
{
	public float mServerBladeAngle;
	public float mServerBladePower;
	public float mClientBladeAngle;
	public float mClientBladePower;

	public LaunchBladesMessage()
	{
	}

	public LaunchBladesMessage( float serverBladeAngle, float serverBladePower, float clientBladeAngle, float clientBladePower )
	{
		mServerBladeAngle = serverBladeAngle;
		mServerBladePower = serverBladePower;
		mClientBladeAngle = clientBladeAngle;
		mClientBladePower = clientBladePower;
	}

	public override NetworkMessageBase CreateMessageInstance()
	{
		return new LaunchBladesMessage();
	}

	public override int GetDataSize()
	{
		// Four floats, one for each field that WriteData writes.
		return NetworkMessageBase.FloatSize() * 4;
	}

	public override void WriteData( byte[] data, ref int offset )
	{
		// Fields are read back by position only, so this order must stay identical to the order in
		// ReadData. Swapping two lines in only one of the methods would silently mix up angles and
		// powers.
		WriteFloat( mServerBladeAngle, data, ref offset );
		WriteFloat( mServerBladePower, data, ref offset );
		WriteFloat( mClientBladeAngle, data, ref offset );
		WriteFloat( mClientBladePower, data, ref offset );
	}

	public override void ReadData( byte[] data, ref int offset )
	{
		mServerBladeAngle = ReadFloat( data, ref offset );
		mServerBladePower = ReadFloat( data, ref offset );
		mClientBladeAngle = ReadFloat( data, ref offset );
		mClientBladePower = ReadFloat( data, ref offset );
	}
}
