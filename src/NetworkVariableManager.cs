/*
 * Lazily created singleton that keeps every registered network variable in a singly linked list
 * through mNextVariable, with the newest registration at the head. Initialize registers the
 * handler for message id -100. That handler passes each decoded frame to the matching variable's
 * AddRemoteFrame. ResetAndSync and CleanOldFrames each walk the whole list.
 */
using UnityEngine;

public class NetworkVariableManager
{
	private const int kVariableMessageId = -100;
	
	private static NetworkVariableManager s_Instance;
	public static NetworkVariableManager Instance
	{
		get
		{
			if ( s_Instance == null ) s_Instance = new NetworkVariableManager();
			return s_Instance;
		}
	}
	
	private NetworkVariableBase mVariables;
	
	public NetworkVariableManager()
	{
	}

	public void Initialize()
	{
		NetworkMessageManager.Instance.RegisterMessageHandler( kVariableMessageId, new NetworkVariableMessage(), new NetworkMessageBase.MessageHandlerDelegate(HandleNetworkVariableMessage), null );
	}
	
	public void Update( float dTime )
	{
	}
	
	public void ResetAndSync()
	{
		NetworkVariableBase iter = mVariables;
		while ( iter != null )
		{
			iter.Reset();
			iter = iter.mNextVariable;
		}
	}
	
	public void CleanOldFrames()
	{
		NetworkVariableBase iter = mVariables;
		while ( iter != null )
		{
			// Every variable is trimmed against the connection's current frame number.
			iter.CleanOldFrames( NetworkConnectionManager.Instance.FrameNumber() );
			iter = iter.mNextVariable;
		}
	}
	
	/// <summary>
	/// Prepends the variable without checking for an existing id, so GetVariable finds the most
	/// recently registered variable with a given id.
	/// </summary>
	public void RegisterNetworkVariable( NetworkVariableBase variable, int variableId, bool authority )
	{
		variable.mId = variableId;
		variable.mAuthority = authority;
		
		variable.mNextVariable = mVariables;
		mVariables = variable;
	}
	
	public void UnregisterNetworkVariable( NetworkVariableBase variable )
	{
		NetworkVariableBase iterator = mVariables;
		// Starting previous at the head lets iterator == previous detect a match on the head,
		// which is then unlinked by moving mVariables instead.
		NetworkVariableBase previous = mVariables;
		while ( iterator != null )
		{
			if ( iterator == variable )
			{
				if ( iterator == previous )
				{
					mVariables = iterator.mNextVariable;
				}
				else
				{
					previous.mNextVariable = iterator.mNextVariable;
				}
				break;
			}
			previous = iterator;
			iterator = iterator.mNextVariable;
		}
	}
	
	public NetworkVariableBase GetVariable( int id )
	{
		NetworkVariableBase iterator = mVariables;
		while ( iterator != null )
		{
			if ( iterator.mId == id )
			{
				return iterator;
			}
			
			iterator = iterator.mNextVariable;
		}
		return null;
	}
	
	public void SendVariable( NetworkVariableBase variable, int frameNum )
	{
		NetworkVariableMessage message = new NetworkVariableMessage( variable.mId, frameNum );
		NetworkMessageManager.Instance.SendMessage( kVariableMessageId, message, false, 0 );
	}
	
	private void HandleNetworkVariableMessage( NetworkMessageBase message )
	{
		NetworkVariableMessage variableMessage = message as NetworkVariableMessage;
		// mFrame stays null when this side has no variable with the received id, because ReadData
		// then stops reading.
		if ( variableMessage.mFrame != null )
		{
			variableMessage.mVariable.AddRemoteFrame( variableMessage.mFrame );
		}
	}
}
