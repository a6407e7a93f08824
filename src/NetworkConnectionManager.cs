using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

/// <summary>
/// Owns the link and the role. Alone, the game is single player and messages are handled at once.
/// The host is the server (blade 0) and listens on TCP 127.0.0.1:s_Port; the joiner becomes the
/// client (blade 1) once it connects. Hosts are found by probing a few UDP ports on 127.0.0.1,
/// and the battle code is the host's port in four letters. Nothing is ever sent to another address.
/// </summary>
public class NetworkConnectionManager
{
	public delegate void ConnectionLostDelegate();

	public enum GameMode
	{
		SinglePlayer,
		Multiplayer
	}

	public class AvailableHost
	{
		public string mIpAddr;
		public int mPort;
		/// <summary>
		/// The host's broadcast payload.
		/// </summary>
		public string mData;
		internal float mLastSeen;
	}

	/// <summary>
	/// The TCP port a host listens on; the start sets it from its --port option.
	/// </summary>
	public static int s_Port = 7777;

	private const string kLoopback = "127.0.0.1";
	private const int kSyncPlayersMessageId = 1200;
	// Hosts answer probes on the first free port of this range.
	private const int kDiscoveryPort = 47800;
	private const int kDiscoveryPortCount = 8;
	private const float kProbeInterval = 0.5f;
	private const float kHostTimeout = 3.0f;
	private const int kGameIdLength = 4;

	private static NetworkConnectionManager s_Instance;
	public static NetworkConnectionManager Instance
	{
		get
		{
			if ( s_Instance == null ) s_Instance = new NetworkConnectionManager();
			return s_Instance;
		}
	}

	private bool mIsServer;
	private bool mIsClient;
	private int mServerPort;
	private int mFrameNumber;
	private float mTime;
	private Socket mListener;
	private NetworkConnection mConnection;
	private ConnectionLostDelegate mConnectionLostDelegate;

	private Socket mBroadcastSocket;
	private string mBroadcastData;
	private Socket mSearchSocket;
	private float mProbeTime;
	private List<AvailableHost> mHosts = new List<AvailableHost>();
	private byte[] mDatagram = new byte[1024];

	public void Initialize()
	{
		NetworkMessageManager.Instance.RegisterMessageHandler( kSyncPlayersMessageId, new SyncPlayersMessage(), HandleSyncPlayersMessage, null );
		NetworkVariableManager.Instance.Initialize();
		NetworkedRandom.Instance.Initialize();
	}

	/// <summary>
	/// Runs once per simulation step: counts the frame, accepts the client, handles what the peer
	/// sent and answers or sends discovery probes.
	/// </summary>
	public void Update( float dTime )
	{
		++mFrameNumber;
		mTime += dTime;

		if ( mListener != null && mListener.Poll( 0, SelectMode.SelectRead ) )
		{
			Socket socket = mListener.Accept();
			// Two players only: a second joiner is turned away.
			if ( mConnection == null ) mConnection = new NetworkConnection( socket );
			else socket.Close();
		}

		NetworkConnection connection = mConnection;
		if ( connection != null )
		{
			bool open = connection.Poll();
			int messageId;
			byte[] data;
			// A handler may disconnect, which ends the loop.
			while ( mConnection == connection && connection.NextMessage( out messageId, out data ) )
			{
				NetworkMessageManager.Instance.ReceiveMessage( messageId, data );
			}
			if ( !open && mConnection == connection ) LoseConnection();
		}

		UpdateBroadcast();
		UpdateSearch( dTime );
	}

	public int FrameNumber()
	{
		return mFrameNumber;
	}

	public bool IsServer()
	{
		return mIsServer;
	}

	public bool IsClient()
	{
		return mIsClient;
	}

	public bool IsMultiplayer()
	{
		return mIsServer || mIsClient;
	}

	public int GetNumberActiveConnections()
	{
		return mConnection != null ? 1 : 0;
	}

	public string GetIPAddress()
	{
		return kLoopback;
	}

	public void SetConnectionLostDelegate( ConnectionLostDelegate connectionLost )
	{
		mConnectionLostDelegate = connectionLost;
	}

	public void StartServer()
	{
		mIsServer = true;
		mIsClient = false;
		if ( mListener != null ) return;

		Socket listener = new Socket( AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp );
		try
		{
			listener.Bind( new IPEndPoint( IPAddress.Loopback, s_Port ) );
			listener.Listen( 1 );
			mListener = listener;
		}
		catch ( SocketException e )
		{
			listener.Close();
			Debug.LogError( "Cannot host on port " + s_Port + ": " + e.Message );
		}
	}

	/// <summary>
	/// Answers probes with the host's port and this payload until StopServerBroadcast.
	/// </summary>
	public void StartServerBroadcast( string data )
	{
		mBroadcastData = data;
		if ( mBroadcastSocket != null ) return;

		for ( int i = 0; i < kDiscoveryPortCount && mBroadcastSocket == null; ++i )
		{
			Socket socket = new Socket( AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp );
			try
			{
				socket.Bind( new IPEndPoint( IPAddress.Loopback, kDiscoveryPort + i ) );
				mBroadcastSocket = socket;
			}
			catch ( SocketException )
			{
				socket.Close();
			}
		}
		if ( mBroadcastSocket == null ) Debug.LogError( "No free discovery port" );
	}

	public void StopServerBroadcast()
	{
		if ( mBroadcastSocket != null ) mBroadcastSocket.Close();
		mBroadcastSocket = null;
	}

	/// <summary>
	/// The client role begins only when a connect succeeds, so a joiner that backs out leaves no
	/// role behind.
	/// </summary>
	public void StartClient()
	{
	}

	public void StartSearchingForServer()
	{
		if ( mSearchSocket != null ) return;
		mSearchSocket = new Socket( AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp );
		mSearchSocket.Bind( new IPEndPoint( IPAddress.Loopback, 0 ) );
		mProbeTime = 0.0f;
	}

	public void StopSearchingForServer()
	{
		if ( mSearchSocket != null ) mSearchSocket.Close();
		mSearchSocket = null;
		mHosts.Clear();
	}

	public List<AvailableHost> GetAvailableHosts()
	{
		return mHosts;
	}

	public void ConnectToServer( AvailableHost host )
	{
		Connect( host.mIpAddr, host.mPort );
	}

	/// <summary>
	/// Connects to the address on s_Port; only a loopback address is tried.
	/// </summary>
	public void ConnectToServer( string ipAddress )
	{
		Connect( ipAddress, s_Port );
	}

	public bool IsValidIPAddress( string text )
	{
		IPAddress address;
		return IPAddress.TryParse( text, out address ) && address.AddressFamily == AddressFamily.InterNetwork && text.Split( '.' ).Length == 4;
	}

	/// <summary>
	/// The battle code: the host's port in base 26, four letters A to Z. The client shows the code
	/// of the host it joined.
	/// </summary>
	public string GetGameId()
	{
		int port = mIsClient ? mServerPort : s_Port;
		char[] code = new char[kGameIdLength];
		for ( int i = kGameIdLength - 1; i >= 0; --i )
		{
			code[i] = (char)( 'A' + port % 26 );
			port /= 26;
		}
		return new string( code );
	}

	public bool IsGameIdValid( string gameId )
	{
		return GameIdToPort( gameId ) > 0;
	}

	public void ConnectToGameId( string gameId )
	{
		int port = GameIdToPort( gameId );
		if ( port > 0 ) Connect( kLoopback, port );
		else ConnectionFailed();
	}

	/// <summary>
	/// Drops the link and the role; safe when nothing is connected.
	/// </summary>
	public void Disconnect()
	{
		if ( mConnection != null ) mConnection.Close();
		mConnection = null;
		if ( mListener != null ) mListener.Close();
		mListener = null;
		StopServerBroadcast();
		mIsServer = false;
		mIsClient = false;
	}

	/// <summary>
	/// Starts both peers' frame counters together, so network variable frames line up.
	/// </summary>
	public void SyncPlayers()
	{
		NetworkMessageManager.Instance.SendMessage( kSyncPlayersMessageId, new SyncPlayersMessage( 0 ) );
	}

	/// <summary>
	/// Sends an already written message over the link, if there is one.
	/// </summary>
	public void SendToPeer( int messageId, byte[] data )
	{
		if ( mConnection != null && !mConnection.Send( messageId, data ) )
		{
			LoseConnection();
		}
	}

	private void HandleSyncPlayersMessage( NetworkMessageBase message )
	{
		mFrameNumber = ( (SyncPlayersMessage)message ).mFrameDelay;
	}

	private void Connect( string ipAddress, int port )
	{
		IPAddress address;
		if ( !IPAddress.TryParse( ipAddress, out address ) || !IPAddress.IsLoopback( address ) )
		{
			ConnectionFailed();
			return;
		}

		Socket socket = new Socket( AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp );
		try
		{
			socket.Connect( new IPEndPoint( address, port ) );
		}
		catch ( SocketException )
		{
			socket.Close();
			ConnectionFailed();
			return;
		}
		Disconnect();
		mConnection = new NetworkConnection( socket );
		mIsClient = true;
		mServerPort = port;
	}

	/// <summary>
	/// A dropped link: the role stays until Disconnect, and the delegate is told once.
	/// </summary>
	private void LoseConnection()
	{
		mConnection.Close();
		mConnection = null;
		ConnectionFailed();
	}

	private void ConnectionFailed()
	{
		if ( mConnectionLostDelegate != null ) mConnectionLostDelegate();
	}

	private static int GameIdToPort( string gameId )
	{
		if ( gameId == null || gameId.Length != kGameIdLength ) return 0;
		int port = 0;
		foreach ( char c in gameId )
		{
			if ( c < 'A' || c > 'Z' ) return 0;
			port = port * 26 + ( c - 'A' );
		}
		return port <= IPEndPoint.MaxPort ? port : 0;
	}

	/// <summary>
	/// A host answers each probe with its TCP port followed by its payload.
	/// </summary>
	private void UpdateBroadcast()
	{
		if ( mBroadcastSocket == null ) return;

		byte[] payload = Encoding.UTF8.GetBytes( mBroadcastData );
		byte[] reply = new byte[NetworkMessageBase.IntSize() + payload.Length];
		int offset = 0;
		NetworkMessageBase.WriteInt( s_Port, reply, ref offset );
		Buffer.BlockCopy( payload, 0, reply, offset, payload.Length );
		while ( mBroadcastSocket.Available > 0 )
		{
			EndPoint from = new IPEndPoint( IPAddress.Loopback, 0 );
			mBroadcastSocket.ReceiveFrom( mDatagram, ref from );
			mBroadcastSocket.SendTo( reply, from );
		}
	}

	/// <summary>
	/// Probes every discovery port twice a second and keeps each host that answered in the last
	/// three seconds.
	/// </summary>
	private void UpdateSearch( float dTime )
	{
		if ( mSearchSocket == null ) return;

		mProbeTime -= dTime;
		if ( mProbeTime <= 0.0f )
		{
			mProbeTime = kProbeInterval;
			for ( int i = 0; i < kDiscoveryPortCount; ++i )
			{
				mSearchSocket.SendTo( new byte[1], new IPEndPoint( IPAddress.Loopback, kDiscoveryPort + i ) );
			}
		}

		while ( mSearchSocket.Available > 0 )
		{
			EndPoint from = new IPEndPoint( IPAddress.Loopback, 0 );
			int length;
			try
			{
				length = mSearchSocket.ReceiveFrom( mDatagram, ref from );
			}
			catch ( SocketException )
			{
				// A probe to an unused port can come back as an error on some systems.
				continue;
			}
			if ( length < NetworkMessageBase.IntSize() ) continue;

			int offset = 0;
			int port = NetworkMessageBase.ReadInt( mDatagram, ref offset );
			AvailableHost host = mHosts.Find( h => h.mPort == port );
			if ( host == null )
			{
				host = new AvailableHost();
				host.mIpAddr = kLoopback;
				host.mPort = port;
				mHosts.Add( host );
			}
			host.mData = Encoding.UTF8.GetString( mDatagram, offset, length - offset );
			host.mLastSeen = mTime;
		}

		mHosts.RemoveAll( h => mTime - h.mLastSeen > kHostTimeout );
	}
}
