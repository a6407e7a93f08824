/// <summary>
/// Message ids used by the AI brain and the senders of ability and blade damage messages.
/// </summary>
public static class NetworkMessageIds
{
	public const int ACTIVATE_ABILITY_MESSAGE_ID = 400;
	public const int BLADE_DAMAGE_MESSAGE_ID = 500;
	public const int START_AI_SCENARIO_MESSAGE_ID = 700;
	public const int SPIRIT_MINIGAME_RESULTS_MESSAGE_ID = 800;
}
