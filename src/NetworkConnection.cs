using System;
using System.Net.Sockets;
using UnityEngine;

/// <summary>
/// One TCP link to the peer. Each message travels as its id, its payload length and the payload.
/// </summary>
public class NetworkConnection
{
	/// <summary>
	/// The fixed simulation step, the same as TimingManager's, so simulated battles run as live
	/// ones do.
	/// </summary>
	public const float k_dTime = TimingManager.kFixedUpdateTime;

	private const int kHeaderSize = 8;

	private Socket mSocket;
	private byte[] mBuffer = new byte[4096];
	private int mCount;

	public NetworkConnection( Socket socket )
	{
		mSocket = socket;
		mSocket.NoDelay = true;
	}

	/// <summary>
	/// Returns false when the link is down.
	/// </summary>
	public bool Send( int messageId, byte[] data )
	{
		byte[] frame = new byte[kHeaderSize + data.Length];
		int offset = 0;
		NetworkMessageBase.WriteInt( messageId, frame, ref offset );
		NetworkMessageBase.WriteInt( data.Length, frame, ref offset );
		Buffer.BlockCopy( data, 0, frame, offset, data.Length );
		try
		{
			mSocket.Send( frame );
			return true;
		}
		catch ( SocketException )
		{
			return false;
		}
	}

	/// <summary>
	/// Takes in what has arrived without waiting; returns false when the peer has closed the link.
	/// </summary>
	public bool Poll()
	{
		try
		{
			while ( mSocket.Poll( 0, SelectMode.SelectRead ) )
			{
				if ( mCount == mBuffer.Length ) Array.Resize( ref mBuffer, mBuffer.Length * 2 );
				int read = mSocket.Receive( mBuffer, mCount, mBuffer.Length - mCount, SocketFlags.None );
				if ( read == 0 ) return false;
				mCount += read;
			}
			return true;
		}
		catch ( SocketException )
		{
			return false;
		}
	}

	/// <summary>
	/// Takes the next whole message out of what has arrived; false when none is complete yet.
	/// </summary>
	public bool NextMessage( out int messageId, out byte[] data )
	{
		messageId = 0;
		data = null;
		if ( mCount < kHeaderSize ) return false;
		int offset = 0;
		int id = NetworkMessageBase.ReadInt( mBuffer, ref offset );
		int length = NetworkMessageBase.ReadInt( mBuffer, ref offset );
		if ( mCount < kHeaderSize + length ) return false;

		messageId = id;
		data = new byte[length];
		Buffer.BlockCopy( mBuffer, kHeaderSize, data, 0, length );
		mCount -= kHeaderSize + length;
		Buffer.BlockCopy( mBuffer, kHeaderSize + length, mBuffer, 0, mCount );
		return true;
	}

	public void Close()
	{
		mSocket.Close();
	}
}
