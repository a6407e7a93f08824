/*
 * Exercises the networking layer inside one process, with no second machine. It checks message
 * round trips through the message manager in single player, a validator that rewrites a message
 * before its handler sees it, and a battle code that leads to a local TCP listener. It also checks
 * the frame history of a networked Vector3 variable. The managers are shared singletons, so each
 * test puts back what it changed: the constructor drops any link, and every handler or variable
 * registered under kTestId is unregistered again.
 */
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

public class NetworkTests
{
	/// <summary>
	/// One message and variable id used by every test here, which is why each test unregisters what
	/// it registered under it before finishing.
	/// </summary>
	private const int kTestId = 90001;

	/// <summary>
	/// xUnit builds a new instance for every test, so this runs before each one and every test
	/// starts from single player.
	/// </summary>
	public NetworkTests()
	{
		// Single player: no link and no role left over from another test.
		NetworkConnectionManager.Instance.Disconnect();
	}

	[Fact]
	public void SinglePlayerMessagesReachTheirHandlerAtOnceWithEveryFieldAfterAWriteAndARead()
	{
		// The non-ASCII letter checks that names keep their exact characters through the write and
		// the read.
		BladePartId top = new BladePartId( "Top Ä", 2, BladeManager.BladePartType.TOP );
		BladePartId middle = new BladePartId( "Middle", 0, BladeManager.BladePartType.MIDDLE );
		BladePartId bottom = new BladePartId( "Bottom", 1, BladeManager.BladePartType.BOTTOM );
		// One message of each kind, with values away from their defaults (a negative int,
		// fractions, non-zero vectors, distinct part indexes), so a field skipped by the write or
		// the read shows up as a mismatch.
		NetworkMessageBase[] messages =
		{
			new StateChangeMessage( BaseState.StateType.BATTLEINTRO, 3 ),
			new ActivateAbilityMessage( 1, 1 ),
			new CreateBladeMessage( 1, top, middle, bottom, 3, 4, 5 ),
			new StartAIScenarioMessage( 0, 1, 6 ),
			new BladeDamageMessage( 0, 1.5f, 0.25f, 1, 2.5f, 0.75f, new Vector3( 1, 2, 3 ) ),
			new PlayerInfoMessage( "Player Ü", 1, top, middle, bottom, 7, 8, 9 ),
			new GenericIntMessage( -123456 ),
			new CreateProjectileMessage( new Vector3( 1, 2, 3 ), new Vector3( -4, 5, -6 ), 0.5f, 9.8f, 0.3f, 1,
				ProjectileManager.EffectId.WaterBall, ProjectileManager.EffectId.WaterExplode, new Vector3( 0, 1, 0 ) ),
		};

		foreach ( NetworkMessageBase sent in messages )
		{
			NetworkMessageBase received = null;
			// The template comes from the sent message, so the handler is expected to receive a
			// new object of the same type, filled from the written data.
			NetworkMessageManager.Instance.RegisterMessageHandler( kTestId, sent.CreateMessageInstance(), m => received = m );
			// In single player the send is expected to reach the local handler before it returns,
			// since the asserts right after it depend on that.
			NetworkMessageManager.Instance.SendMessage( kTestId, sent, true );

			Assert.NotNull( received );
			// A different object with equal fields shows the message was rebuilt from its written
			// form rather than passed through.
			Assert.NotSame( sent, received );
			AssertSameFields( sent, received );

			// Once unregistered, the id is dropped without a word.
			NetworkMessageManager.Instance.UnregisterMessageHandler( kTestId );
			// Cleared first, so a null after the next send means no delivery, not the value left
			// from the first send.
			received = null;
			NetworkMessageManager.Instance.SendMessage( kTestId, sent, true );
			Assert.Null( received );
		}
	}

	[Fact]
	public void AValidatorsRewriteReachesTheHandler()
	{
		// -1 marks that the handler never ran.
		int handledType = -1;
		// The last argument rewrites the ability type to INVALID and returns true, and the message
		// still goes on to the handler, which records the type it sees.
		NetworkMessageManager.Instance.RegisterMessageHandler( kTestId, new ActivateAbilityMessage(),
			m => handledType = ( (ActivateAbilityMessage)m ).mAbilityType,
			m => { ( (ActivateAbilityMessage)m ).mAbilityType = (int)ActivateAbilityMessage.ABILITYTYPE.INVALID; return true; } );
		try
		{
			// Sent as SPIRIT, so a handler that reads INVALID has seen the validator's change on
			// the same message.
			NetworkMessageManager.Instance.SendMessage( kTestId, new ActivateAbilityMessage( 0, (int)ActivateAbilityMessage.ABILITYTYPE.SPIRIT ), true );
			Assert.Equal( (int)ActivateAbilityMessage.ABILITYTYPE.INVALID, handledType );
		}
		finally
		{
			NetworkMessageManager.Instance.UnregisterMessageHandler( kTestId );
		}
	}

	[Fact]
	public void ABattleCodeLeadsToTheHostsPortAndAMalformedCodeIsRefused()
	{
		// The code is made while s_Port holds the listener's port and used after s_Port is
		// restored, so reaching the listener shows that the port travels inside the code.
		int savedPort = NetworkConnectionManager.s_Port;
		// Port 0 makes the system pick a free port; the listener never accepts, it only shows
		// whether a connection attempt arrived.
		TcpListener host = new TcpListener( IPAddress.Loopback, 0 );
		host.Start();
		int failures = 0;
		// Counts calls of the connection-lost delegate: the good connect must leave it at 0 and
		// the refused code must bring it to 1.
		NetworkConnectionManager.Instance.SetConnectionLostDelegate( () => ++failures );
		try
		{
			NetworkConnectionManager.s_Port = ( (IPEndPoint)host.LocalEndpoint ).Port;
			string code = NetworkConnectionManager.Instance.GetGameId();
			Assert.True( NetworkConnectionManager.Instance.IsGameIdValid( code ) );

			NetworkConnectionManager.s_Port = savedPort;
			NetworkConnectionManager.Instance.ConnectToGameId( code );
			// Pending is true only if the client's connect reached this listener's port.
			Assert.True( host.Pending() );
			Assert.True( NetworkConnectionManager.Instance.IsClient() );
			Assert.Equal( 1, NetworkConnectionManager.Instance.GetNumberActiveConnections() );
			Assert.Equal( 0, failures );

			NetworkConnectionManager.Instance.Disconnect();
			// None of these pass as a code, the empty string included.
			foreach ( string bad in new[] { "ENTER CODE", "ZZZZ", "AB1D", "" } )
			{
				Assert.False( NetworkConnectionManager.Instance.IsGameIdValid( bad ) );
			}
			// A code that fails the check must leave the game in single player and report the loss
			// exactly once.
			NetworkConnectionManager.Instance.ConnectToGameId( "ZZZZ" );
			Assert.False( NetworkConnectionManager.Instance.IsMultiplayer() );
			Assert.Equal( 1, failures );
		}
		finally
		{
			// Restored in finally so that a failing assert leaves no changed port, delegate or
			// open link for later tests.
			NetworkConnectionManager.s_Port = savedPort;
			NetworkConnectionManager.Instance.SetConnectionLostDelegate( null );
			NetworkConnectionManager.Instance.Disconnect();
			host.Stop();
		}
	}

	[Fact]
	public void AVariablesFramesStayRightWhenReplacedSentCorrectedOrFilledIn()
	{
		// The authority sets frame 5 twice; the frames it takes from its pool afterwards are not live ones.
		NetworkVaiableVector3 authority = new NetworkVaiableVector3( 0.1f );
		// Frame values are the frame number squared: frame 4 holds 16, and frames 6 to 8 get 36,
		// 49 and 64.
		authority.SetValue( new Vector3( 16, 0, 0 ), 4 );
		authority.SetValue( new Vector3( 25, 0, 0 ), 5 );
		authority.SetValue( new Vector3( 25, 1, 0 ), 5 );
		for ( int frame = 6; frame <= 8; frame++ ) authority.SetValue( new Vector3( frame * frame, 0, 0 ), frame );
		Assert.Equal( new Vector3( 49, 0, 0 ), authority.GetValue( 7 ) );
		Assert.Equal( new Vector3( 64, 0, 0 ), authority.GetValue( 8 ) );

		// The frame before the newest is sent under its own number.
		NetworkVariableMessage received = null;
		// The variable and the handler share kTestId, so a NetworkVariableMessage built for that
		// id and frame 7 is expected to carry the variable's own frame 7.
		NetworkVariableManager.Instance.RegisterNetworkVariable( authority, kTestId, true );
		NetworkMessageManager.Instance.RegisterMessageHandler( kTestId, new NetworkVariableMessage(), m => received = (NetworkVariableMessage)m );
		try
		{
			NetworkMessageManager.Instance.SendMessage( kTestId, new NetworkVariableMessage( kTestId, 7 ), true );
			Assert.Equal( 7, received.mFrame.mFrameNumber );
			Assert.Equal( new Vector3( 49, 0, 0 ), ( (NetworkVaiableVector3.Frame)received.mFrame ).mValue );
		}
		finally
		{
			NetworkMessageManager.Instance.UnregisterMessageHandler( kTestId );
			NetworkVariableManager.Instance.UnregisterNetworkVariable( authority );
		}

		// A client's prediction corrected by the remote frame of its number counts as authoritative,
		// so the frames before it are cleaned; a remote frame between two predictions is kept.
		NetworkVaiableVector3 client = new NetworkVaiableVector3( 0.1f );
		// Not the authority, so its own SetValue frames count as predictions.
		client.mAuthority = false;
		// Predictions at frames 4, 6 and 8, each with x equal to its frame number.
		for ( int frame = 4; frame <= 8; frame += 2 ) client.SetValue( new Vector3( frame, 0, 0 ), frame );
		// The remote frame 6 is (6,1,0) against the predicted (6,0,0); the expected frame 8 is its
		// prediction (8,0,0) plus that gap of (0,1,0).
		client.AddRemoteFrame( new NetworkVaiableVector3.Frame { mFrameNumber = 6, mValue = new Vector3( 6, 1, 0 ) } );
		Assert.Equal( new Vector3( 8, 1, 0 ), client.GetValue( 8 ) );
		// With 7 as the limit, the corrected frame 6 becomes the last authoritative one and frame
		// 4 is dropped.
		client.CleanOldFrames( 7 );
		Assert.Equal( 6, client.mLastAuthoritiveFrameNumber );
		Assert.Null( client.GetFrame( 4 ) );
		// Frame 7 falls between the predictions at 6 and 8, and it is read back exactly as
		// received.
		client.AddRemoteFrame( new NetworkVaiableVector3.Frame { mFrameNumber = 7, mValue = new Vector3( 7, 5, 0 ) } );
		Assert.Equal( new Vector3( 7, 5, 0 ), client.GetValue( 7 ) );
	}

	/// <summary>
	/// Compares every public instance field by reflection, stepping into BladePartId values so
	/// their own fields are compared one by one instead of the objects as a whole; private fields
	/// and properties are not compared.
	/// </summary>
	private static void AssertSameFields( object expected, object actual )
	{
		Assert.IsType( expected.GetType(), actual );
		foreach ( FieldInfo field in expected.GetType().GetFields( BindingFlags.Public | BindingFlags.Instance ) )
		{
			object value = field.GetValue( expected );
			if ( value is BladePartId ) AssertSameFields( value, field.GetValue( actual ) );
			else Assert.Equal( value, field.GetValue( actual ) );
		}
	}
}
