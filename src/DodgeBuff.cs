/*
 * Stores only its blade and life; expiry uses the base countdown.
 */
using UnityEngine;

public class DodgeBuff : BaseBuff
{
    private float mTime ;
    private BeyBlade mBlade ;

    public override void ApplyBuff(BeyBlade blade, float strength, float duration)
    {
        mBlade = blade ;
        mLife = duration ;
    }
}
