/// <summary>
/// Message ids of blade selection; the values pair with NetworkMessageBase.MessageTypes.
/// </summary>
public enum NetworkMessageType
{
	CreateBlade = 100,
	StartMultiplayerGame = 200
}
