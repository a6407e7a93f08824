/// <summary>
/// Message ids used by the launch. MESSAGE_STATE_CHANGE is the ready handshake, apart from
/// GameStateManager's 300; MESSAGE_TICKS is the random seed NetworkedRandom handles on 600.
/// </summary>
public static class EngineMessageTypes
{
	public const int MESSAGE_TICKS = 600;
	public const int MESSAGE_LAUNCH_BLADES = 1000;
	public const int MESSAGE_STATE_CHANGE = 1100;
}
