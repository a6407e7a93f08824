/*
 * Adds stamina and strength-scaled agility and plays a stamina effect; any impact zeroes the life,
 * so the buff ends on the next update.
 */
using UnityEngine;

public class StaminaBuff : BaseBuff
{
    private BeyBlade mBlade ;
    private Effect mEffect ;
    int mStaminaControlId = -1 ;
    int mAgilityControlId = -1 ;

    public override void ApplyBuff(BeyBlade blade, float strength, float duration)
    {
        mBlade = blade ;
        mLife = duration ;

        // The returned ids let RemoveBuff pop exactly these control values.
        mStaminaControlId = mBlade.Attributes.Stamina.PushControlValue(1.0f, mLife);

        mAgilityControlId = mBlade.Attributes.Agility.PushControlValue(1.0f * strength, mLife) ;

        mEffect = blade.EffectComponent.AddEffect("VFX/Buffs/StaminaEffect", true);
    }

    public override void RemoveBuff(BeyBlade blade)
    {
        // Pops the values only while the effect is still set, so a second RemoveBuff does nothing.
        if (mEffect != null)
        {
            mBlade.Attributes.Stamina.PopControlValue(mStaminaControlId);
            mBlade.Attributes.Agility.PopControlValue(mAgilityControlId);

            mEffect.Stop( false );
            mBlade.EffectComponent.RemoveEffect(mEffect);
            mEffect = null;
        }
    }

    public override void HandleImpact(Vector3 pos)
    {
        mLife = 0 ;
    }
}
