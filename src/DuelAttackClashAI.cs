using UnityEngine;

/// <summary>
/// Clash: the duel run on until the blades have clashed k_Clashes times.
/// </summary>
public class DuelAttackClashAI : DuelAttackAI
{
    private const int k_Clashes = 3;

    public DuelAttackClashAI()
        : base(k_Clashes)
    {
    }
}
