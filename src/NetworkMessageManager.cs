using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Routes every message by id to the handler registered for it. Single player validates and
/// handles a message at once, inside SendMessage. In multiplayer the server validates, sends to the
/// client and handles; the client only sends to the server and handles what the server sends back.
/// Every message is written and read again on the way, as a peer would receive it.
/// </summary>
public class NetworkMessageManager
{
	public static class MessageId
	{
		public const int CreateBlade = 100;
		public const int CreateProjectile = 900;
	}

	public static class NetworkMessageType
	{
		public const int ACTIVATE_ABILITY = 400;
	}

	private class MessageHandler
	{
		public NetworkMessageBase mPrototype;
		public NetworkMessageBase.MessageHandlerDelegate mHandler;
		public NetworkMessageBase.MessageValidationDelegate mValidator;
	}

	private static NetworkMessageManager s_Instance;
	public static NetworkMessageManager Instance
	{
		get
		{
			if ( s_Instance == null ) s_Instance = new NetworkMessageManager();
			return s_Instance;
		}
	}

	private Dictionary<int, MessageHandler> mHandlers = new Dictionary<int, MessageHandler>();

	/// <summary>
	/// One handler per id; registering again replaces it.
	/// </summary>
	public void RegisterMessageHandler( int messageId, NetworkMessageBase prototype, NetworkMessageBase.MessageHandlerDelegate handler, NetworkMessageBase.MessageValidationDelegate validator = null )
	{
		MessageHandler entry = new MessageHandler();
		entry.mPrototype = prototype;
		entry.mHandler = handler;
		entry.mValidator = validator;
		mHandlers[messageId] = entry;
	}

	public void UnregisterMessageHandler( int messageId )
	{
		mHandlers.Remove( messageId );
	}

	/// <summary>
	/// Every message goes over the one reliable link, so reliable is not used; nor is target, as
	/// each message reaches both peers. A message with no handler on this side is dropped.
	/// </summary>
	public void SendMessage( int messageId, NetworkMessageBase message, bool reliable = true, int target = -1 )
	{
		byte[] data = Write( message );
		if ( NetworkConnectionManager.Instance.IsClient() )
		{
			NetworkConnectionManager.Instance.SendToPeer( messageId, data );
		}
		else
		{
			Dispatch( messageId, data, true, NetworkConnectionManager.Instance.IsServer() );
		}
	}

	/// <summary>
	/// Handles a message that came from the peer: the server validates it, passes it on to the
	/// client and handles it; the client only handles it.
	/// </summary>
	public void ReceiveMessage( int messageId, byte[] data )
	{
		bool server = !NetworkConnectionManager.Instance.IsClient();
		Dispatch( messageId, data, server, server );
	}

	private void Dispatch( int messageId, byte[] data, bool validate, bool relay )
	{
		MessageHandler entry;
		// The entry is held before any call, since handlers register, unregister and send again.
		if ( !mHandlers.TryGetValue( messageId, out entry ) )
		{
			// The server cannot read a message it has no prototype for, so it passes it on as it is.
			if ( relay ) NetworkConnectionManager.Instance.SendToPeer( messageId, data );
			return;
		}

		NetworkMessageBase message = entry.mPrototype.CreateMessageInstance();
		int offset = 0;
		message.ReadData( data, ref offset );
		if ( validate && entry.mValidator != null )
		{
			// The validator may rewrite the message, so what goes on is written again.
			entry.mValidator( message );
			data = Write( message );
		}
		if ( relay )
		{
			NetworkConnectionManager.Instance.SendToPeer( messageId, data );
		}
		if ( entry.mHandler != null )
		{
			entry.mHandler( message );
		}
	}

	private static byte[] Write( NetworkMessageBase message )
	{
		byte[] data = new byte[message.GetDataSize()];
		int offset = 0;
		message.WriteData( data, ref offset );
		return data;
	}
}
