/*
 * Brightens the blade and, for the buff's life, raises attack by half its base value times
 * strength and agility by 5 times strength. It also plays an attack effect that RemoveBuff stops
 * and unregisters.
 */
using UnityEngine;

public class SpeedBoostBuff : BaseBuff
{
    private BeyBlade        mBlade ;
    private Effect          mEffect ;

    public override void ApplyBuff(BeyBlade blade, float strength, float duration)
    {
        mBlade = blade ;
        mLife = duration ;

        mBlade.ModelComponent.SetMaterialBrightness(3.0f * strength, mLife) ;
        mBlade.Attributes.Attack.PushControlValue(blade.Attributes.Attack.GetBaseValue() * 0.5f * strength, mLife) ;        
        mBlade.Attributes.Agility.PushControlValue(5.0f * strength, mLife) ;

        mEffect = blade.EffectComponent.AddEffect("VFX/Materials/attack", true) ;
    }

    public override void RemoveBuff(BeyBlade blade)
    {
        if (mEffect != null)
        {
            mEffect.Stop(false);
            mBlade.EffectComponent.RemoveEffect(mEffect);
            mEffect = null;
        }
    }
}
