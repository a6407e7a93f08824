/*
 * Carries the result of one blade collision over the network: two blade ids, each blade's damage
 * and spirit damage, and where they hit. The fields are packed into a byte array in a fixed order
 * and read back in that same order, and the size given for them must match what is written.
 */
using UnityEngine;

public class BladeDamageMessage : NetworkMessageBase
{
	public int mBlade0;
	public float mBlade0Dmg;
	public float mBlade0SpiritDmg;
	public int mBlade1;
	public float mBlade1Dmg;
	public float mBlade1SpiritDmg;
	public Vector3 mHitPos;

	public BladeDamageMessage()
	{
	}

	public BladeDamageMessage( int blade0, float blade0Dmg, float blade0SpiritDmg, int blade1, float blade1Dmg, float blade1SpiritDmg, Vector3 hitPos )
	{
		mBlade0 = blade0;
		mBlade0Dmg = blade0Dmg;
		mBlade0SpiritDmg = blade0SpiritDmg;
		mBlade1 = blade1;
		mBlade1Dmg = blade1Dmg;
		mBlade1SpiritDmg = blade1SpiritDmg;
		mHitPos = hitPos;
	}

	/// <summary>
	/// A blank message of this type, which ReadData then fills from received bytes.
	/// </summary>
	public override NetworkMessageBase CreateMessageInstance()
	{
		return new BladeDamageMessage();
	}

	public override int GetDataSize()
	{
		// Two ints for the blade ids, plus seven floats: four damage values and three for the hit
		// position.
		return NetworkMessageBase.IntSize() * 2 + NetworkMessageBase.FloatSize() * 7;
	}

	public override void WriteData( byte[] data, ref int offset )
	{
		WriteInt( mBlade0, data, ref offset );
		WriteFloat( mBlade0Dmg, data, ref offset );
		WriteFloat( mBlade0SpiritDmg, data, ref offset );
		WriteInt( mBlade1, data, ref offset );
		WriteFloat( mBlade1Dmg, data, ref offset );
		WriteFloat( mBlade1SpiritDmg, data, ref offset );
		WriteVector3( mHitPos, data, ref offset );
	}

	public override void ReadData( byte[] data, ref int offset )
	{
		// Must mirror WriteData's order exactly; a change to either also needs GetDataSize
		// changed.
		mBlade0 = ReadInt( data, ref offset );
		mBlade0Dmg = ReadFloat( data, ref offset );
		mBlade0SpiritDmg = ReadFloat( data, ref offset );
		mBlade1 = ReadInt( data, ref offset );
		mBlade1Dmg = ReadFloat( data, ref offset );
		mBlade1SpiritDmg = ReadFloat( data, ref offset );
		mHitPos = ReadVector3( data, ref offset );
	}
}
