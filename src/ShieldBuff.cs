/*
 * Plays a shield animation, raises defense and collision radius for the buff's life, and drives
 * the ShieldEffect hit animation on impacts.
 */
using UnityEngine;

public class ShieldBuff : BaseBuff
{
    private Effect mEffect ;
    private ShieldEffect mShieldEffect ;
    private BeyBlade mBlade ;

    public override void ApplyBuff(BeyBlade blade, float strength, float duration)
    {
        mLife = duration ;
        mBlade = blade ;

        mEffect = blade.EffectComponent.AddEffect("VFX/Buffs/ShieldAnimation", true);
        // Update and HandleImpact read this component, so the shield prefab must carry a
        // ShieldEffect.
        mShieldEffect = mEffect.gameObject.GetComponent<ShieldEffect>();

        // Add our stats
        blade.Attributes.Defense.PushControlValue(0.15f, mLife);
        blade.Attributes.CollisionRadius.PushControlValue(0.5f, mLife) ;
    }

    public override void RemoveBuff(BeyBlade blade)
    {
        blade.EffectComponent.RemoveEffect(mEffect);
        mEffect = null;
    }

    public override bool Update(float dTime)
    {
        mLife -= dTime;
        // Stays alive past its life until any running hit animation finishes, so that animation is
        // not cut off.
        if (mLife < 0.0f && !mShieldEffect.IsHitActive() )
        {
            if (mEffect != null)
            {
                mEffect.Stop(false) ;
            }
            return false;
        }

        return true;
    }

    public override void HandleImpact(Vector3 pos)
    {
        // Impacts after the life runs out are ignored; the hit direction points from this blade
        // toward the other blade.
        if ( mLife > 0.0f )
        {
            Vector3 hitDir = BladeManager.Instance.GetOtherBlade(mBlade).transform.position - mBlade.transform.position ;
            hitDir = hitDir.normalized ;
            mShieldEffect.HandleImpact(hitDir);    
        }
    }
}
