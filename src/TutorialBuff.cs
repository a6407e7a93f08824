/*
 * With a 10000-second life, adds 0.25 spirit and 0.5 ability charge per second of each update.
 */
using UnityEngine;

public class TutorialBuff : BaseBuff
{    
    private BeyBlade    mBlade ;
    private int         mAttackControlId = -1 ;

    public override void ApplyBuff(BeyBlade blade, float strength, float duration)
    {
        mBlade = blade ;
        mLife = 10000.0f ;
    }

    public override void RemoveBuff(BeyBlade blade)
    {
    }

    public override void HandleImpact(Vector3 pos)
    {
    }
	
    public override bool Update(float dTime)
    {
        mBlade.Attributes.AddSpirit(dTime * 0.25f);
        mBlade.Attributes.AddAbilityCharge(dTime * 0.5f);

        return base.Update(dTime);
    }
}
