/// <summary>
/// Tutorial parts the player has completed, kept together as bits of one saved int.
/// </summary>
[System.Flags]
public enum TutorialFlags
{
    FirstBattle = 1,
    ContinueAfterBattle = 2,
    ConfiguredBlade = 4,
    BarMinigame = 8,
    RingMinigame = 16
}
