using UnityEngine;

/// <summary>
/// Lobby handshake: each side's name and blade, sent once connected. The blade is written as in
/// CreateBladeMessage, after the name.
/// </summary>
public class PlayerInfoMessage : CreateBladeMessage
{
	public string mPlayerName;

	public PlayerInfoMessage()
	{
	}

	public PlayerInfoMessage( string playerName, int bladeId, BladePartId topId, BladePartId middleId, BladePartId bottomId, int topLevel, int middleLevel, int bottomLevel )
		: base( bladeId, topId, middleId, bottomId, topLevel, middleLevel, bottomLevel )
	{
		mPlayerName = playerName;
	}

	public override NetworkMessageBase CreateMessageInstance()
	{
		return new PlayerInfoMessage();
	}

	public override int GetDataSize()
	{
		return StringSize( mPlayerName ) + base.GetDataSize();
	}

	public override void WriteData( byte[] data, ref int offset )
	{
		WriteString( mPlayerName, data, ref offset );
		base.WriteData( data, ref offset );
	}

	public override void ReadData( byte[] data, ref int offset )
	{
		mPlayerName = ReadString( data, ref offset );
		base.ReadData( data, ref offset );
	}
}
