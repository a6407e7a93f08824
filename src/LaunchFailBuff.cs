/*
 * Handles a failed launch. A very long life keeps the buff active until the blade has bounced
 * three times; it then sends a damage message naming the other blade and ends.
 */
using UnityEngine;

public class LaunchFailBuff : BaseBuff
{
    private BeyBlade    mBlade ;

    bool mDamageSent = false;

    public override void ApplyBuff(BeyBlade blade, float strength, float duration)
    {
        mBlade = blade ;
        // The duration argument is ignored; a 10000-second life makes the bounce count, not time,
        // end the buff.
        mLife = 10000.0f;
        mDamageSent = false ;
    }

    public override void HandleImpact(Vector3 pos) {}

    public override bool Update(float dTime)
    {
        if (mBlade.MoveComponent.BouncedCount() >= 3 && !mDamageSent)
        {
            NetworkMessageManager.Instance.SendMessage(NetworkMessageIds.BLADE_DAMAGE_MESSAGE_ID, 
                new BladeDamageMessage(mBlade.Id, 0f, 1.5f, BladeManager.Instance.GetOtherBlade(mBlade).Id, 0f, 0f, mBlade.MoveComponent.Position()), true) ;
            return false;
        }


        return true;
    }
}
