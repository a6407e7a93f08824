/*
 * Launch reward that brightens the blade and raises attack, defense and agility for the buff's
 * life, scaled by launch strength; strong launches also add effects.
 */
using UnityEngine;

public class LaunchBuff : BaseBuff
{
    private BeyBlade    mBlade ;
    private Effect      mEffect ;
    private Effect      mFireEffect ;

    public override void ApplyBuff(BeyBlade blade, float strength, float duration)
    {
        mBlade = blade ;
        mLife = duration ;

        mBlade.ModelComponent.SetMaterialBrightness(3.0f * strength, mLife) ;
        // Attack and defense each gain half their base value times strength, and agility gains a
        // flat 5 times strength; e.g. strength 0.8 with base attack 20 adds 8 attack and 4
        // agility.
        mBlade.Attributes.Attack.PushControlValue(blade.Attributes.Attack.GetBaseValue() * 0.5f * strength, mLife) ;        
        mBlade.Attributes.Defense.PushControlValue(blade.Attributes.Defense.GetBaseValue() * 0.5f * strength, mLife) ;
        mBlade.Attributes.Agility.PushControlValue(5.0f * strength, mLife) ;

		// At strength 0.9 or more the launch effect plays, and at 0.98 or more the fire effect
		// plays as well. Both are managed so that RemoveBuff can detach them.
		if (strength >= 0.9f)
        {
            mEffect = blade.EffectComponent.AddEffect("VFX/Buffs/LaunchEffect", true) ;
            if (strength >= 0.98)
            {
                mFireEffect = blade.EffectComponent.AddEffect("VFX/Materials/lightingFire", true) ;
            }
        }		
    }

	/// <summary>
	/// Stops each effect before removing it from the component's managed list.
	/// </summary>
	public override void RemoveBuff(BeyBlade blade)
	{
        if (mEffect != null)
        {
            mEffect.Stop(false);
            mBlade.EffectComponent.RemoveEffect(mEffect);
            mEffect = null;
        }

        if (mFireEffect != null)
        {
            mFireEffect.Stop(false);
            mBlade.EffectComponent.RemoveEffect(mFireEffect);
            mFireEffect = null;
        }
	}

    public override void HandleImpact(Vector3 pos) {}
}
